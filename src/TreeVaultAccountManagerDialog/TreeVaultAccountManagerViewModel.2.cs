/*
 * Hosts a cloud account page in an embedded CEF browser. It picks a start URL from the requested
 * view, navigates once the browser has initialized, and turns connection changes, document errors
 * and completed loads into the IsWebBrowserEnabled, NoConnectionTreeVaultState and
 * IsRetryInProgress properties that a view can bind to. It sets itself as the browser's
 * ObjectForScripting, which exposes its public methods (signOut, GetToken, NeedRefreshToken,
 * PrintPdf, DeleteAntennaTree and others) to page script. The _isBadRequest and
 * _documentWindowError fields carry state between the error handler and the completion handler.
 * Several public actions end by raising a closing request.
 */
using Microsoft.Practices.CompositeUI;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Threading;
using Sync.JALTALOR;
using FTM.Connectivity;
using FTM.Data.DF.DataObjectProvider.Journal;
using FTM.Shared.TreeVault;
using FTM.Shared;
using FTM.UI.Common.CEF;
using FTM.UI.Common.ClosableBase;
using FTM.UI.Common.Services;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using FTM.Shared.Services;
using FTM.Data;
using System.Net;
using FTM.Shared.Helpers;
using PdfiumLiteWPFExtensions.Controls;
using FTM.UI.Common.CustomMessageBoxes;

namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    public class TreeVaultAccountManagerViewModel : CloseableViewModel, INotifyPropertyChanged
    {
        #region fields

        private readonly CEFWebBrowser _browser;
        private ICloudSyncManagementService _cloudSyncManagementService;
        private ITreeVaultSharingService _treeSharingManager;
        private IMessageBoxService _messageBoxService;
        private string _url = string.Empty;
        private bool _isWebBrowserEnabled;
        private IConnectionManager _connectionManager;
        private RelayCommand _retryCommand;
        private NoConnectionTreeVaultState _noConnectionTreeVaultState;
        private bool _isBadRequest;
        private bool _documentWindowError;
        private bool _isRetryInProgress;
        private IExistenceOriginalFileWatcher _fileWatcher;
        private Dispatcher _dispatcher;
        private WorkItem _workItem;
        #endregion fields

        #region ctor
        /// <summary>
        /// Services must be resolved before GetUrl runs, because GetUrl reads
        /// _cloudSyncManagementService. If that service is missing, GetUrl requests closing and
        /// returns null, and _browser_Initialized then skips navigation. The file watcher comes
        /// from the root work item and the other services from this work item. Only this
        /// constructor subscribes to Disposed.
        /// </summary>
        public TreeVaultAccountManagerViewModel(CEFWebBrowser browser, WorkItem workItem, TreeVaultManagerView treeVaultManagerView, string email = null)
        {
            this.IsWebBrowserEnabled = true;

            _workItem = workItem;
            _cloudSyncManagementService = _workItem.Services.Get<ICloudSyncManagementService>();
            _connectionManager = _workItem.Services.Get<IConnectionManager>();
            _fileWatcher = _workItem.RootWorkItem.Services.Get<IExistenceOriginalFileWatcher>();
            _messageBoxService = _workItem.Services.Get<IFTMMessageBoxService>();
            // The base service is cast explicitly to the sharing interface, so a registered object
            // of another type throws InvalidCastException here.
            _treeSharingManager = (ITreeVaultSharingService)_workItem.Services.Get<ITreeVaultSharingBaseService>();

            _connectionManager.ConnectionStateChangedEvent += _connectionManager_ConnectionStateChangedEvent;
            // Records the dispatcher of the thread that builds the view model.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _browser = browser;
            // The URL is computed once. RetryCommand navigates to this same value again.
            _url = this.GetUrl(treeVaultManagerView, email);
            _browser.Initialized += _browser_Initialized;
            _browser.Navigating += _browser_Navigating;
            _browser.DocumentCompleted += _browser_DocumentCompleted;
            _browser.Document_Window_Error += _browser_Document_Window_Error;
            _browser.ObjectForScripting = this;
            _browser.Disposed += _browser_Disposed;
            _isBadRequest = false;
            _documentWindowError = false;

            // Looks up the UnlinkTree command on the root work item without keeping it.
            // DeleteAntennaTree looks it up again by name before executing it.
            _ = _workItem.RootWorkItem.Commands["UnlinkTree"];
        }

        /// <summary>
        /// Takes a ready URL and an existing connection manager, with no work item. As a result the
        /// cloud service, work item and file watcher stay null: GetToken returns null, signOut and
        /// NeedRefreshToken skip their service calls, and DeleteAntennaTree returns at once.
        /// Passing a null url throws at ToString.
        /// </summary>
        public TreeVaultAccountManagerViewModel(CEFWebBrowser browser, Uri url, IConnectionManager connectionManager)
        {
            this.IsWebBrowserEnabled = true;

            _connectionManager = connectionManager;
            _connectionManager.ConnectionStateChangedEvent += _connectionManager_ConnectionStateChangedEvent;
            _browser = browser;
            _url = url.ToString();
            _browser.Initialized += _browser_Initialized;
            _browser.Navigating += _browser_Navigating;
            _browser.DocumentCompleted += _browser_DocumentCompleted;
            _browser.Document_Window_Error += _browser_Document_Window_Error;
            _browser.ObjectForScripting = this;
            _isBadRequest = false;
        }
        #endregion ctor
        #region properties

        /// <summary>
        /// Unlike IsRetryInProgress, this setter raises the change notification even when the value
        /// is the same.
        /// </summary>
        public NoConnectionTreeVaultState NoConnectionTreeVaultState
        {
            get { return _noConnectionTreeVaultState; }
            set 
            { 
                _noConnectionTreeVaultState = value;
                RaisePropertyChanged("NoConnectionTreeVaultState");
            }
        }

        public bool IsRetryInProgress
        {
            get { return _isRetryInProgress; }
            private set
            {
                if (_isRetryInProgress != value)
                {
                    _isRetryInProgress = value;
                    RaisePropertyChanged(nameof(IsRetryInProgress));
                }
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
        #endregion properties

        #region EventHandlers

        /// <summary>
        /// Only the change to a state other than Online is handled. Coming back online does not
        /// re-enable the browser; that happens only when a later load completes while the state is
        /// Online.
        /// </summary>
        void _connectionManager_ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.CurrentState != ConnectionState.Online)
            {
                this.IsWebBrowserEnabled = false;
                this.NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
            }
        }

        /// <summary>
        /// Page errors always clear the retry flag and disable the browser. After that, a bad
        /// request recorded by the last completed load keeps ServiceUnavailable, an offline
        /// connection shows Offline, and an online connection shows OnlineNoInternet. In the online
        /// case it also marks _documentWindowError so that the next completion keeps the browser
        /// disabled.
        /// </summary>
        void _browser_Document_Window_Error(object sender, IHtmlElementErrorEventArgs e)
        {
            this.IsRetryInProgress = false;
            IsWebBrowserEnabled = false;
            if (!_isBadRequest)
            {
                if (_connectionManager.ConnectionState != ConnectionState.Online)
                {
                    this.NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
                }
                else
                {
                    // An aborted load returns without changing the state or the error flag, but
                    // the browser stays disabled from the line above.
                    if (e.Description.Equals("ERR_ABORTED"))
                        return;
                    this.NoConnectionTreeVaultState = NoConnectionTreeVaultState.OnlineNoInternet;
                    _documentWindowError = true;
                }
            }
        }

        /// <summary>
        /// Only CEF completion args carry IsBadRequest; any other args enable the browser
        /// unconditionally. Example: an error first sets OnlineNoInternet and _documentWindowError
        /// true. A following good load then computes !true &amp;&amp; online, which is false, so
        /// the browser stays disabled.
        /// </summary>
        private void _browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            var args = e as CefBrowserDocumentCompletedEventArgs;
            if (args != null)
            {
                _isBadRequest = args.IsBadRequest;
                if (_isBadRequest)
                {
                    IsWebBrowserEnabled = false;
                    this.NoConnectionTreeVaultState = NoConnectionTreeVaultState.ServiceUnavailable;
                }
                else
                {
                    IsWebBrowserEnabled = !_documentWindowError && _connectionManager.ConnectionState == ConnectionState.Online;
                }
            }
            else
            {
                IsWebBrowserEnabled = true;
            }

            this.IsRetryInProgress = false;
            // The error flag is reset after every completion, so each load is judged only by
            // errors raised since the last one.
            _documentWindowError = false;
        }

        private void _browser_Initialized(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(_url))
            {
                this.TryToNavigate(_url);
            }
        }

        /// <summary>
        /// A null URL, which GetUrl returns when the cloud service is missing, closes the view
        /// instead of navigating. IsRetryInProgress stays true until DocumentCompleted or the error
        /// handler clears it.
        /// </summary>
        private void TryToNavigate(string url)
        {
            if (url == null)
            {
                OnClosingRequest(null);
                return;
            }
            this.IsRetryInProgress = true;
            _browser.Navigate(url);
        }

        private void _browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
        }
        #endregion EventHandlers

        #region methods


        #endregion methods

        #region Build URL
        /// <summary>
        /// Only the RestorePassword view uses the email argument. Account and any enum value not
        /// listed here fall through to the plan management URL.
        /// </summary>
        private string GetUrl(TreeVaultManagerView treeVaultManagerView, string email)
        {
            if (_cloudSyncManagementService == null)
            {
                OnClosingRequest(null);
                return null;
            }

            switch (treeVaultManagerView)
            {
                case TreeVaultManagerView.Subscription:
                    return _cloudSyncManagementService.GetPlanSubscriptionUrl();
                case TreeVaultManagerView.RestorePassword:
                    return _cloudSyncManagementService.GetRestorePasswordUrl(email);
                case TreeVaultManagerView.NextOfKin:
                    return _cloudSyncManagementService.GetPlanNextOfKinUrl();
                case TreeVaultManagerView.FtmAlbumWALK:
                    return _cloudSyncManagementService.GetFTMAlbumWALKUrl();
                case TreeVaultManagerView.FtmConnect:
                    return _cloudSyncManagementService.GetFTMConnectUrl();
                case TreeVaultManagerView.NextOfKinAbout:
                    return _cloudSyncManagementService.GetNextOfKinAboutUrl();
                case TreeVaultManagerView.GuestInvite:
                    return _cloudSyncManagementService.GetGuestInviteUrl();
                case TreeVaultManagerView.Account:
                default:
                    return _cloudSyncManagementService.GetPlanManagementUrl();
            }
        }
        #endregion Build URL

        #region Commands

        #region Retry Command
        public RelayCommand RetryCommand
        {
            get
            {
                // Created on first access, and the same instance is returned afterwards.
                return _retryCommand ?? (_retryCommand = new RelayCommand(new Action(this.RetryCommandExecute)));
            }
        }

        private void RetryCommandExecute()
        {
            this.TryToNavigate(_url);
        }
        #endregion Retry Command

        public void Cancel()
        {
            OnClosingRequest(null);
        }

        public void Connect()
        {
        }

        /// <summary>
        /// Closing is requested whether or not the service exists and whether or not Logout
        /// succeeds. Any exception from Logout is caught and ignored.
        /// </summary>
        public async void signOut()
        {
            try
            {
                if (_cloudSyncManagementService != null)
                {
                    await _cloudSyncManagementService.Logout();
                }
            }
            catch { }
            OnClosingRequest(null);
        }

        public void BackToLogin()
        {
            OnClosingRequest(null);
        }

        public void OpenHelpInfo()
        {
            // Opens the local help file at a fixed topic path.
            FTM.Shared.HelpUtility.ShowHelp(FTM.Shared.Utils.GetHelpFilePath(), HelpNavigator.Topic, "/c_Plan/Storing_Your_Trees_in_TreeVault_Cloud.htm");
        }

        public void OpenExternalLink(string url)
        {
            FTM.Shared.Utils.OpenUrlInBrowser(url);
        }

        /// <summary>
        /// Returns null when the view model was built without the cloud service.
        /// </summary>
        public string GetToken()
        {
            return _cloudSyncManagementService?.GetToken();
        }

        /// <summary>
        /// The page is told the token is ready only after UpdateToken completes without throwing.
        /// The code after the await may run off the browser's thread, so setToken is marshalled
        /// through Invoke when InvokeRequired is true.
        /// </summary>
        public async void NeedRefreshToken()
        {
            if(_cloudSyncManagementService == null)
            {
                return;
            }

            try
            {
                await _cloudSyncManagementService.UpdateToken();
            }
            catch
            {
                return;
            }
            
            if (_browser.InvokeRequired)
            {
                _browser.Invoke(new Action(this.setToken));
                return;
            }
            setToken();
        }


        public async void PrintPdf(string url)
        {
            try
            {
                // Any file already at the temp path is deleted first, so the download writes a new
                // file.
                string sFilePath = FileUtils.CreateTempFile("nok", ".pdf", false);
                if (File.Exists(sFilePath))
                {
                    File.Delete(sFilePath);
                }

                using (WebClient client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(url, sFilePath);
                }

                // Printing is marshalled to the browser's thread through Invoke once the download
                // finishes. An exception during download or printing ends the method with no
                // further action.
                this._browser.Invoke(new Action(() =>
                {
                    var doc = new PdfPrintableDocument(sFilePath);
                    doc.Print("NOK");
                }));
            }
            catch (Exception ex)
            {
            }
        }
        #endregion Commands

        /// <summary>
        /// For this method we are fire and forget
        /// </summary>
        public async void DeleteAntennaTree()
        {
            // Returns at once when the cloud service is absent, as it is with the second
            // constructor.
            if (_cloudSyncManagementService == null)
                return;

            // Set inside the dialog action and read after it has run.
            bool _shouldDeleteTree = false;

            // Show Delete warning dialog
            var showDialogAction = new Action(() =>
            {
                var cancelButton = MessageBoxPredefinedButtonInfoFactory.CreateCancel(null);
                IMessageBox messageBox = CustomMessageBoxHelper.CreateStandardDialog(
                    messageBoxService: _messageBoxService,
                    caption: FTM.Shared.GlobalStrings.TreeVaultCloudServices,
                    messageText: FTM.Shared.GlobalStrings.DeleteAntennaTreeMessage,
                    descriptionText: FTM.Shared.GlobalStrings.ThisCannotBeUndoneDescription,
                    messageBoxImage: MessageBoxService.Image.Exclamation,
                    buttons: new[]
                    {
                        MessageBoxPredefinedButtonInfoFactory.CreateDelete(null),
                        cancelButton
                    },
                    defaultButton: cancelButton,
                    customCloseResult: null);

                // A dialog result of 0 counts as confirmation. Any other result, including cancel,
                // leaves the flag false.
                _shouldDeleteTree = messageBox.ShowDialog() == 0;
            });

            // Invoke blocks until the dialog closes, so the flag is set before it is checked
            // below.
            if (_browser.InvokeRequired)
                _browser.Invoke(showDialogAction);
            else
                showDialogAction();

            if (!_shouldDeleteTree)
                return;

            try
            {
                // The sync id is read before the delete, so the comparison below uses the id that
                // was current before removal.
                string syncId = _fileWatcher.DocumentInfo?.SyncId;

                await _cloudSyncManagementService.DeleteAntenaTree();

                var refreshAction = new Action(() =>
                {
                    // Reloads the page completely, bypassing any cached content, after the
                    // deletion.
                    _browser.Refresh(WebBrowserRefreshOption.Completely);
                });

                if (_browser.InvokeRequired)
                    _browser.Invoke(refreshAction);
                else
                    refreshAction();

                // Asks the watcher to re-check file existence now rather than waiting for its next
                // check.
                _fileWatcher?.CheckExistenceImmediately();

                // Unlinking runs only when the saved id parses as a Guid and equals the SyncId of
                // the journal provider of the current data manager. An empty or non-Guid id skips
                // it.
                if (!String.IsNullOrEmpty(syncId) && Guid.TryParse(syncId, out Guid syncIdValue))
                {
                    var journalProvider = (_workItem?.Services.Get<IDataService>() as FTM.Data.DataManager)?.NextDB?.TreeVaultJournalJournalProvider;

                    if (journalProvider != null && journalProvider.SyncId == syncIdValue)
                    {
                        _workItem.RootWorkItem.Commands["UnlinkTree"].Execute();
                    }
                }
            }
            catch (Exception e)
            {
                // Failures from the delete, refresh or unlink steps are passed to the adapter
                // together with its default log service.
                global::Sync.JALTALOR.Utils.ExceptionToUserMessageAdapter.Process(e, global::Sync.JALTALOR.Utils.ExceptionToUserMessageAdapter.DefaultLogService);
            }
        }
        /// <summary>
        /// Returns the version of the executing assembly as a dotted string.
        /// </summary>
        public string GetAppVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// When the browser is disposed, the user profile's expiry flag and storage size are
        /// refreshed. Every step of the null-conditional chain can end the work quietly, and
        /// exceptions are ignored.
        /// </summary>
        private async void _browser_Disposed(object sender, EventArgs e)
        {
            try
            {
                var serv = _workItem?.RootWorkItem?.Services?.Get<ICloudSyncService>()?.GetUserProfileService();
                if (serv != null)
                {
                    await serv.UpdateIsExpired();
                    await serv.GetUserSizeAsync(TimeSpan.Zero);
                }
            }
            catch { }
        }

        /// <summary>
        /// Calls the page's tokenIsReady script function. Script errors are caught and ignored.
        /// </summary>
        private void setToken()
        {
            try
            {
                _browser.InvokeScript("window.tokenIsReady");
            }
            catch (Exception ex)
            {
            }
        }
    }
}
