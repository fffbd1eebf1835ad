/*
 * Web view contract with lowercase cancel and connect methods.
 */
namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    public interface IFtmWebView
    {
        void cancel();
        void connect();
    }
}
