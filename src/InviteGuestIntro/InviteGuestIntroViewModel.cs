/*
 * Tracks the connection and page-load state behind the hosted browser view, so the view can switch
 * between the web page and an offline or error state. It listens to the browser's Navigating,
 * DocumentCompleted and error events and to connection state changes. IsLoading marks a load in
 * progress, and only then does DocumentCompleted update the state. When the connection returns, it
 * calls back into the view to navigate again.
 */
using FTM.Connectivity;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using FTM.Shared.ViewModels;
using System;

namespace FTM.UI.Common.InviteGuestIntro
{
    public class InviteGuestIntroViewModel : ViewModelBase
    {
        private readonly WebView2WPF _browser;
        private readonly IConnectionManager _connectionManager;
        private bool _isWebBrowserEnabled;
        private NoConnectionTreeVaultState _noConnectionTreeVaultState;
        /// <summary>
        /// Holds the bad-request flag from the last processed load; while it is set, the error
        /// handler leaves NoConnectionTreeVaultState unchanged.
        /// </summary>
        private bool _isBadRequest;
        private bool _isLoading;
        private Action _updateNavigateURL;


        public InviteGuestIntroViewModel(WebView2WPF browser, IConnectionManager connectionManager, Action updateNavigateURL)
        {
            this.IsLoading = false;
            this.IsWebBrowserEnabled = true;
            _updateNavigateURL = updateNavigateURL;
            _browser = browser;
            _browser.DocumentCompleted += _browser_DocumentCompleted;
            _browser.Document_Window_Error += _browser_Document_Window_Error;
            _browser.Navigating += _browser_Navigating;
            _isBadRequest = false;
            _connectionManager = connectionManager;
            InitConnectionManager();
        }

        private void InitConnectionManager()
        {
            if (_connectionManager == null) return;

            if (_connectionManager.ConnectionState != ConnectionState.Connected)
            {
                IsWebBrowserEnabled = false;
                NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
            }
            else
            {
                IsWebBrowserEnabled = true;
            }

            // Current state is applied before subscribing, so the view starts correct even if no
            // change event ever fires.
            _connectionManager.ConnectionStateChangedEvent += _connectionManager_ConnectionStateChangedEvent;
        }

        /// <summary>
        /// False when the connection manager is null, because null does not equal Connected.
        /// </summary>
        public bool CanBeRefreshed => _connectionManager?.ConnectionState == ConnectionState.Connected;

        public NoConnectionTreeVaultState NoConnectionTreeVaultState
        {
            get { return _noConnectionTreeVaultState; }
            set
            {
                _noConnectionTreeVaultState = value;
                RaisePropertyChanged(nameof(NoConnectionTreeVaultState));
            }
        }

        public bool IsWebBrowserEnabled
        {
            get { return _isWebBrowserEnabled; }
            set
            {
                _isWebBrowserEnabled = value;
                RaisePropertyChanged(nameof(IsWebBrowserEnabled));
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        private void _connectionManager_ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.CurrentState != ConnectionState.Connected)
            {
                IsWebBrowserEnabled = false;
                NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
            }
            else if (e.CurrentState == ConnectionState.Connected)
            {
                IsWebBrowserEnabled = true;

                // The view's navigation callback reloads the page once the browser is enabled
                // again; it is skipped if no callback was given.
                _updateNavigateURL?.DynamicInvoke();
            }
        }

        private void _browser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            IsLoading = true;
        }

        /// <summary>
        /// Any page error hides the browser and ends loading. The state then depends on the cause:
        /// offline if disconnected, OnlineNoInternet for errors other than ERR_ABORTED.
        /// </summary>
        private void _browser_Document_Window_Error(object sender, Shared.IHtmlElementErrorEventArgs e)
        {
            IsWebBrowserEnabled = false;
            IsLoading = false;

            if (!_isBadRequest)
            {
                if (_connectionManager?.ConnectionState != ConnectionState.Connected)
                {
                    NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
                }
                else if (!e.Description.Equals("ERR_ABORTED"))
                {
                    NoConnectionTreeVaultState = NoConnectionTreeVaultState.OnlineNoInternet;
                }
                else
                {
                    // An aborted load sets IsLoading back to true, so the next DocumentCompleted
                    // is still processed and can re-enable the browser.
                    IsLoading = true;
                }
            }
        }


        private void _browser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // Completions outside a load started by Navigating, or one restored after ERR_ABORTED,
            // are ignored.
            if (IsLoading)
            {
                // Only these event args carry the bad-request flag; other args leave the enabled
                // state and _isBadRequest as they were but still end loading.
                var se = e as WV2BrowserDocumentCompletedEventArgs;
                if(se != null)
                {
                    _isBadRequest = se.IsBadRequest;
                    if (_isBadRequest)
                    {
                        IsWebBrowserEnabled = false;
                        NoConnectionTreeVaultState = NoConnectionTreeVaultState.ServiceUnavailable;
                    }
                    else
                    {
                        IsWebBrowserEnabled = true;
                    }
                }

                IsLoading = false;
                // Set after every processed load.
                _browser.PreconditionURL = "Fake.url";
            }
        }
    }
}
