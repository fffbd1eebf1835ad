/*
 * Hosts a cloud account web page in an embedded WebView2 control and exposes this object to the
 * page script, so the page can call its public methods for tokens, sign-out, printing, help,
 * external links and tree deletion. The constructor resolves services, builds the target URL,
 * attaches browser and connection handlers, and only then navigates. The error and completion
 * handlers share the _isBadRequest and _documentWindowError flags, and from them set
 * IsWebBrowserEnabled and NoConnectionTreeVaultState, which raise change notifications. Work that
 * touches the control from an awaited continuation is marshalled back through the browser's
 * Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Threading;
using FTM.Connectivity;
using FTM.Data.DF.DataObjectProvider.Journal;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.TreeVault;
using FTM.UI.Common.ClosableBase;
using FTM.UI.Common.Services;
using FTM.UI.Common.CustomMessageBoxes;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using PdfiumLiteWPFExtensions.Controls;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Services.GeneralClient;
using Sync.SMK.Utils;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    /// <summary>
    /// Serves both as the dialog's view model and as the script bridge object, so every public
    /// method here can be reached from page JavaScript.
    /// </summary>
    public class TreeVaultAccountManagerViewModel : CloseableViewModel
    {
        #region Fields
        /// <summary>
        /// Set once in a constructor; methods that may run off the UI thread check InvokeRequired
        /// on it before touching the control or showing dialogs.
        /// </summary>
        private readonly WebView2WinForm _browser;
        private ICloudSyncManagementService _cloudSyncManagementService;
        private ITreeVaultSharingService _treeSharingManager;
        private IMessageBoxService _messageBoxService;
        private bool _isWebBrowserEnabled;
        private IConnectionManager _connectionManager;
        private RelayCommand _retryCommand;
        private string _url = string.Empty;
        private NoConnectionTreeVaultState _noConnectionTreeVaultState;
        /// <summary>
        /// Set by the completion handler from the event args; while true, the error handler leaves
        /// NoConnectionTreeVaultState at ServiceUnavailable.
        /// </summary>
        private bool _isBadRequest;
        /// <summary>
        /// Set by the error handler for a non-aborted error while connected, then read and cleared
        /// by the next completion, so one error keeps the page disabled for that load only.
        /// </summary>
        private bool _documentWindowError;
        private IExistenceOriginalFileWatcher _fileWatcher;
        private Dispatcher _dispatcher;
        private WorkItem _workItem;
        /// <summary>
        /// True while a navigation started by TryToNavigate is pending; both the completion and
        /// error handlers clear it.
        /// </summary>
        private bool _isRetryInProgress;
        #endregion

        /// <summary>
        /// The dialog's own services come from the work item, but the file watcher comes from the
        /// root work item; the service fields must be assigned before GetUrl runs.
        /// </summary>
        public TreeVaultAccountManagerViewModel(WebView2WinForm browser, WorkItem workItem, TreeVaultManagerView treeVaultManagerView, string email = null)
        {
            IsWebBrowserEnabled = true;
            _workItem = workItem;

            _cloudSyncManagementService = _workItem.Services.Get<ICloudSyncManagementService>();
            _connectionManager = _workItem.Services.Get<IConnectionManager>();
            _fileWatcher = _workItem.RootWorkItem.Services.Get<IExistenceOriginalFileWatcher>();
            _messageBoxService = _workItem.Services.Get<IFTMMessageBoxService>();
            _treeSharingManager = _workItem.Services.Get<ITreeVaultSharingService>();
            _connectionManager.ConnectionStateChangedEvent += _connectionManager_ConnectionStateChangedEvent;
            _dispatcher = Dispatcher.CurrentDispatcher;

            _browser = browser;
            // Relies on _cloudSyncManagementService assigned above; if that service is absent,
            // GetUrl requests closing and yields null.
            _url = GetUrl(treeVaultManagerView, email);
            _browser.Initialized += _browser_Initialized;
            _browser.Navigating += _browser_Navigating;
            _browser.DocumentCompleted += _browser_DocumentCompleted;
            _browser.Document_Window_Error += _browser_Document_Window_Error;
            // Makes this instance's public methods callable from page script.
            _browser.ObjectForScripting = this;
            // Only this constructor hooks Disposed; the other never sets _workItem, so the license
            // refresh would return early there anyway.
            _browser.Disposed += _browser_Disposed;

            _isBadRequest = false;
            _documentWindowError = false;

            var unlinkTreeCommand = _workItem.RootWorkItem.Commands["UnlinkTree"];

            // Navigation comes last so every handler is already attached when the first events
            // fire.
            _browser.Navigate(_url);
        }

        /// <summary>
        /// Lightweight variant with no work item: the cloud service, message box service and file
        /// watcher stay null, so GetToken returns null, NeedRefreshToken and DeleteAntennaTree
        /// return at once, and signOut only closes.
        /// </summary>
        public TreeVaultAccountManagerViewModel(WebView2WinForm browser, Uri url, IConnectionManager connectionManager)
        {
            IsWebBrowserEnabled = true;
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
            _browser.Navigate(_url);
        }

        #region Properties
        /// <summary>
        /// Raises a change notification on every set, even when the value does not change.
        /// </summary>
        public NoConnectionTreeVaultState NoConnectionTreeVaultState
        {
            get => this._noConnectionTreeVaultState;
            set
            {
                this._noConnectionTreeVaultState = value;
                RaisePropertyChanged(nameof(NoConnectionTreeVaultState));
            }
        }

        public bool IsRetryInProgress
        {
            get => _isRetryInProgress;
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
            get => _isWebBrowserEnabled;
            set
            {
                _isWebBrowserEnabled = value;
                RaisePropertyChanged(nameof(IsWebBrowserEnabled));
            }
        }

        #endregion

        /// <summary>
        /// Only reacts to losing the connection; reconnecting does not re-enable the page, which
        /// stays disabled until a later completion, such as one started by a retry, recomputes it.
        /// </summary>
        private void _connectionManager_ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.CurrentState != ConnectionState.Connected)
            {
                this.IsWebBrowserEnabled = false;
                NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
            }
        }

        /// <summary>
        /// Always ends the retry and disables the page. After a bad request the state is left as
        /// set. Otherwise it shows Offline when disconnected, and OnlineNoInternet plus the error
        /// flag when connected, unless the description is ERR_ABORTED, which changes neither.
        /// </summary>
        private void _browser_Document_Window_Error(object sender, IHtmlElementErrorEventArgs e)
        {
            this.IsRetryInProgress = false;
            this.IsWebBrowserEnabled = false;
            if (!_isBadRequest)
            {
                if (this._connectionManager.ConnectionState != ConnectionState.Connected)
                {
                    this.NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
                }
                else if (!e.Description.Equals("ERR_ABORTED"))
                {
                    this.NoConnectionTreeVaultState = NoConnectionTreeVaultState.OnlineNoInternet;
                    this._documentWindowError = true;
                }
            }
        }

        /// <summary>
        /// With WebView2 args, a bad request shows ServiceUnavailable; otherwise the page is
        /// enabled only if connected and no window error occurred during this load. Example: an
        /// error sets the flag, this completion disables the page and clears the flag, and a retry
        /// that loads cleanly then enables it. Other arg types enable the page unconditionally.
        /// </summary>
        private void _browser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            var venusArgs = e as WV2BrowserDocumentCompletedEventArgs;
            if (venusArgs != null)
            {
                _isBadRequest = venusArgs.IsBadRequest;
                if (_isBadRequest)
                {
                    this.IsWebBrowserEnabled = false;
                    NoConnectionTreeVaultState = NoConnectionTreeVaultState.ServiceUnavailable;
                }
                else
                {
                    IsWebBrowserEnabled = _connectionManager.ConnectionState == ConnectionState.Connected && !_documentWindowError;
                }
            }
            else
            {
                IsWebBrowserEnabled = true;
            }

            IsRetryInProgress = false;
            _documentWindowError = false;
        }

        /// <summary>
        /// Re-navigates only when a URL is known and the control is not already showing it, which
        /// also marks a retry in progress.
        /// </summary>
        private void _browser_Initialized(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(_url) && !_browser.Url.AbsoluteUri.Equals(_url))
            {
                TryToNavigate(_url);
            }
        }

        /// <summary>
        /// A null URL means GetUrl found no cloud service, so the dialog asks to close instead of
        /// navigating.
        /// </summary>
        private void TryToNavigate(string url)
        {
            if (url == null)
            {
                this.OnClosingRequest();
            }
            else
            {
                IsRetryInProgress = true;
                _browser.Navigate(url);
            }
        }

        private void _browser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
        }

        /// <summary>
        /// Maps the requested view to the matching service URL; the default branch covers Account
        /// and any other value.
        /// </summary>
        private string GetUrl(TreeVaultManagerView treeVaultManagerView, string email)
        {
            if (_cloudSyncManagementService == null)
            {
                this.OnClosingRequest();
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

                default: // Account
                    return _cloudSyncManagementService.GetPlanManagementUrl();
            }
        }

        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public RelayCommand RetryCommand
        {
            get
            {
                return _retryCommand ?? (_retryCommand = new RelayCommand(RetryCommandExecute));
            }
        }

        private void RetryCommandExecute()
        {
            this.TryToNavigate(_url);
        }

        #region Voids
        public void Cancel()
        {
            OnClosingRequest();
        }

        public void Connect()
        {
        }

        /// <summary>
        /// Logout failures are swallowed so the dialog closes either way; as async void, the
        /// calling script does not wait for it.
        /// </summary>
        public async void signOut()
        {
            try
            {
                if (_cloudSyncManagementService != null)
                    await _cloudSyncManagementService.Logout();
            }
            catch { }

            this.OnClosingRequest();
        }

        public void BackToLogin()
        {
            this.OnClosingRequest();
        }

        public void OpenHelpInfo()
        {
            var manualFilePath = Utils.GetHelpFilePath();
            // Topic path inside the help file located by GetHelpFilePath.
            var topicAdditionalUrl = @"/c_Plan/Storing_Your_Trees_in_TreeVault_Cloud.htm";

            HelpUtility.ShowHelp(manualFilePath, HelpNavigator.Topic, topicAdditionalUrl);
        }

        public void OpenExternalLink(string url)
        {
            FTM.Shared.Utils.OpenUrlInBrowser(url);
        }

        /// <summary>
        /// Used from page script to get the session token.
        /// </summary>
        /// <returns>The access token.</returns>
        public string GetToken()
        {
            // Returns null when no cloud service was resolved.
            return _cloudSyncManagementService?.GetToken();
        }

        /// <summary>
        /// Refreshes the current session token and tells the web page that the new token is ready.
        /// </summary>
        public async void NeedRefreshToken()
        {
            if (_cloudSyncManagementService == null)
            {
                return;
            }
            try
            {
                await _cloudSyncManagementService.UpdateSessionToken();
            }
            catch
            {
                return;
            }

            // The continuation after the await may not run on the control's thread, so the script
            // call is marshalled when needed.
            if (_browser.InvokeRequired)
            {
                Action call = new Action(() => { tokenCompleted(); });
                _browser.Invoke(call);
            }
            else
            {
                tokenCompleted();
            }
        }

        /// <summary>
        /// Downloads the PDF to a temp path and prints it on the browser's thread; any failure is
        /// ignored, so the page gets no error back.
        /// </summary>
        public async void PrintPdf(string url)
        {
            try
            {
                var pdfFile = FTM.Shared.FileUtils.CreateTempFile("nok", ".pdf", false);
                // An existing file at the temp path is removed so the download writes a fresh
                // file.
                if (File.Exists(pdfFile))
                {
                    File.Delete(pdfFile);
                }

                using (var client = new System.Net.WebClient())
                {
                    await client.DownloadFileTaskAsync(url, pdfFile);
                }

                _browser.Invoke(new Action(() =>
                {
                    var pdfDoc = new PdfPrintableDocument(pdfFile);
                    pdfDoc.Print("NOK");
                }));
            }
            catch (Exception _)
            {
                //Ignore.
            }
        }

        public async void DeleteAntennaTree()
        {
            if (_cloudSyncManagementService == null)
            {
                return;
            }

            bool _shouldDeleteTree = false;
            // Builds and shows a modal confirmation with Delete first and Cancel as the default
            // button.
            Action confirmAction = () =>
            {
                MessageBoxService.ButtonInfo cancelButton =
                    MessageBoxPredefinedButtonInfoFactory.CreateCancel(messageBoxButtonService: null);

                IMessageBox dialog = CustomMessageBoxHelper.CreateStandardDialog(_messageBoxService,
                    title: GlobalStrings.TreeVaultCloudServices,
                    messageText: GlobalStrings.DeleteAntennaTreeMessage,
                    detailedText: GlobalStrings.ThisCannotBeUndoneDescription,
                    image: Shared.Services.MessageBoxService.Image.TreeVaultCloud,
                    new List<MessageBoxService.ButtonInfo>()
                    {
                        MessageBoxPredefinedButtonInfoFactory.CreateDelete(messageBoxButtonService: null),
                        cancelButton
                    },
                    defaultButton: cancelButton);

                // ShowDialog returns the clicked button's index or null; null is treated as 1, so
                // only index 0, the Delete button, confirms.
                _shouldDeleteTree = (dialog.ShowDialog() ?? 1) == 0;
            };
            // Invoke runs synchronously, so _shouldDeleteTree is final before it is checked below.
            if (this._browser.InvokeRequired)
            {
                _browser.Invoke(confirmAction);
            }
            else
            {
                confirmAction();
            }

            if (_shouldDeleteTree)
            {
                try
                {
                    // The sync id is read before the deletion and the existence check, so the
                    // comparison below uses the document that was open when the user confirmed.
                    DocumentInfo? docInfo = _fileWatcher.DocumentInfo;
                    string docSyncId = docInfo?.SyncId;
                    // After the server-side delete, the page is fully reloaded on the UI thread
                    // and the file watcher is asked to check right away.
                    await _cloudSyncManagementService.DeleteAntenaTree();
                    Action call = new Action(() => { _browser.Refresh(WebBrowserRefreshOption.Completely); });
                    if (_browser.InvokeRequired)
                    {
                        _browser.Invoke(call);
                    }
                    else
                    {
                        call();
                    }
                    _fileWatcher?.CheckExistenceImmediately();

                    // The local tree is unlinked only when the open document's sync id parses as a
                    // GUID equal to the journal provider's SyncId; an empty id or another tree
                    // leaves it linked.
                    if (!string.IsNullOrEmpty(docSyncId) && Guid.TryParse(docSyncId, out Guid docGuid))
                    {
                        // Any null along the chain, including a data service that is not a
                        // DataManager, yields null and skips the unlink.
                        ITreeVaultJournalProvider provider = (_workItem?.Services.Get<IDataService>() as FTM.Data.DataManager)?.NextDB?.TreeVaultJournalJournalProvider;
                        if (provider != null && provider.SyncId == docGuid)
                        {
                            _workItem.RootWorkItem.Commands["UnlinkTree"].Execute();
                        }
                    }
                }
                catch (HttpApiException ex) when (ex.HasErrorCode(Error.CodeEnum.JobInProgress))
                {
                    if (this._browser.InvokeRequired)
                    {
                        this._browser.Invoke(new Action(() => NotifyUserDocumentHasJobInProgress()));
                    }
                    else
                    {
                        NotifyUserDocumentHasJobInProgress();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionToUserMessageAdapter.Process(ex);
                }
            }
        }

        /// <summary>
        /// Informational modal with only the default buttons; its result is ignored.
        /// </summary>
        private void NotifyUserDocumentHasJobInProgress()
        {
            CustomMessageBoxHelper.CreateStandardDialog(_messageBoxService,
                title: GlobalStrings.TreeVaultCloudServices,
                messageText: GlobalStrings.TreeVault_TreeIsBeingDownloadedFromTreeVaultTitle,
                detailedText: GlobalStrings.TreeVault_LogoutWhileDownload,
                image: Shared.Services.MessageBoxService.Image.TreeVaultCloud).ShowDialog();
        }

        #endregion

        #region Funtions
        /// <summary>
        /// Gets the version app.
        /// </summary>
        /// <returns>The version app. </returns>
        public string GetAppVersion()
        {
            // Version of the assembly that contains this class.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// After the control is gone, refreshes expiry and size data for the user profile; it
        /// returns early without a work item or profile service, and swallows any failure.
        /// </summary>
        private async void _browser_Disposed(object sender, EventArgs e)
        {
            try
            {
                if (_workItem == null)
                    return;

                var cloudSyncService = _workItem.RootWorkItem?.Services?.Get<ICloudSyncService>();
                var userProfile = cloudSyncService?.GetUserProfileService();
                if (userProfile == null)
                    return;

                await userProfile.UpdateIsExpired();
                await userProfile.GetUserSizeAsync(TimeSpan.Zero);
            }
            catch
            {
                // Do nothing, this call only tries to update the license state
                // if the connection is ready and suitable.
            }
        }

        /// <summary>
        /// Calls the page's window.tokenIsReady; script failures are ignored, so token refresh
        /// never raises an error to its caller.
        /// </summary>
        private void tokenCompleted()
        {
            try
            {
                _browser.InvokeScript("window.tokenIsReady");
            }
            catch (Exception e)
            {
                return;
            }
        }
        #endregion
    }
}
