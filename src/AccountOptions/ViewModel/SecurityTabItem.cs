/*
 * Drives the security tab. It loads the phone contacts and multi-factor state from the SSO
 * profile, and lets the user change the password, add a phone number, verify an unverified one or
 * remove one. Each dialog is owned by the window passed as the command parameter. Adding,
 * verifying and removing report back through the notifyDataReload callback. Selecting a contact
 * re-evaluates which commands can run. CancelAsyncOperations stops both the pending call and any
 * verification wait in the current dialog view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common.TreeVaultAccountCreate.ChangePasswordDialog;
using FTM.UI.Common.TreeVaultAccountCreate.ViewModels;
using FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate;
using Sync.SMK;
using Sync.SMK.Utils;

namespace FTM.UI.Common.AccountOptions.ViewModel {
	public class SecurityTabItem : BaseTabItem {
		/// <summary>
		/// Holds the dialog view model of the latest verification, so CancelPhoneVerification can
		/// stop its wait.
		/// </summary>
		CreateTreeVaultAccountVM vm;
		/// <summary>
		/// Replaced by each verification or removal. CancelPhoneVerification cancels it and drops
		/// it.
		/// </summary>
		private CancellationTokenSource _cts;
		ICloudSyncService _icss;
		IMessageBoxService _messageBoxService;
		Action _notifyDataReload;
        string _userEmail;
        ObservableCollection<AccountContact> _contactList;
		AccountContact _selectedContact;
		bool _isTwoFactorAuthentication = false;
		bool _isWaiting;
		RelayCommand<Window> _changePasswordCommand;
		RelayCommand<Window> _addCommand;
		RelayCommand<Window> _getVerificationCodeCommand;
		RelayCommand _removeCommand;

		public SecurityTabItem(IAccountOptions accountOptions, ICloudSyncService icss, IMessageBoxService messageBoxService, Action notifyDataReload, string userEmail) : 
            base("Security", accountOptions) {
			_icss = icss;
			_messageBoxService = messageBoxService;
			_notifyDataReload = notifyDataReload;
            _userEmail = userEmail;
        }

        public ObservableCollection<AccountContact> ContactList {
			get => _contactList;
			set {
				_contactList = value;
				RaisePropertyChanged(nameof(ContactList));
			}
		}

		public AccountContact SelectedContact {
			get => _selectedContact;
			set {
				_selectedContact = value;
				RaisePropertyChanged(nameof(SelectedContact));
				// Refreshes Remove and GetVerificationCode so their enabled state follows the
				// selection.
				RaiseCanExecute();
			}
		}

		public bool IsTwoFactorAuthentication {
			get => _isTwoFactorAuthentication;
			set {
				_isTwoFactorAuthentication = value;
				RaisePropertyChanged(nameof(IsTwoFactorAuthentication));
			}
		}

		public bool IsWaiting {
			get => _isWaiting;
			set {
				_isWaiting = value;
				RaisePropertyChanged(nameof(IsWaiting));
            }
		}

        private List<AccountContact> GetFakeContact() {
			return new List<AccountContact> {
				new AccountContact("1", "5550100001", true, false),
				new AccountContact("1", "5550100002", true, false),
				new AccountContact("1", "5550100003", false, false)
			};
		}

		public RelayCommand<Window> ChangePasswordCommand =>
			_changePasswordCommand ?? (_changePasswordCommand = new RelayCommand<Window>(ChangePasswordExecute));

		void ChangePasswordExecute(Window w) {
			ChangePasswordDlg dlg = new ChangePasswordDlg();
			var vm = new ChangePasswordVM(_icss, _messageBoxService, _userEmail);
            dlg.DataContext = vm;

			// The Win32 handle is forced into existence first, so the caller's window can be set
			// as owner before the dialog is shown modally.
			var helper = new WindowInteropHelper(dlg);
			helper.EnsureHandle();
			helper.Owner = new WindowInteropHelper(w).Handle;

			dlg.ShowDialog();
		}

		public RelayCommand<Window> AddCommand =>
			_addCommand ?? (_addCommand = new RelayCommand<Window>(AddExecute));

		void AddExecute(Window w) {
			CreateTreeVaultAccountDlg dlg = new CreateTreeVaultAccountDlg();

			// Starts empty. The dialog's callback fills in code, number and verification result,
			// and the entry joins the list only when the dialog returns true.
			var newContact = new AccountContact("", "", false, false);

			dlg.DataContext = new CreateTreeVaultAccountVM(_accountOptions.CloudSyncService,
				StartPage.AddPhoneNumber, (code, number, verifResult) => {
					newContact.CountryCode = code;
					newContact.PhoneNumber = number;
					newContact.IsVerified = verifResult;
				});

			var helper = new WindowInteropHelper(dlg);
			helper.EnsureHandle();
			helper.Owner = new WindowInteropHelper(w).Handle;

			var result = dlg.ShowDialog();
			if (result == true) {
				ContactList?.Add(newContact);
				_notifyDataReload?.Invoke();
			}
		}

		public RelayCommand<Window> GetVerificationCodeCommand =>
			_getVerificationCodeCommand ?? (_getVerificationCodeCommand =
				new RelayCommand<Window>(GetVerificationCodeExecute, CanGetVerificationCodeExecute));

		async void GetVerificationCodeExecute(Window w) {
			// A fresh source for each request replaces any earlier one, so a later cancel reaches
			// only this request.
			_cts = new CancellationTokenSource();

			CreateTreeVaultAccountDlg dlg = new CreateTreeVaultAccountDlg();
			vm = new CreateTreeVaultAccountVM(_accountOptions.CloudSyncService, 
				StartPage.VerifyPhoneNumber, (code, pn, result) => {
					// Only a successful result marks the selected contact verified. A failure
					// leaves it as it was.
					if (result) {
						SelectedContact.IsVerified = result;
					}
				});

			dlg.DataContext = vm;
			var countryCode = SelectedContact.CountryCode;
			var phoneNumber = SelectedContact.PhoneNumber;
            vm.SetPhoneToVerify(countryCode, phoneNumber);
			var helper = new WindowInteropHelper(dlg);
			helper.EnsureHandle();
			helper.Owner = new WindowInteropHelper(w).Handle;

			// The code is requested before the dialog opens, using the verification method held by
			// the dialog's phone entry view model. On failure the message is shown and the dialog
			// never opens.
			IsWaiting = true;
			_accountOptions.IsEnabledView = false;
			var (success, message) = await PhoneProcessing.AddPhoneNumber(_accountOptions.CloudSyncService.SSOGetUserProfileService(),
				SelectedContact.FullPhoneNumber, 
				vm.EnterPhoneNumberVM.VerificationMethod, _cts);
			if (!success) {
				IsWaiting = false;
				_accountOptions.IsEnabledView = true;
				MessageBox.Show(message);
				return;
			}

			IsWaiting = false;
			_accountOptions.IsEnabledView = true;

			// The reload callback runs after the dialog closes, whatever its outcome.
			dlg.ShowDialog();
			_notifyDataReload.Invoke();
		}

		bool CanGetVerificationCodeExecute(Window w) {
			// Only a selected contact that is still unverified can be sent a code.
			return SelectedContact != null && SelectedContact.IsVerified == false;
		}

		public RelayCommand RemoveCommand =>
			_removeCommand ?? (_removeCommand = new RelayCommand(RemoveExecute, CanRemoveExecute));

		async void RemoveExecute() {
			// Answering No stops here, with nothing sent to the service.
			if (MessageBox.Show(Properties.CreateAccount.ConfirmEntryRemoval, "", 
					MessageBoxButton.YesNo) == MessageBoxResult.No) {
				return;
			}

			var client = _icss.SSOGetUserProfileService();
			_accountOptions.IsEnabledView = false;
            _cts = new CancellationTokenSource();
            var result = await PhoneProcessing.RemoveAsync(client, SelectedContact.FullPhoneNumber, _cts);
			// On failure the entry stays in the list and only the view is re-enabled.
			if (result.Item1 == false) {
				_accountOptions.IsEnabledView = true;
				return;
			}

			_accountOptions.IsEnabledView = true;
			_notifyDataReload?.Invoke();
			ContactList.Remove(SelectedContact);
			// Clearing the selection disables Remove and GetVerificationCode again.
			SelectedContact = null;
			RaiseCanExecute();
		}

		bool CanRemoveExecute() => SelectedContact != null;

		void RaiseCanExecute() {
			RemoveCommand.RaiseCanExecuteChanged();
			GetVerificationCodeCommand.RaiseCanExecuteChanged();
		}

		public void CancelPhoneVerification() {
			vm?.CancelWaiting();
			_cts?.Cancel();
			// Dropped so that Activated creates a new source instead of reusing a cancelled one.
			_cts = null;
        }

		public override async void Activated() {
			// Loads only while ContactList is null. A failed fetch or a null profile leaves it
			// null, so the next activation tries again.
			if (ContactList != null) {
				return;
			}

			if (_cts == null) {
				_cts = new CancellationTokenSource();
			}

			var client = _icss.SSOGetUserProfileService();
			_accountOptions.IsEnabledView = false;
			try {
                var (success, message, result) = await PhoneProcessing.GetUserProfileAsync(client, _cts);
				_accountOptions.IsEnabledView = true;
				if (!success) {
					return;
				}

				if (result != null) {
					var contactList =
						result.Contacts?.Select(c => new AccountContact(c.Contact.Substring(0, c.Contact.Length - 10),
							c.Contact.Substring(c.Contact.Length - 10), c.IsVerified.GetValueOrDefault(), false));
					ContactList = new ObservableCollection<AccountContact>(contactList ?? Enumerable.Empty<AccountContact>());
				}

				// Comes out false when the profile is null, has no Mfa data or has Mfa disabled.
				IsTwoFactorAuthentication = result?.Mfa?.Enabled == true;
			} catch (Exception e) {
				// If an exception is thrown the view is enabled again before the error is
				// processed.
				_accountOptions.IsEnabledView = true;
				e.Process();
			}
		}

		public override void CancelAsyncOperations() {
			CancelPhoneVerification();
			base.CancelAsyncOperations();
		}
	}
}
