/*
 * Three choices after a failed verification; SendNewCode is zero and so the default.
 */
namespace FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate
{
    public enum VerificationFailureOptions
    {
        SendNewCode,
        GetAPhoneCall,
        VerifyLater
    }
}
