/*
 * Wraps the WinForms WebView2 control so it can serve as a WebBrowser-style browser. WebView2
 * navigation callbacks become Navigating, Navigated and DocumentCompleted events, with uriMap
 * linking each navigation id to its URL. Resource responses record per-URL HTTP failure so
 * DocumentCompleted can carry an error flag. When the core finishes initializing, the control
 * applies settings, subscribes to core events, exposes a host object to page script and injects
 * mouse scripts whose posted messages raise WebBrowserMouseDown/Up. New-window requests open a
 * separate popup form, go to the system browser or navigate this control. Image scraping, zoom
 * steps, selection and history clearing run page script, and most of these return early until
 * initialization has succeeded.
 */
namespace FTM.UI.Common
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Threading;
    using FTM.Shared;
    using FTM.Shared.JavaScriptObjects;
    using FTM.UI.Common.BrowserView;
    using FTM.UI.Common.Properties;
    using Microsoft.Web.WebView2.Core;
    using Microsoft.Web.WebView2.WinForms;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Kept out of the designer toolbox. Members such as Url, Navigate, ObjectForScripting and the
    /// navigation events are re-declared with new, so callers holding this type get the
    /// WebBrowser-style versions instead of the WebView2 ones.
    /// </summary>
    [ToolboxItem(false)]
    public class WebView2WinForm : WebView2, IWebView2Browser, FTM.Shared.IMyWebBrowser
    {
        #region Events

        /// <summary>
        /// Carries the URL a page asked to open and the URL of the frame that asked;
        /// WebView2WinForm_PopupOpening uses SourceUrl to decide where the target opens.
        /// </summary>
        internal class PopupEventArgs : System.EventArgs
        {
            public PopupEventArgs(string targetUrl = null, string sourceUrl = null)
            {
                this.TargetUrl = targetUrl;
                this.SourceUrl = sourceUrl;
            }

            public string TargetUrl
            {
                get;
                private set;
            }

            public string SourceUrl
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Copied into the core zoom and pinch settings only once, in InitializeCoreWebView2, while
        /// TextSize checks it on every call.
        /// </summary>
        public bool AllowZoom { get; set; } = true;

        #endregion Events

        #region Private Methods

        /// <summary>
        /// Names of page functions called through InvokeScript by CheckImageScraping; they must
        /// exist in the page's script for the call to do anything.
        /// </summary>
        private const string AddMouseOverHandler = "enableImageScraping";

        private const string RemoveMouseOverHandler = "disableImageScraping";

        /// <summary>
        /// Cleared by DisableImageScrapping; once false, InitImageScrapping and CheckImageScraping
        /// return at once, and nothing in this class sets it back.
        /// </summary>
        private bool _processWithImageScrapping = true;

        /// <summary>
        /// Set to Loading when a navigation starts, Loaded when it succeeds and Complete at
        /// DOMContentLoaded for a navigation found in uriMap.
        /// </summary>
        private System.Windows.Forms.WebBrowserReadyState _readyState;

        /// <summary>
        /// Maps a navigation id to the target Uri recorded in NavigationStarting, because
        /// completion and DOMContentLoaded only report the id; entries are added but not removed
        /// here.
        /// </summary>
        private Dictionary<ulong, Uri> uriMap = new Dictionary<ulong, Uri>();

        /// <summary>
        /// Maps a URL to whether its latest response had status 400 or higher; DOMContentLoaded
        /// reads it to set the error flag on DocumentCompleted.
        /// </summary>
        private Dictionary<Uri, bool> uriRequestResults = new Dictionary<Uri, bool>();

        private bool _allowWebBrowserDrop;

        private bool _scriptErrorsSuppressed;

        private bool _isInitialized;

        private bool _isProcessingImagesMouseOver;

        /// <summary>
        /// Set by ClearHistory and cleared only after ClearBrowsingDataAsync succeeds; while it is
        /// set, each successful navigation calls ClearHistoryAsync again.
        /// </summary>
        private bool _needClearHistory;

        /// <summary>
        /// Read once, in InitializeCoreWebView2, to set AreDefaultContextMenusEnabled.
        /// </summary>
        private bool _isWebBrowserContextMenuEnabled = true;

        /// <summary>
        /// Current text-size step: -1 until TextSize is called. WebView2WinForm_ZoomFactorChanged
        /// moves it by one, up to at most 4 or down to at least 0.
        /// </summary>
        private int _size = -1;

        /// <summary>
        /// Collects every URI passed to NavigationStarting since Navigate, GoBack, GoForward or
        /// ProcessObjectForScripting last cleared it, so it holds the chain of URLs for the current
        /// navigation.
        /// </summary>
        private readonly List<string> _redirectedList = new List<string>();

        // Creates an instance of a JavaScriptBrowserObject to handle scripting execution
        private readonly JavaScriptBrowserObject _javaScriptDynamicObject = new JavaScriptBrowserObject();

        /// <summary>
        /// CreationProperties must be set before the core is created, so InitializeEnvironment runs
        /// first. Core events are wired later, in InitializeCoreWebView2, because CoreWebView2 is
        /// not available yet.
        /// </summary>
        public WebView2WinForm()
        {
            this._isInitialized = false;
            this.InitializeEnvironment();

            this.CoreWebView2InitializationCompleted += this.WebView2WinForm_CoreWebView2InitializationCompleted;

            this.NavigationStarting += this.WebView2WinForm_NavigationStarting;
            this.NavigationCompleted += this.WebView2WinForm_NavigationCompleted;
            this.ZoomFactorChanged += this.WebView2WinForm_ZoomFactorChanged;
            this.PopupOpening += this.WebView2WinForm_PopupOpening;
        }

        /// <summary>
        /// A user-initiated navigation whose URL WebView2Helper.TryUpdateUrl rewrites is cancelled
        /// and restarted by assigning Source, and that new navigation passes through this handler
        /// again.
        /// </summary>
        private void WebView2WinForm_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            var uriBuilder = new UriBuilder(e.Uri);
            // The raw string is recorded even when the navigation is then cancelled.
            _redirectedList.Add(e.Uri);
            var targetUri = uriBuilder.Uri;
            if (e.IsUserInitiated && WebView2Helper.TryUpdateUrl(ref targetUri))
            {
                e.Cancel = true;
                Source = targetUri;
                return;
            }

            // Recorded so NavigationCompleted and DOMContentLoaded can find the URL from the
            // navigation id; cancelled navigations get no entry.
            uriMap[e.NavigationId] = targetUri;

            this._readyState = WebBrowserReadyState.Loading;

            // The target frame name is always empty, since WebView2 does not supply one here.
            this.Navigating?.Invoke(
                sender,
                new WebBrowserNavigatingEventArgs(uriBuilder.Uri, string.Empty));
        }

        /// <summary>
        /// On success this raises Navigated, marks Loaded, starts image scraping and retries a
        /// pending history clear. A failure is reported through Document_Window_Error with the
        /// status code, except for Unknown, which is never reported. ConnectionAborted is reported
        /// only when IgnoreConnectAborted is false and this id is the last key enumerated from
        /// uriMap. For example, an aborted load followed by a newer navigation is dropped. Ids
        /// missing from uriMap, such as navigations cancelled for a rewrite, are reported with a
        /// null URL unless the status is OperationCanceled.
        /// </summary>
        private void WebView2WinForm_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (uriMap.TryGetValue(e.NavigationId, out var uri))
            {
                if (e.IsSuccess)
                {
                    this.Navigated?.Invoke(sender, new WebBrowserNavigatedEventArgs(uri));
                    this._readyState = WebBrowserReadyState.Loaded;
                    InitImageScrapping();
                    if (_needClearHistory)
                    {
                        ClearHistoryAsync();
                    }
                }
                else if (e.WebErrorStatus != CoreWebView2WebErrorStatus.ConnectionAborted ||
                         (!IgnoreConnectAborted && e.NavigationId == uriMap.Last().Key))
                {
                    if (e.WebErrorStatus != CoreWebView2WebErrorStatus.Unknown)
                    {
                        var eventArgs = new WV2HtmlElementErrorEventArgs((int)e.WebErrorStatus, string.Empty, false, -1, uri, true);
                        this.Document_Window_Error?.Invoke(sender, eventArgs);
                    }
                }
            } else if (e.WebErrorStatus != CoreWebView2WebErrorStatus.OperationCanceled)
            {
                var eventArgs = new WV2HtmlElementErrorEventArgs((int)e.WebErrorStatus, string.Empty, false, -1, null, true);
                this.Document_Window_Error?.Invoke(sender, eventArgs);
            }
        }

        /// <summary>
        /// IsSuccess is stored before InitializeCoreWebView2 and ProcessObjectForScripting, and
        /// both do nothing when it is false. Initialized is raised either way with the original
        /// args, so subscribers must check IsSuccess or IsInitialized.
        /// </summary>
        private void WebView2WinForm_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            this._isInitialized = e.IsSuccess;

            this.InitializeCoreWebView2();

            this.Initialized?.Invoke(this, e);

            this.ProcessObjectForScripting();
        }

        /// <summary>
        /// Appends a marker to the existing user agent. It turns off dev tools and the built-in
        /// error page, so a failed navigation shows no built-in error page. It also subscribes the
        /// core events, which can only happen once CoreWebView2 exists.
        /// </summary>
        private void InitializeCoreWebView2()
        {
            if (this._isInitialized)
            {
                this.CoreWebView2.Settings.IsStatusBarEnabled = false;
                this.CoreWebView2.Settings.UserAgent = this.CoreWebView2.Settings.UserAgent + " (FTM)";
                this.CoreWebView2.Settings.AreDefaultContextMenusEnabled = this.IsWebBrowserContextMenuEnabled;
                this.CoreWebView2.Settings.AreDevToolsEnabled = false;
                this.CoreWebView2.Settings.IsBuiltInErrorPageEnabled = false;
                this.CoreWebView2.Settings.IsZoomControlEnabled = this.AllowZoom;
                this.CoreWebView2.Settings.IsPinchZoomEnabled = this.AllowZoom;
                this.CoreWebView2.Settings.IsGeneralAutofillEnabled = true;
                this.CoreWebView2.Settings.IsPasswordAutosaveEnabled = true;
                CoreWebView2.DOMContentLoaded += CoreWebView2_DOMContentLoaded;
                CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
                CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
                CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;
                CoreWebView2.ContextMenuRequested += CoreWebView2_ContextMenuRequested;
                this.CoreWebView2.ContainsFullScreenElementChanged += this.CoreWebView2_ContainsFullScreenElementChanged;
            }
        }

        /// <summary>
        /// Forwards the page's full-screen state as a bool event argument.
        /// </summary>
        private void CoreWebView2_ContainsFullScreenElementChanged(object sender, object e)
        {
            this.FullScreenModeChanged?.Invoke(this, new EventArgs<bool>(this.CoreWebView2.ContainsFullScreenElement));
        }

        /// <summary>
        /// When IgnoreYahooAndBingNewWindow is set, this replaces the first built-in
        /// openLinkInNewWindow command with a custom item that has the same label and icon.
        /// Choosing that item opens the link target through Utils.OpenUrlInBrowser. Removing and
        /// inserting at the same index keeps the menu order, and any exception is swallowed,
        /// leaving the menu as it was when the exception happened.
        /// </summary>
        private void CoreWebView2_ContextMenuRequested(object sender, CoreWebView2ContextMenuRequestedEventArgs e)
        {
            if (IgnoreYahooAndBingNewWindow)
            {
                var menuItems = e?.MenuItems;
                if (menuItems?.Any() == true)
                {
                    try
                    {
                        for (int i = 0; i < menuItems.Count; i++)
                        {
                            CoreWebView2ContextMenuItem menuItem = menuItems[i];
                            if (menuItem.Kind == CoreWebView2ContextMenuItemKind.Command && menuItem.Name == "openLinkInNewWindow")
                            {
                                string label = menuItem.Label;
                                Stream icon = menuItem.Icon;
                                bool isChecked = menuItem.IsChecked;
                                bool isEnabled = menuItem.IsEnabled;
                                menuItems.RemoveAt(i);
                                var item = base.CoreWebView2.Environment.CreateContextMenuItem(label, icon, CoreWebView2ContextMenuItemKind.Command);
                                item.CustomItemSelected += CustomItemSelectedChanged;
                                menuItems.Insert(i, item);
                                // The local function captures e, so it reads the link target only
                                // when the user actually chooses the item.
                                void CustomItemSelectedChanged(object send, object ex)
                                {
                                    FTM.Shared.Utils.OpenUrlInBrowser(e?.ContextMenuTarget?.LinkUri);
                                }

                                break;
                            }
                        }
                    } catch 
                    { 
                    }
                }
            }
        }

        /// <summary>
        /// Every response with a request URI overwrites IsBadRequest, so it reflects the most
        /// recent resource seen; for example, a 404 on an image sets it true even when the page
        /// loaded. The per-URL entry is stored only for URLs shorter than 65,520 characters (65,535
        /// − 15).
        /// </summary>
        private void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            if (e.Response != null)
            {
                if (e.Request?.Uri != null)
                {
                    IsBadRequest = e.Response.StatusCode >= 400;
                    if (e.Request.Uri.Length < ushort.MaxValue - 15)
                    {
                        uriRequestResults[new UriBuilder(e.Request.Uri).Uri] = IsBadRequest;
                    }
                }
            }
        }

        /// <summary>
        /// Raised only by CoreWebView2_NewWindowRequested and handled only by
        /// WebView2WinForm_PopupOpening, both within this class.
        /// </summary>
        private event EventHandler<PopupEventArgs> PopupOpening;

        /// <summary>
        /// A request with no toolbar, scroll bars, menu bar or status bar but with an explicit
        /// position and size goes to WebView2WinFormPopupWindow, along with the deferral and the
        /// environment. Every other request is marked handled, so WebView2 opens no window itself,
        /// and PopupOpening is raised asynchronously through the delegate's BeginInvoke on a pool
        /// thread.
        /// </summary>
        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            if (e.WindowFeatures != null)
            {
                if (sender is CoreWebView2 wv2 && !e.WindowFeatures.ShouldDisplayToolbar && !e.WindowFeatures.ShouldDisplayScrollBars &&
                    !e.WindowFeatures.ShouldDisplayMenuBar && !e.WindowFeatures.ShouldDisplayStatus && e.WindowFeatures.HasPosition && e.WindowFeatures.HasSize)
                {
                    CoreWebView2Deferral deferral = e.GetDeferral();
                    e.Handled = true;
                    var popup = new WebView2WinFormPopupWindow(deferral, e, wv2.Environment);
                    popup.Show();
                    return;
                }
            }

            this.PopupOpening?.BeginInvoke(this, new PopupEventArgs(e.Uri, e?.OriginalSourceFrameInfo?.Source), null, null);
            e.Handled = true;
        }

        /// <summary>
        /// Empty targets are ignored. With IsOpenPopupInExternalBrowser set, a popup from a source
        /// other than the two record pages opens in the system browser. The exception is when
        /// IgnoreYahooAndBingNewWindow is set and IsYahooOrBingSourceURL matches the source; that
        /// case, like all other remaining cases, navigates this control instead. For example, a
        /// search page popup with both flags set loads here.
        /// </summary>
        private void WebView2WinForm_PopupOpening(object sender, PopupEventArgs popupEventArgs)
        {
            if (string.IsNullOrEmpty(popupEventArgs?.TargetUrl))
            {
                return;
            }

            if (IsOpenPopupInExternalBrowser &&
                !IsFamilySearchRecord(popupEventArgs.SourceUrl) &&
                !IsFenberaSearchRecord(popupEventArgs.SourceUrl))
            {
                if (!IgnoreYahooAndBingNewWindow || !IsYahooOrBingSourceURL(popupEventArgs.SourceUrl))
                {
                    FTM.Shared.Utils.OpenUrlInBrowser(popupEventArgs.TargetUrl);
                    return;
                }
            }

            // The handler runs on a pool thread, so the navigation is marshalled to the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(this.Navigate), popupEventArgs.TargetUrl);
            }
            else
            {
                this.Navigate(popupEventArgs.TargetUrl);
            }
        }

        /// <summary>
        /// Requires the literal in the host and "search" in the path and query. A relative or
        /// unparsable string makes the Uri constructor or Host throw; the exception is caught and
        /// the method returns false.
        /// </summary>
        private bool IsFenberaSearchRecord(string sourceUrl)
        {
            if (string.IsNullOrEmpty(sourceUrl))
            {
                return false;
            }

            try
            {
                var url = new Uri(sourceUrl, UriKind.RelativeOrAbsolute);
                if (url?.Host?.Contains("fenbera") == true)
                {
                    if (url?.PathAndQuery?.Contains("search") == true)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// A plain case-sensitive substring test, so the scheme, the host prefix and anything after
        /// the matched path do not matter.
        /// </summary>
        private bool IsFamilySearchRecord(string sourceUrl)
        {
            // Possible URL is https://www.familysearch.org/tree/person/research-help/{pid}/details/as/{as_pid1}/eq/{as_pid2}
            if (sourceUrl?.Contains("familysearch.org/tree/person/research-help") == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A case-sensitive substring test against the whole string, so a match inside the query
        /// string also counts.
        /// </summary>
        private bool IsYahooOrBingSourceURL(string sourceUrl)
        {
            if (string.IsNullOrEmpty(sourceUrl))
            {
                return false;
            }

            if (sourceUrl.Contains("search.yahoo.") || sourceUrl.Contains("bing.com"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts the profile under the application's settings root in an "Edge" folder.
        /// IsFirstStartWithoutCache is true when that folder does not exist yet when the control is
        /// constructed.
        /// </summary>
        private void InitializeEnvironment()
        {
            if (this.CreationProperties is null)
            {
                {
                    this.CreationProperties = new CoreWebView2CreationProperties();
                }
            }

            this.CreationProperties.UserDataFolder = Path.Combine(Utils.GetAppUserSettingsRootPath(), "Edge");
            IsFirstStartWithoutCache = !Directory.Exists(this.CreationProperties.UserDataFolder);
        }

        public bool IsFirstStartWithoutCache { get; private set; }

        #endregion Private Methods

        #region IWebBrowser Members

        /// <summary>
        /// File URLs go through WebView2Helper.TryConvertFileIriToUri, and other URLs are returned
        /// as Source gives them.
        /// </summary>
        public Uri Url2
        {
            get
            {
                Uri result = this.Url;
                if (result.IsFile)
                {
                    WebView2Helper.TryConvertFileIriToUri(ref result);
                }

                return result;
            }
        }

        /// <summary>
        /// The setter assigns Source only when the new value differs by Uri equality.
        /// </summary>
        public new Uri Url
        {
            get
            {
                return base.Source;
            }

            set
            {
                if (value != this.Source)
                {
                    this.Source = value;
                }
            }
        }

        /// <summary>
        /// Indicates the readystate of the web browser
        /// Raises no events
        /// </summary>
        public WebBrowserReadyState ReadyState
        {
            get
            {
                return this._readyState;
            }
        }

        public bool IsWebBrowserContextMenuEnabled
        {
            get
            {
                return _isWebBrowserContextMenuEnabled;
            }
            set
            {
                _isWebBrowserContextMenuEnabled = value;
            }
        }

        public bool AllowWebBrowserDrop
        {
            get
            {
                return _allowWebBrowserDrop;
            }
            set
            {
                _allowWebBrowserDrop = value;
            }
        }

        public bool ScriptErrorsSuppressed
        {
            get
            {
                return _scriptErrorsSuppressed;
            }
            set
            {
                _scriptErrorsSuppressed = value;
            }
        }

        /// <summary>
        /// Fixed values; these setters discard what they are given.
        /// </summary>
        public bool UseCustomDownloadManager
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool ScrollBarsEnabled
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public bool WebBrowserShortcutsEnabled
        {
            get
            {
                return false;
            }
        }

        public bool IsOpenPopupInExternalBrowser { get; set; }

        public bool IgnoreYahooAndBingNewWindow { get; set; }

        /// <summary>
        /// Always null; page content is reached only through script calls.
        /// </summary>
        public HtmlDocument Document
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The provider is stored inside _javaScriptDynamicObject, the object registered with page
        /// script as FTM, so replacing it after initialization keeps the same registered host
        /// object.
        /// </summary>
        public new object ObjectForScripting
        {
            get
            {
                return this._javaScriptDynamicObject.ScriptProvider;
            }

            set
            {
                this._javaScriptDynamicObject.ScriptProvider = value;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so later navigations change what a caller
        /// enumerates.
        /// </summary>
        public IEnumerable<string> RedirectedList => _redirectedList;

        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }

        /// <summary>
        /// Occurs when the web browser has navigated to a new resource.
        /// </summary>
        public new event WebBrowserNavigatedEventHandler Navigated;

        /// <summary>
        /// Occurs before the web browser navigates to a new resource.
        /// </summary>
        public new event WebBrowserNavigatingEventHandler Navigating;

        /// <summary>
        /// Occurs periodically, indicating the ongoing progress of a download
        /// operation.
        /// </summary>
        public event WebBrowserProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Occurs when the web browser document has been completely loaded.
        /// </summary>
        public new event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public event EventHandler DownloadComplete;

        /// <summary>
        /// Occurs after the browser core has been initialized.
        /// </summary>
        public event EventHandler Initialized;

        public event EventHandler<EventArgs<int>> TextSizeWebBrowserChanged;

        public event EventHandler<IHtmlElementErrorEventArgs> Document_Window_Error;

#pragma warning restore CS0067 // Event never raised.

        /// <summary>
        /// Command sent to browser to enable or disable scraping of image mouse over
        /// </summary>
        /// <param name="enable">True to enable image scraping, false to disable it.</param>
        public void EnableImageScrape(bool enable)
        {
            // Same as setting IsImageScraping, which immediately runs the enable or disable page
            // function.
            this.IsImageScraping = enable;
        }

        public string GetDocumentTitle()
        {
            return this.CoreWebView2?.DocumentTitle ?? string.Empty;
        }

        /// <summary>
        /// Produces a call with an empty argument list, such as "name()".
        /// </summary>
        public void InvokeScript(string scriptName)
        {
            InvokeScript(scriptName, null);
        }

        /// <summary>
        /// Builds "name(a,b)" by joining each argument after WebView2Helper.NormalizeParameter;
        /// null args give "name()" and a blank name does nothing. The script runs fire-and-forget,
        /// so its result and any error are not observed.
        /// </summary>
        public virtual void InvokeScript(string scriptName, object[] args)
        {
            if (!string.IsNullOrWhiteSpace(scriptName))
            {
                string param = string.Join(",", args?.Select(WebView2Helper.NormalizeParameter) ?? Enumerable.Empty<string>());

                string generatedScript = $"{scriptName}({param})";
                ExecuteScriptAsync(generatedScript);
            }
        }

        public bool IsMainFrame(string frameName)
        {
            return true;
        }

        public new virtual void Navigate(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                url = "about:blank";
            }
            Source = new UriBuilder(url).Uri;
            _redirectedList.Clear();
        }

        /// <summary>
        /// Only the URL is used; the frame, post data and headers are ignored.
        /// </summary>
        public virtual void Navigate(string urlString, string targetFrameName, byte[] postDataBytes, string additionalHeaders)
        {
            Navigate(urlString);
        }

        /// <summary>
        /// Reloads the document
        /// </summary>
        /// <param name="opt">Policy to use in refreshing (Normal or Full reload)</param>
        public void Refresh(WebBrowserRefreshOption opt)
        {
            // The refresh option is ignored; this is a plain reload.
            this.Reload();
        }

        /// <summary>
        /// No menu is shown; this always reports false.
        /// </summary>
        public bool ShowContextMenu(int x, int y)
        {
            return false;
        }

        public void ShowPrintDialog()
        {
            // Requires an initialized core, since it calls CoreWebView2 directly.
            CoreWebView2.ShowPrintUI(CoreWebView2PrintDialogKind.Browser);
        }

        /// <summary>
        /// Does nothing when zoom is disallowed. It otherwise stores the step and applies that
        /// step's zoom level, which WebView2WinForm_ZoomFactorChanged then compares against the
        /// stored step.
        /// </summary>
        public void TextSize(int size)
        {
            if (!AllowZoom) return;

            _size = size;
            this.ZoomFactor = WebView2Helper.GetWebViewZoomLevel(size);
        }

        /// <summary>
        /// Snaps user zooming to whole steps. If the factor is above the current step's level, the
        /// step goes up by one, up to 4; if it is below, the step goes down by one, to no lower
        /// than 0. For example, with _size 2 and the user zooming in, _size becomes 3 and
        /// ZoomFactor is reset to level 3 before the new step is reported.
        /// </summary>
        private void WebView2WinForm_ZoomFactorChanged(object sender, System.EventArgs e)
        {
            double zoom = WebView2Helper.GetWebViewZoomLevel(_size);
            if (this.ZoomFactor > zoom)
            {
                if (_size < 4)
                    _size++;
            }
            else if (this.ZoomFactor < zoom)
            {
                if (_size > 0)
                    _size--;
            }

            this.ZoomFactor = WebView2Helper.GetWebViewZoomLevel(_size);
            this.TextSizeWebBrowserChanged?.Invoke(sender, new EventArgs<int>(_size));
        }

        #endregion IWebBrowser Members

        #region IMyWebBrowser Implementation

        /// <summary>
        /// The redirect list is cleared only when moving back, and the return value is CanGoBack as
        /// read after the call, not whether a step happened.
        /// </summary>
        bool Shared.IMyWebBrowser.GoBack()
        {
            if (CanGoBack)
            {
                _redirectedList.Clear();
                GoBack();
            }

            return CanGoBack;
        }

        bool Shared.IMyWebBrowser.GoForward()
        {
            if (CanGoForward)
            {
                _redirectedList.Clear();
                GoForward();
            }

            return CanGoForward;
        }

        #endregion IMyWebBrowser Implementation

        /// <summary>
        /// Registers the host object as FTM, then adds document-created scripts: one aliases
        /// window.FTM to the synchronous proxy, and two mouse scripts post mouse events back. These
        /// registrations apply to documents created afterwards, and the add calls are not awaited.
        /// </summary>
        private void ProcessObjectForScripting()
        {
            if (_isInitialized)
            {
                CoreWebView2.AddHostObjectToScript("FTM", this._javaScriptDynamicObject);
                CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.FTM = window.chrome.webview.hostObjects.sync.FTM");
                
		        CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(Resources.WebView2WinformMouseSupportUp);
                CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(Resources.WebView2WinformMouseSupportDown);
                _redirectedList.Clear();
            }
        }

		public event EventHandler<MouseButtonEventArgs> WebBrowserMouseUp;

		public event EventHandler<MouseButtonEventArgs> WebBrowserMouseDown;

		public event EventHandler<EventArgs<bool>> FullScreenModeChanged;

		/// <summary>
		/// Expects JSON with a Key and a Value holding X and Y. "mousedown" and "mouseup" raise the
		/// matching event as a primary-device left-button press with timestamp 0, and malformed
		/// messages are swallowed.
		/// </summary>
		private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
		{
			// This event is triggered when the Javascript window.chrome.webview.postMessage function is called.
			try
			{
				dynamic msg = JsonConvert.DeserializeObject(e.WebMessageAsJson);

				if (msg.Key == "mousedown")
				{
					// X and Y coordinates of the mouse location.
					var x = msg.Value.X;
					var y = msg.Value.Y;
					this.WebBrowserMouseDown?.Invoke(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
				}
				else if (msg.Key == "mouseup")
				{
					// X and Y coordinates of the mouse location.
					var x = msg.Value.X;
					var y = msg.Value.Y;
					this.WebBrowserMouseUp?.Invoke(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
				}
			}
			catch { }
		}

        /// <summary>
        /// Only navigations found in uriMap mark Complete and raise DocumentCompleted. The error
        /// flag comes from uriRequestResults for the navigation's own URL and is false when no
        /// response was stored under an equal Uri, for example after a redirect to another URL.
        /// </summary>
        private void CoreWebView2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
            if (uriMap.TryGetValue(e.NavigationId, out Uri uri))
            {
                _readyState = WebBrowserReadyState.Complete;
                if (!uriRequestResults.TryGetValue(uri, out bool hasError))
                {
                    hasError = false;
                }
                DocumentCompleted?.Invoke(sender, new WV2BrowserDocumentCompletedEventArgs(hasError, uri));
            }
        }

        /// <summary>
        /// The setter always runs the enable or disable page function, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsImageScraping
        {
            get
            {
                return this._isProcessingImagesMouseOver;
            }

            set
            {
                this._isProcessingImagesMouseOver = value;
                CheckImageScraping();
            }
        }

        /// <summary>
        /// Calls the page function chosen by the current flag unless DisableImageScrapping has
        /// turned processing off.
        /// </summary>
        private void CheckImageScraping()
        {
            if (!this._processWithImageScrapping)
            {
                return;
            }

            InvokeScript(this._isProcessingImagesMouseOver ? AddMouseOverHandler : RemoveMouseOverHandler, null);
        }

        /// <summary>
        /// Turns off both the script injection after navigation and the enable or disable calls,
        /// for this control's lifetime.
        /// </summary>
        internal void DisableImageScrapping()
        {
            _processWithImageScrapping = false;
        }

        /// <summary>
        /// Runs after each successful navigation as async void, so errors are swallowed and
        /// disposed controls are skipped. On the UI thread it runs a typeof probe and injects
        /// JavaScriptImagesMouseOver_CEF when the probe returns a non-empty result. It then
        /// reapplies the current enable state through CheckImageScraping.
        /// </summary>
        private async void InitImageScrapping()
        {
            if (!this._processWithImageScrapping)
            {
                return;
            }

            try
            {
                if (IsDisposed)
                    return;

                await InvokeTaskIfRequired(
                    async () =>
                    {
                        if (!string.IsNullOrEmpty(await CoreWebView2.ExecuteScriptAsync("typeof lastImage !== \"undefined\"")))
                        {
                            await CoreWebView2.ExecuteScriptAsync(Resources.JavaScriptImagesMouseOver_CEF);
                        }

                        CheckImageScraping();
                    });
            }
            catch { }
        }

        /// <summary>
        /// InvokeTaskIfRequired is a typesafe and awaitable Control.Invoke
        /// as per https://stackoverflow.com/a/21130672.
        /// </summary>
        /// <param name="actionToInvoke">The asynchronous action to run on the UI thread.</param>
        public async Task InvokeTaskIfRequired(Func<Task> actionToInvoke)
        {
            if (this.InvokeRequired)
            {
                await Task.Factory.FromAsync(
                    this.BeginInvoke(new MethodInvoker(async () => await actionToInvoke())),
                    this.EndInvoke);
            }
            else
            {
                await actionToInvoke();
            }
        }

        /// <summary>
        /// Returns empty when uninitialized. The page script returns null when there is no
        /// selection range or when a child of the range's common ancestor is an input or textarea.
        /// The result arrives JSON-encoded: a selection "abc" comes back as "\"abc\"" and decodes
        /// to abc. JSON null, or text equal to "null" in any case, returns null.
        /// </summary>
        public async Task<string> GetSelectedText()
        {
            if (!_isInitialized)
            {
                return string.Empty;
            }
            string retString = string.Empty;
            string getSelectionScript = @"var getFtmSelection = function() {
	var selection = window.getSelection(); 
	if (selection.rangeCount == 0)
		return null;
	var range = selection.getRangeAt(0);
	var childs = range.commonAncestorContainer.childNodes;
	if (childs.length > 0)
	{
		var isCountainsInput = false;
		childs.forEach(function(element) {
		var tagName = element.tagName;
		if (tagName === undefined)
			return null;
		var tagNameLc = tagName.toLowerCase();
		if (tagNameLc === 'input' || tagNameLc === 'textarea') 
			isCountainsInput = true; 
		});
		if (isCountainsInput)
			return null;
	}
return selection.toString(); 
}
getFtmSelection();
";
            var selection = await CoreWebView2.ExecuteScriptAsync(getSelectionScript);
            if (!string.IsNullOrEmpty(selection))
            {
                retString = JsonConvert.DeserializeObject<string>(selection);
                if (retString == null || retString.ToLower().Equals("null"))
                {
                    return null;
                }
            }
            return retString;
        }

        /// <summary>
        /// Collapses a range selection to its start. Returns a completed task when uninitialized or
        /// when CoreWebView2 is null.
        /// </summary>
        public Task RemoveSelectedText()
        {
			if (!_isInitialized)
			{
				return Task.CompletedTask;
			}

            return CoreWebView2?.ExecuteScriptAsync(
                              @"var ftmRemoveSelection = function() {
                              var selection = window.getSelection(); 
	                          if (selection.type !== 'Range' )
                            		return;
	                          selection.collapseToStart();
	                        }
                            ftmRemoveSelection();
                            ") ?? Task.CompletedTask;
        }

        /// <summary>
        /// Returns null unless initialized with scraping on. It calls the page's getImageInfo,
        /// strips trailing commas with WebView2Helper.RemoveTrailingCommas, and parses a JSON
        /// object whose "source" and "caption" become Item1 and Item2. Blank output or any
        /// exception yields null.
        /// </summary>
        public async Task<Tuple<string, string>> GetImageClickInfoAsync()
        {
            if (!_isInitialized || !IsImageScraping)
            {
                return null;
            }
            try
            {
                var info = await CoreWebView2.ExecuteScriptAsync("getImageInfo()");
                var jsonString = WebView2Helper.RemoveTrailingCommas(info);


                if (string.IsNullOrWhiteSpace(jsonString))
                {
                    return null;
                }

                var retval = JObject.Parse(jsonString);
                return new Tuple<string, string>(retval.GetValue("source")?.Value<string>(), retval.GetValue("caption")?.Value<string>());
            }
            catch (Exception)
            {
                // Nothing returned from the scraping process.
            }
            return null;
        }

        /// <summary>
        /// Marks a clear as pending and tries it immediately once initialized. The return value is
        /// the flag as it stands when this returns; the async clear may finish later, so true does
        /// not mean it failed.
        /// </summary>
        public bool ClearHistory()
        {
            _needClearHistory = true;
            if (IsInitialized)
            {
                try
                {
                    ClearHistoryAsync();
                }
                catch
                {
                    // WebView2 cannot be cleared at this time, let it wait to happen when navigation occurs.
                }
            }
            return _needClearHistory;
        }

        /// <summary>
        /// Clears only browsing history in the profile. The pending flag is reset only on success,
        /// so a failure is retried on the next successful navigation.
        /// </summary>
        private async void ClearHistoryAsync()
        {
            try
            {
                await CoreWebView2.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.BrowsingHistory);
                _needClearHistory = false;
            }
            catch { }
        }

        public bool IsRefreshOnKeyF5 { get; set; }

        public bool IsReloadContextMenuEnabled { get; set; }

        public bool IsViewSourceEnabled { get; set; }

        public bool IsContextMenuInEditFieldsOnly { get; set; }

        /// <summary>
        /// Overwritten by CoreWebView2_WebResourceResponseReceived for every response with a
        /// request URI.
        /// </summary>
        public bool IsBadRequest { get; set; }

        /// <summary>
        /// Read by WebView2WinForm_NavigationCompleted to suppress ConnectionAborted errors.
        /// </summary>
        public bool IgnoreConnectAborted { get; set; }

        #region IMyWebBrowser Member
        /// <summary>
        /// These explicit interface members forward straight to the base WebView2 control.
        /// </summary>
        bool Shared.IMyWebBrowser.CanGoBack 
        { 
            get 
            { 
                return base.CanGoBack; 
            } 
        }
        bool Shared.IMyWebBrowser.CanGoForward 
        { 
            get 
            { 
                return base.CanGoForward; 
            } 
        }

        bool Shared.IMyWebBrowser.Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        void Shared.IMyWebBrowser.Stop()
        {
            base.Stop();
        }

        bool Shared.IMyWebBrowser.Focus()
        {
            return base.Focus();
        }
        #endregion
    }
}
