/*
 * Backs the signed-in account view. It fills the name and email from the cloud sync user profile
 * service, disabling the shared view while the load runs, and offers commands to sign out, manage
 * the account and change the password. A profile load starts on each login state change and each
 * tab activation, cancelling any load already in flight, and CancelOperations cancels the current
 * one. Both account dialogs open modally, owned by the service's native owner handle when one is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Common.AccountOptions.View;
using FTM.UI.Common.AccountOptions.ViewModel;
using FTM.UI.Common.TreeVaultAccountCreate.ChangePasswordDialog;
using FTM.UI.Common.TreeVaultAccountCreate.ViewModels;
using Sync.SMK;
using Sync.SMK.Utils;

namespace FTM.UI.Common.ViewModel
{
    public class TreeVaultSettingsAcountVM : ViewModelBase
    {
        private readonly ITreeVaultService _treeVaultService;
        private string _email;
        private string _firstName;
        private string _lastName;
        private string _country;
        private string _state;
        private IList<string> _countryList;
        private IList<string> _stateList;
        private RelayCommand _signOutCommand;
        private RelayCommand _manageAccountCommand;
        private RelayCommand<Window> _changePasswordCommand;
        /// <summary>
        /// Token source for the profile load in progress; replaced on every load.
        /// </summary>
        private CancellationTokenSource _cts;

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }
        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
            }
        }
        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                RaisePropertyChanged(nameof(LastName));
            }
        }
        public string Country
        {
            get => _country;
            set
            {
                _country = value;
                RaisePropertyChanged(nameof(Country));
            }
        }
        public string State
        {
            get => _state;
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }
        public IList<string> CountryList
        {
            get => _countryList;
            set
            {
                _countryList = value;
                RaisePropertyChanged(nameof(CountryList));
            }
        }
        public IList<string> StateList
        {
            get => _stateList;
            set
            {
                _stateList = value;
                RaisePropertyChanged(nameof(StateList));
            }
        }

        public TreeVaultSettingsAcountVM(ITreeVaultService treeVaultService)
        {
            _treeVaultService = treeVaultService;
            // Both lists start with a single entry, and the selections are set to it so the bound
            // pickers show a value.
            CountryList = new List<string> { "United States" };
            StateList = new List<string> { "United States" };
            Country = CountryList[0];
            State = StateList[0];
        }

        private async void LoadUserProfile()
        {
            // Disabled before the try; both catch blocks swallow their exception, so the line
            // after them re-enables the view on every path.
            _treeVaultService.IsEnabledView = false;
            try
            {
                // A load that is still awaiting is cancelled, and its OperationCanceledException
                // lands in the empty catch below.
                _cts?.Cancel();
                _cts = new CancellationTokenSource();
                var serviceProfile = _treeVaultService.CloudSyncService.GetUserProfileService();
                // When no profile service is available, nothing is loaded and the fields keep
                // their current values.
                if (serviceProfile != null)
                {
                    var profile = await serviceProfile.GetProfileAsync(_cts.Token);
                    FirstName = profile.FirstName;
                    LastName = profile.LastName;
                    Email = profile.Email;
                    // A second profile call goes through PhoneProcessing with the same token
                    // source, so cancelling stops it as well.
                    var result = await PhoneProcessing.GetUserProfileAsync(_treeVaultService.CloudSyncService.SSOGetUserProfileService(), _cts);
                }
            }
            catch (OperationCanceledException)
            {
                // операция отменена
            }
            catch (Exception e)
            {
                // Other failures are passed to Process rather than thrown, since an async void
                // method has no caller that could observe them.
                e.Process();
            }
            _treeVaultService.IsEnabledView = true;
        }

        public void LoginStateChanged(string email)
        {
            // Reloads the profile from the service on every login state change.
            LoadUserProfile();
        }

        public void TabActivated()
        {
            // Activating the tab also reloads, so returning to it refreshes the fields.
            LoadUserProfile();
        }

        public void CancelOperations()
        {
            _cts?.Cancel();
        }

        public ICommand SignOutCommand
        {
            get { return _signOutCommand ?? (_signOutCommand = new RelayCommand(this.SignOutExecute)); }
        }

        private async void SignOutExecute()
        {
            _treeVaultService.IsEnabledView = false;

            try
            {
                // ConfigureAwait(true) resumes on the captured context, so IsEnabledView is reset
                // on the UI thread; errors are processed and the view is re-enabled either way.
                await _treeVaultService.CloudSyncService.SSOLogoutAsync().ConfigureAwait(true);
            }
            catch (Exception e)
            {
                e.Process();
            }

            _treeVaultService.IsEnabledView = true;
        }

        public ICommand ManageAccountCommand
        {
            get { return _manageAccountCommand ?? (_manageAccountCommand = new RelayCommand(this.ManageAccountExecute)); }
        }

        private void ManageAccountExecute()
        {
            // The dialog gets its own AccountOptionsVM, built from the cloud sync service, the
            // message box service and the current email.
            var window = new AccountOptionsWindow()
            {
                DataContext = new AccountOptionsVM(_treeVaultService.CloudSyncService, _treeVaultService.MessageBoxService, Email)
            };

            var wih = new WindowInteropHelper(window);
            // EnsureHandle creates the native window before it is shown, so its Owner can be set
            // to another window's native handle.
            wih.EnsureHandle();
            // A zero handle leaves the dialog without an owner.
            if (_treeVaultService.OwnerHandle != IntPtr.Zero)
            {
                wih.Owner = _treeVaultService.OwnerHandle;
            }
            window.ShowDialog();
        }

        public ICommand ChangePasswordCommand
        {
            get { return _changePasswordCommand ?? (_changePasswordCommand = new RelayCommand<Window>(this.ChangePasswordExecute)); }
        }

        private void ChangePasswordExecute(Window w)
        {
            var window = new ChangePasswordDlg();
            // Follows the same pattern as the account options dialog, using a ChangePasswordVM for
            // the current email.
            var viewModel = new ChangePasswordVM(_treeVaultService.CloudSyncService, _treeVaultService.MessageBoxService, Email);
            window.DataContext = viewModel;

            var wih = new WindowInteropHelper(window);
            wih.EnsureHandle();
            if (_treeVaultService.OwnerHandle != IntPtr.Zero)
            {
                wih.Owner = _treeVaultService.OwnerHandle;
            }
            window.ShowDialog();
        }

    }
}
