/*
 * Verification delivery methods; TextMessage is zero, so it is the default value.
 */
namespace FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate
{
    public enum VerificationMethod
    {
        TextMessage,
        PhoneCall
    }
}
