/*
 * A settable CanContinue flag paired with an UpdateCanContinue method.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    public interface ICanContinue
    {
        void UpdateCanContinue();
        bool CanContinue { get; set; }
    }
}
