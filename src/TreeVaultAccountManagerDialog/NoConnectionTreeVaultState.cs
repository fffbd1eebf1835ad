/*
 * Three no-connection states; Offline is zero and so the default.
 */
namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    public enum NoConnectionTreeVaultState
    {
        Offline,
        ServiceUnavailable,
        OnlineNoInternet,
    }
}
