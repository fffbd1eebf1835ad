/*
 * Backs the window that shows a shared tree's details and its guest list, with commands to invite
 * guests, remove one guest, stop all sharing, open help, or close. The services are looked up once
 * from the work item in the constructor. Cloud calls are wrapped with IsBusy set to true, and
 * IsBusy is cleared in finally blocks. The window is closed by raising CloseRequest with a result:
 * true after sharing ends for everyone, false for Done and null for Cancel. Handle must be set by
 * the view, because it is passed as the owner of every message box and of the invitation dialog.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;
using FTM.UI.Common.Services;
using FTM.Shared.Services;
using FTM.Shared.TreeVault;
using System.Linq;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    public class TreeShareWindowViewModel : ViewModelBase, IDialogViewModel
    {
        #region Properties

        public bool IsBusy
        {
            get { return Get<bool>(nameof(IsBusy)); }
            set { Set(value, nameof(IsBusy)); }
        }

        private IDocumentCloudService _documentCloudService;
        private ITreeVaultSharingService _treeVaultSharingService;
        private WorkItem _workItem;

        /// <summary>
        /// The tree and its guests come from the work item's sharing service; the cloud document
        /// is the one of the open tree's uploaded original.
        /// </summary>
        public TreeShareWindowViewModel(WorkItem workItem)
        {
            _workItem = workItem;
            _treeVaultSharingService = workItem.Services.Get<ITreeVaultSharingService>();
            // Each step of this chain is null-conditional, so a missing sync service, file watcher
            // or document leaves the field null.
            _documentCloudService = workItem.Services.Get<ICloudSyncService>()?.Documents?.GetDocument(workItem.Services.Get<IExistenceOriginalFileWatcher>()?.OriginalFileSyncId);
        }

        public TreeInfoViewModel TreeInfo => _treeVaultSharingService.TreeInfo;
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<PersonViewModel> Guests => _treeVaultSharingService.Guests;

        /// <summary>
        /// If there is no cloud sync service, this is false, so adding guests stays enabled.
        /// </summary>
        private bool IsAccountExpired => _workItem.Services.Get<ICloudSyncService>()?.IsSubscriptionExpired ?? default(bool);

        #region Commands

        public ICommand RemoveIvitedPersonCommand
        {
            get { return Get<ICommand>() ?? CreateCommand<PersonViewModel>(RemoveIvitedPerson); }
        }

        private async void RemoveIvitedPerson(PersonViewModel viewModel)
        {
            var messageBoxService = _workItem.Services.Get<IFTMMessageBoxService>();
            try
            {
                // With several guests, only this person's access is removed and the window stays
                // open. For the last guest, the user must confirm, sharing stops for everyone, and
                // the window closes with true. For example, 3 guests means one StopSharing call,
                // while 1 guest means a confirmation dialog first.
                if (Guests.Count > 1)
                {
                    IsBusy = true;
                    await _documentCloudService.StopSharing(viewModel.PersonEmail, TreeInfo.Name);
                }
                else
                {
                    // If there is no message box service, or the user declines, nothing is
                    // removed.
                    if (messageBoxService != null && messageBoxService.ShowStopSharingForLastPersonSharingTreeDialog(viewModel.PersonEmail, Handle))
                    {
                        IsBusy = true;
                        await _documentCloudService.StopSharingWithEveryone(TreeInfo.Name);
                        Close(true);
                    }
                }

            }
            catch (Exception)
            {
                // Failures from either path are reported only when a message box service exists.
                if (messageBoxService != null)
                {
                    messageBoxService.ShowRemoveGuestSharingTreeErrorDialog(Handle);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
        #endregion

        #region Properties

        public ICommand AddGuestsCommand
        {
            // The command is disabled while the cloud subscription is expired.
            get { return Get<ICommand>() ?? CreateCommand(AddGuestsCommandExecute, () => !IsAccountExpired); }
        }

        public ICommand HelpCommand
        {
            get { return Get<ICommand>() ?? CreateCommand(HelpCommandExecute); }
        }

        private void HelpCommandExecute()
        {
            try
            {
                // Any failure to open the help topic is ignored.
                Shared.HelpUtility.ShowHelp(FTM.Shared.Utils.GetHelpFilePath(),
                     System.Windows.Forms.HelpNavigator.Topic,
                    "c_Plan/Inviting_people_to_view_your_tree.htm");
            }
            catch (Exception)
            {
            }
        }


        public ICommand StopSharingCommand
        {
            get { return Get<ICommand>() ?? CreateCommand(async () => await StopSharingCommandExecute()); }
        }

        public ICommand DoneCommand
        {
            get { return Get<ICommand>() ?? CreateCommand(DoneCommandExecute); }
        }

        public ICommand CancelCommand
        {
            // A null result tells the listener that the window was cancelled, as distinct from
            // Done (false) or stopped sharing (true).
            get { return Get<ICommand>() ?? CreateCommand(() => Close(null)); }
        }

        #endregion

        #region Commands handlers

        private void DoneCommandExecute()
        {
            Close(false);
        }

        private async void AddGuestsCommandExecute()
        {
            // The invitation dialog's view model shares this workItem and is parented to this
            // window's handle; the addresses it returns are invited through the sharing service.
            var vm = new SendInvitationEmailViewModel(_workItem) { OwnerHandle = Handle };

            var dialog = new SendInvitationEmailDialog()
            {
                DataContext = vm
            };

            // Invitations are sent only when the dialog returns true. Cancelling or closing it
            // sends nothing.
            if (dialog.ShowDialog() == true)
            {
                IsBusy = true;
                try
                {
                    // Entries with a null or empty address are skipped, and the rest are sent one
                    // after another. For example, 3 entries whose second address is empty give two
                    // invitations. An exception ends the loop, so the later addresses are not
                    // sent, and the error is swallowed.
                    foreach (var email in vm.Emails.Where(e => !string.IsNullOrEmpty(e?.Email)))
                    {
                        await _treeVaultSharingService.SendInvitation(new PersonalizedInvitation { Email = email.Email, Alias = email.Name, Title = vm.Subject, Message = vm.PersonalMessage });
                    }
                }
                catch
                {
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        private async Task StopSharingCommandExecute()
        {
            var messageBoxService = _workItem.Services.Get<IFTMMessageBoxService>();

            // Sharing stops only after the user confirms. With no message box service, the command
            // does nothing.
            if (messageBoxService != null && messageBoxService.ShowStopSharingTreeDialog(TreeInfo.Name, Handle))
            {
                IsBusy = true;
                try
                {
                    await _documentCloudService.StopSharingWithEveryone(TreeInfo.Name);
                    // The window closes only when the cloud call succeeded. On failure, an error
                    // box is shown and the window stays open.
                    Close(true);
                }
                catch (Exception)
                {
                    messageBoxService.ShowStopSharingTreeErrorDialog(Handle);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        #endregion

        #region Implementation of IDialogViewModel

        void IDialogViewModel.OnDialogShown() { }

        void IDialogViewModel.OnDialogClosed() { }

        private void Close(bool? result)
        {
            // The result reaches the view only if it has subscribed to CloseRequest.
            CloseRequest?.Invoke(this, result);
        }

        public event EventHandler<bool?> CloseRequest;
        public event EventHandler<Action> InvokeInUIThreadRequest;

        /// <summary>
        /// The interface's owner handle is stored separately and is not read in this class. Dialogs
        /// here use Handle.
        /// </summary>
        IntPtr IDialogViewModel.OwnerHandle { get; set; }
        public IntPtr Handle { get; set; }

        #endregion
    }
}
