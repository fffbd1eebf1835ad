/*
 * Backs the HTML preview window opened from the customize dialog. When the dialog is shown, it
 * asks the IInvitationEmail for its HTML under a fresh cancellation token and sets IsReady once
 * the HTML arrives. Any failure other than cancellation closes the dialog with false. Send closes
 * with true and Close with false, and closing cancels any pending HTML request.
 */
#region

using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Common.TreeVaultInviteGuest.Controls;
using System;
using System.Threading;
using System.Windows.Input;

#endregion

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    internal class InvitationEmailPreviewViewModel2 : ViewModelBase, IDialogViewModel
    {
        #region Privates properties
        private IInvitationEmail Email { get; }
        #endregion Privates properties

        #region Properties
        public string Subject => Email?.Subject;
        public string HTML
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// False while the HTML is being fetched and set to true only after it has been stored.
        /// </summary>
        public bool IsReady
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        private CancellationTokenSource _cts;
        #endregion Properties

        #region Constructor

        public InvitationEmailPreviewViewModel2(IInvitationEmail email)
        {
            Email = email;
        }
        #endregion Constructor

        #region SendCommand
        public ICommand SendCommand => Get<ICommand>() ?? CreateCommand(SendExecute);

        private void SendExecute()
        {
            CloseRequest?.Invoke(this, true);
        }
        #endregion SendCommand

        #region CloseCommand
        public ICommand CloseCommand => Get<ICommand>() ?? CreateCommand(CloseExecute);

        private void CloseExecute()
        {
            CloseRequest?.Invoke(this, false);
        }
        #endregion CloseCommand

        #region IDialogViewModel

        public async void OnDialogShown()
        {
            // Cancels the request from any earlier showing before starting a new one, so only the
            // newest request owns _cts.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            IsReady = false;
            try
            {
                HTML = await Email.GetHTMLAsync(_cts.Token);
                IsReady = true;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Treats a failure to build the HTML as a cancelled preview, so the caller does
                // not go on to send.
                CloseRequest?.Invoke(this, false);
            }
        }
        public void OnDialogClosed()
        {
            // Cancels an HTML request that is still running.
            _cts?.Cancel();
        }
        #endregion IDialogViewModel
        #region IDialogViewModel Members

        public IntPtr OwnerHandle { get; set; }

        public IntPtr Handle { get; set; }

        public event EventHandler<bool?> CloseRequest;
        #endregion IDialogViewModel Members
        #region IInvokeInUIThread
        public event EventHandler<Action> InvokeInUIThreadRequest;
        #endregion IInvokeInUIThread
    }
}
