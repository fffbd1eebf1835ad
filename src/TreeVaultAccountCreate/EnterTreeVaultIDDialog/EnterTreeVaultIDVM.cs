/*
 * View model for a dialog that takes an account ID and requests a password reset for it. The
 * forgot-password command calls the new user profile service with the entered TreeVaultID and a
 * shared cancellation token, shows the sent confirmation, and then closes the dialog through
 * CancelCommand. Both the dialog's Closing handler and CancelCommand call CancelOperations to stop
 * a request that is still in flight.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.EnterTreeVaultIDDialog
{
	using System;
	using System.Threading;
	using System.Windows;
	using System.Windows.Interop;
	using FTM.UI.Common.ViewModel;
	using FTM.Shared;
	using FTM.Shared.Services;
	using FTM.Shared.ViewModels;
	using global::Sync.SMK;
	using global::Sync.SMK.Utils;

	public class EnterTreeVaultIDVM : ViewModelBase
	{
		private string _treeVaultID;
		private bool _isBusy;
		private ICloudSyncService _cloudSyncService;
		private IMessageBoxService _messageBoxService;
		private IntPtr _windowHandle;
		// Create a cancellation token that we can use to signal cancelation
		private CancellationTokenSource _cts = new CancellationTokenSource();
		private RelayCommand<Window> _forgotPasswordCommand;
		private RelayCommand<Window> _cancelCommand;

        public string TreeVaultID
		{
			get
			{
				return this._treeVaultID;
			}

			set
			{
				this._treeVaultID = value;
				RaisePropertyChanged(nameof(TreeVaultID));
			}
		}

		public bool IsBusy
		{
			get { return this._isBusy; }
			set 
			{
				this._isBusy = value;
				RaisePropertyChanged(nameof(IsBusy));
			}
		}

		/// <summary>
		/// Takes its services from the supplied ITreeVaultService.
		/// </summary>
		public EnterTreeVaultIDVM(ITreeVaultService tvService)
		{
			this._cloudSyncService = tvService.CloudSyncService;
            _messageBoxService = tvService.MessageBoxService;
            _windowHandle = tvService.OwnerHandle;
		}

		public RelayCommand<Window> ForgotPasswordCommand
		{
			get
			{
                return this._forgotPasswordCommand ?? (this._forgotPasswordCommand = new RelayCommand<Window>((w) => ForgotPasswordCommandExecuted(w))); 
			}
		}

		public RelayCommand<Window> CancelCommand
		{
			get
			{
                return this._cancelCommand ?? (this._cancelCommand = new RelayCommand<Window>((w) => CancelCommandExecuted(w)));
			}
		}

		private async void ForgotPasswordCommandExecuted(Window w)
		{
			try
			{
				// make the service call for forgot password
				this.IsBusy = true;
				// The entered TreeVaultID is the identifier sent to the service.
				await this._cloudSyncService.SSOGetNewUserProfileService().ForgotPassword(this.TreeVaultID, this._cts.Token);
                //show password has been sent dlg
                PasswordVerifier.ShowResendPasswordDialog(_messageBoxService, new WindowInteropHelper(w).Handle);
                // Reuses the cancel path to close the window. The request has already completed,
                // so cancelling the token only affects later calls.
                this.CancelCommand.Execute(w); //close the dialog
            }
            catch(OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Cancellation is silent. Any other failure is turned into a user message, and the
                // dialog stays open.
                ExceptionToUserMessageAdapter.Process(ex);
            }
            // Cleared on every path, including after the window has closed.
            this.IsBusy = false;
        }

		private void CancelCommandExecuted(Window w)
		{
			this.CancelOperations();
			w.Close();
		}

		public void CancelOperations()
		{
			// cancel the operation using the cancelation token source
			this._cts.Cancel();
		}
	}
}
