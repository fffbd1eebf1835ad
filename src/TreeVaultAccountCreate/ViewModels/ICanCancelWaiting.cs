/*
 * Internal single-method contract for view models that can cancel a wait.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    internal interface ICanCancelWaiting
    {
        void CancelWaiting();
    }
}
