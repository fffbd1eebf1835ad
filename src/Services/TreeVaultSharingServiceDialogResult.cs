/*
 * Declares three possible dialog outcomes: OK, Cancel and Back.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Input;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using FTM.Shared.ViewModels;
using Newtonsoft.Json;
using Sync.SMK;
using FTM.Shared;
using ICommand = System.Windows.Input.ICommand;

namespace FTM.UI.Common.Services
{
    public enum TreeVaultSharingServiceDialogResult
    {
        OK,
        Cancel,
        Back
    }
}
