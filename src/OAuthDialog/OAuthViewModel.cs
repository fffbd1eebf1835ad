/*
 * Drives the OAuth dialog: it starts a local redirect listener, waits for the authorization result
 * and asks the dialog to close. InitializeListenerAndProcessAuth must run before Url has a real
 * port and before a result can arrive. DisposeListener cancels the wait and releases the listener.
 * Both the cancel command and a received result go through CloseRequest.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using System;
using System.Threading;
using System.Windows.Input;
using WebServiceProxies.OAuth2;

namespace FTM.UI.Common.OAuthDialog
{
    public class OAuthViewModel : ViewModelBase
    {
        private int[] _redirectURLports;
        private OAuthRedirectLocalHostListener _listener;
        private CancellationTokenSource _cts;
        private readonly bool _isFamilySearch;
        private Func<int, Uri> _getUrl;

        public event EventHandler<bool> CloseRequest;

        public OAuthViewModel(Func<int, Uri> getExternalURL, int[] redirectURLports, bool isFamilySearch)
        {
            _getUrl = getExternalURL;
            _redirectURLports = redirectURLports;
            _isFamilySearch = isFamilySearch;
        }

        public void InitializeListenerAndProcessAuth()
        {
            _cts = new CancellationTokenSource();
            _listener = new OAuthRedirectLocalHostListener(_redirectURLports);
            ProcessOAuth();
        }

        private async void ProcessOAuth()
        {
            try
            {
                // A successful receive stores Result before requesting close, so GetResult can
                // read it once ShowDialog returns.
                Result = await _listener.ReceiveCodeAsync(_getUrl, _cts.Token);
                CloseDialog(true);
            }
            catch { }
        }

        /// <summary>
        /// Before the listener exists, the URL provider is called with port 0.
        /// </summary>
        public Uri Url => _getUrl.Invoke(_listener?.Port ?? 0);

        public string Result { get; private set; }

        public ICommand CancelCommand => Get<ICommand>()
             ?? CreateCommand(CancelExecute);

        public string DialogText => _isFamilySearch 
            ? GlobalStrings.OAuthFSDescription
            : GlobalStrings.OAuthGoogleDescription;

        private void CancelExecute()
        {
            CloseDialog(false);
        }

        private void CloseDialog(bool result)
        {
            CloseRequest?.Invoke(this, result);
        }

        public void DisposeListener()
        {
            // Cancelling first stops a pending receive before the listener is disposed. Later
            // calls do nothing because the fields are null.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;
            _listener?.Dispose();
            _listener = null;
        }

        public RelayCommand ReopenBrowserCommand => Get<RelayCommand>()
            ?? CreateCommand(ReopenBrowserExecute);

        private void ReopenBrowserExecute()
        {
            // Does nothing when no listener is running.
            _listener?.ReOpenRequestUrl();
        }
    }
}
