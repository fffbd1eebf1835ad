/*
 * Contact import sources; Unknown is zero, so unset values read Unknown.
 */
using FTM.UI.Common.TreeVaultInviteGuest.Controls;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    public enum ContactSources
    {
        Unknown,
        Windows,
        Outlook,
        Google,
        WindowsPeople,
        OutlookNew
    }
}
