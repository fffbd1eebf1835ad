/*
 * Start-page choices; Default is the zero value, so an unset StartPage reads Default.
 */
namespace FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate
{
    public enum StartPage
    {
        Default,
        VerifyPhoneNumber,
        AddPhoneNumber,
        EnableAuth,
        DisableAuth
    }
}
