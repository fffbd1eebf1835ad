/*
 * View model for changing a cloud account password. Each of the three password setters re-runs
 * UpdateCanContinue, which allows continuing only when the current and new passwords both pass
 * PasswordVerifier and the confirmation matches. The change and forgot-password commands call the
 * user profile service with one shared cancellation token and keep IsBusy set during the call.
 * Failures other than cancellation go to ExceptionToUserMessageAdapter. Cancelling, whether
 * through the command or through the dialog's Closing handler, signals that token.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.ChangePasswordDialog
{
	using System;
	using System.Threading;
	using System.Windows;
	using System.Windows.Interop;
	using FTM.Shared;
	using FTM.Shared.Services;
	using FTM.Shared.ViewModels;
	using FTM.UI.Common.TreeVaultAccountCreate.ViewModels;
	using Newtonsoft.Json;
	using global::Sync.SMK;
	using global::Sync.SMK.Utils;

    public class ChangePasswordVM : ViewModelBase, ICanContinue
    {
		private string _password = "";
		private string _confirmPassword = "";
		private string _currentPassword = "";
		private ICloudSyncService _cloudSyncService;
		private IMessageBoxService _messageBoxService;
		private string _userEmail;
		private bool _canContinue;
		private bool _isBusy;
		private RelayCommand<Window> _forgotPasswordCommand;
		private RelayCommand<Window> _cancelCommand;
		private RelayCommand<Window> _changePasswordCommand;
		// Create a cancellation token that we can use to signal cancelation
		private CancellationTokenSource _cts = new CancellationTokenSource();

		public ChangePasswordVM(ICloudSyncService cloudSyncService, IMessageBoxService messageBoxService, string userEmail)
		{
			this._cloudSyncService = cloudSyncService;
			this._messageBoxService = messageBoxService;
			this._userEmail = userEmail;
		}

        public bool HasChanges { get; set; }

		public string Password
		{
			get
			{
				return this._password;
			}

			set
			{
				// HasChanges only reflects whether this one assignment changed this field, and it
				// is overwritten by each setter call.
				this.HasChanges = this._password != value;
				this._password = value;
				this.UpdateCanContinue();
				this.RaisePropertyChanged(nameof(Password));
			}
		}

		public string ConfirmPassword
		{
			get
			{
				return this._confirmPassword;
			}

			set
			{
				this.HasChanges = this._confirmPassword != value;
				this._confirmPassword = value;
				this.UpdateCanContinue();
				this.RaisePropertyChanged(nameof(ConfirmPassword));
            }
		}

		public string CurrentPassword
		{
			get
			{
				return this._currentPassword;
			}

			set
			{
				this.HasChanges = this._currentPassword != value;
				this._currentPassword = value;
				this.UpdateCanContinue();
				this.RaisePropertyChanged(nameof(CurrentPassword));
			}
		}

		public bool CanContinue
		{
			get
			{
				return this._canContinue;
			}

			set
			{
				this._canContinue = value;
				this.RaisePropertyChanged(nameof(CanContinue));
			}
		}

		public bool IsBusy
		{
			get
			{
				return this._isBusy;
			}

			set
			{
				this._isBusy = value;
				this.RaisePropertyChanged(nameof(IsBusy));
			}
		}

		public void UpdateCanContinue()
		{
			// The Password == ConfirmPassword test is an ordinal, case-sensitive comparison.
			this.CanContinue = this.IsGoodPassword(this.CurrentPassword) && this.IsGoodPassword(this.Password) && this.Password == this.ConfirmPassword;
		}

		private bool IsGoodPassword(string pwd)
		{
            return PasswordVerifier.VerifyPassword(pwd);
        }

		public RelayCommand<Window> ForgotPasswordCommand
		{
			get
			{
				return this._forgotPasswordCommand 
					?? (this._forgotPasswordCommand = new RelayCommand<Window>((w) => ForgotPasswordCommandExecuted(w)));
			}
		}

		public RelayCommand<Window> ChangePasswordCommand
		{
			get
			{
				return this._changePasswordCommand
					?? (this._changePasswordCommand = new RelayCommand<Window>((w) => ChangePasswordCommandExecuted(w)));
			}
		}

		public RelayCommand<Window> CancelCommand
		{
			get
			{
				return this._cancelCommand
					?? (this._cancelCommand = new RelayCommand<Window>((w) => CancelCommandExecuted(w)));
			}
		}

		private async void ForgotPasswordCommandExecuted(Window w)
		{
            try
			{
				this.IsBusy = true;
				// The request is sent for the email given to the constructor, not for any typed
				// address. A cancelled token ends in the OperationCanceledException branch with no
				// message.
				await this._cloudSyncService.SSOGetUserProfileService().ForgotPassword(this._userEmail, this._cts.Token);
				//show password has been sent dlg
				PasswordVerifier.ShowResendPasswordDialog(_messageBoxService, new WindowInteropHelper(w).Handle);
			}
            catch(OperationCanceledException) { }
            catch (Exception ex)
            {
                ExceptionToUserMessageAdapter.Process(ex);
            }
			// Reached after success, cancellation or a handled error, so the busy state is always
			// cleared.
			this.IsBusy = false;
		}

		private async void ChangePasswordCommandExecuted(Window w)
		{
			try
			{
				// make the service call to change PW
				this.IsBusy = true;
				await this._cloudSyncService.SSOGetUserProfileService().ChangePasswordAsync(this.CurrentPassword, this.Password, this.ConfirmPassword, this._cts.Token);
				//change our user settings for ssoCloudPw if it's there
				if (!string.IsNullOrEmpty(Settings.Default.SCldPD))
				{
					// A stored SCldPD value is replaced by the new password. When none is stored,
					// nothing is saved.
					Settings.Default.SCldPD = this.Password;
				}
				// Closing raises the dialog's Closing handler, which cancels the token. The
				// awaited call has already finished by then, so nothing is interrupted.
				w.Close();
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception ex)
			{
				ExceptionToUserMessageAdapter.Process(ex);
			}
			this.IsBusy = false;
		}

		private void CancelCommandExecuted(Window w)
		{
			this.CancelOperations();
			// CancelOperations runs before Close, and Close then triggers the Closing handler,
			// which cancels again. Cancelling an already cancelled source has no further effect.
			w.Close();
		}

		/// <summary>
		/// The single token source is never replaced, so once it is cancelled every later command
		/// receives an already cancelled token.
		/// </summary>
		public void CancelOperations()
		{
			// cancel the operation using the cancelation token source
			this._cts.Cancel();
		}
	}
}
