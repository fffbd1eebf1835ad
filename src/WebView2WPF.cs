/*
 * Wraps the WPF WebView2 control so windows can drive it like the WinForms browser, raising
 * Navigating, DocumentCompleted and Document_Window_Error with WinForms-style arguments. The
 * engine is started from the constructor; when it reports back, the handler applies settings,
 * hooks the engine's events and exposes the scripting object as window.FTM, then raises
 * Initialized. NavigationStarting stores each navigation's address by its ID, each response stores
 * whether its address answered with a status of 400 or above, and DOMContentLoaded joins the two
 * to report a finished page.
 */
namespace FTM.UI.Common
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using FTM.Shared;
    using FTM.Shared.JavaScriptObjects;
    using Microsoft.Web.WebView2.Core;
    using Microsoft.Web.WebView2.Wpf;

    /// <summary>
    /// The WPF browser on the WebView2 engine, with the members of its WinForms sibling
    /// WebView2WinForm that the windows use: the browser's events in WinForms form, the scripting
    /// object (window.FTM), script calls, popups and zoom.
    /// </summary>
    [ToolboxItem(false)]
    public class WebView2WPF : WebView2, IWebView2Browser
    {
        /// <summary>
        /// Navigation ID to the address it started with; read when the navigation fails or its
        /// content loads.
        /// </summary>
        private readonly Dictionary<ulong, Uri> _uriMap = new Dictionary<ulong, Uri>();

        /// <summary>
        /// Normalised address to whether its response was an error; read by DOMContentLoaded
        /// through the address from the map above.
        /// </summary>
        private readonly Dictionary<Uri, bool> _uriRequestResults = new Dictionary<Uri, bool>();

        private readonly JavaScriptBrowserObject _javaScriptDynamicObject = new JavaScriptBrowserObject();

        private bool _isInitialized;

        public WebView2WPF()
        {
            // CreationProperties is read when the engine starts, so it must be set before
            // EnsureCoreWebView2Async; the engine's profile lives in an Edge folder under the
            // application's user settings root.
            CreationProperties = new CoreWebView2CreationProperties
            {
                UserDataFolder = Path.Combine(Utils.GetAppUserSettingsRootPath(), "Edge")
            };
            CoreWebView2InitializationCompleted += WebView2WPF_CoreWebView2InitializationCompleted;
            NavigationStarting += WebView2WPF_NavigationStarting;
            NavigationCompleted += WebView2WPF_NavigationCompleted;
            // Starts the engine (it waits for the control's window); Initialized follows.
            EnsureCoreWebView2Async();
        }

        public bool AllowZoom { get; set; } = true;

        public bool IsWebBrowserContextMenuEnabled { get; set; } = true;

        public bool IsRefreshOnKeyF5 { get; set; }

        public bool IsReloadContextMenuEnabled { get; set; }

        public bool IsViewSourceEnabled { get; set; }

        public bool IsContextMenuInEditFieldsOnly { get; set; }

        public bool IsOpenPopupInExternalBrowser { get; set; }

        public bool AllowWebBrowserDrop { get; set; }

        /// <summary>The address the callers set once their first page has loaded; kept for them.</summary>
        public string PreconditionURL { get; set; }

        public bool IsBadRequest { get; private set; }

        /// <summary>The object the page's script reaches as window.FTM.</summary>
        public object ObjectForScripting
        {
            // Kept inside the one object registered as FTM at start, so setting it does not
            // require registering again.
            get { return _javaScriptDynamicObject.ScriptProvider; }
            set { _javaScriptDynamicObject.ScriptProvider = value; }
        }

        /// <summary>True once the browser engine has started (not the WPF element's IsInitialized).</summary>
        public new bool IsInitialized
        {
            get { return _isInitialized; }
        }

        public bool InvokeRequired
        {
            get { return !Dispatcher.CheckAccess(); }
        }

        /// <summary>Occurs after the browser engine has started.</summary>
        public new event EventHandler Initialized;

        public event WebBrowserNavigatingEventHandler Navigating;

        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public event EventHandler<IHtmlElementErrorEventArgs> Document_Window_Error;

        public event EventHandler<EventArgs<bool>> FullScreenModeChanged;

        public void Navigate(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                url = "about:blank";
            }
            Source = new UriBuilder(url).Uri;
        }

        /// <summary>Shows the given HTML as the page (an empty base address: no relative links).</summary>
        public void LoadHTMLToBrowser(string html, string baseUrl)
        {
            NavigateToString(html);
        }

        public void Refresh()
        {
            Reload();
        }

        /// <summary>
        /// Calls the page's function; null arguments are written as null, so "f" with
        /// {"a", null, true} runs f('a',null,true).
        /// </summary>
        public void InvokeScript(string scriptName, object[] args)
        {
            if (!string.IsNullOrWhiteSpace(scriptName))
            {
                // A null args array gives an empty list, so "f" runs f().
                string param = string.Join(",", args?.Select(WebView2Helper.NormalizeParameterWithNull) ?? Enumerable.Empty<string>());
                // The script runs asynchronously and its result is discarded.
                ExecuteScriptAsync($"{scriptName}({param})");
            }
        }

        private void WebView2WPF_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // Settings, handlers and the script object are applied only on success, but
            // Initialized is raised either way, so callers check IsInitialized.
            _isInitialized = e.IsSuccess;
            if (_isInitialized)
            {
                CoreWebView2.Settings.IsStatusBarEnabled = false;
                // Read only here, so setting IsWebBrowserContextMenuEnabled or AllowZoom after the
                // engine starts does not reach it.
                CoreWebView2.Settings.AreDefaultContextMenusEnabled = IsWebBrowserContextMenuEnabled;
                CoreWebView2.Settings.AreDevToolsEnabled = false;
                CoreWebView2.Settings.IsBuiltInErrorPageEnabled = false;
                CoreWebView2.Settings.IsZoomControlEnabled = AllowZoom;
                CoreWebView2.Settings.IsPinchZoomEnabled = AllowZoom;
                CoreWebView2.DOMContentLoaded += CoreWebView2_DOMContentLoaded;
                CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
                CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;
                CoreWebView2.ContainsFullScreenElementChanged += CoreWebView2_ContainsFullScreenElementChanged;
                CoreWebView2.AddHostObjectToScript("FTM", _javaScriptDynamicObject);
                // Runs in each new document, so every later page sees the synchronous host proxy
                // as window.FTM.
                CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.FTM = window.chrome.webview.hostObjects.sync.FTM");
            }
            Initialized?.Invoke(this, e);
        }

        private void WebView2WPF_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            var targetUri = new UriBuilder(e.Uri).Uri;
            // When a user-initiated address is rewritten, this navigation is cancelled and a new
            // one to the rewritten address starts, passing through this handler again.
            if (e.IsUserInitiated && WebView2Helper.TryUpdateUrl(ref targetUri))
            {
                e.Cancel = true;
                Source = targetUri;
                return;
            }
            _uriMap[e.NavigationId] = targetUri;
            Navigating?.Invoke(this, new WebBrowserNavigatingEventArgs(targetUri, string.Empty));
        }

        private void WebView2WPF_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            _uriMap.TryGetValue(e.NavigationId, out Uri uri);
            // Cancelled navigations, such as the one replaced above, are not reported as errors.
            if (!e.IsSuccess && e.WebErrorStatus != CoreWebView2WebErrorStatus.OperationCanceled)
            {
                // The error status serves as both the code and, by its name, the description; -1
                // stands for no script line.
                Document_Window_Error?.Invoke(this, new WV2HtmlElementErrorEventArgs((int)e.WebErrorStatus, e.WebErrorStatus.ToString(), false, -1, uri, true));
            }
        }

        private void CoreWebView2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
            // Only navigations seen starting are reported; an address with no recorded response
            // counts as no error.
            if (_uriMap.TryGetValue(e.NavigationId, out Uri uri))
            {
                _uriRequestResults.TryGetValue(uri, out bool hasError);
                DocumentCompleted?.Invoke(this, new WV2BrowserDocumentCompletedEventArgs(hasError, uri));
            }
        }

        private void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            if (e.Response != null && e.Request?.Uri != null)
            {
                // Every response, including those for a page's images and scripts, overwrites
                // this, so it holds the status of the latest response.
                IsBadRequest = e.Response.StatusCode >= 400;
                // Longer request addresses are not recorded, and their pages then report no error.
                if (e.Request.Uri.Length < ushort.MaxValue - 15)
                {
                    _uriRequestResults[new UriBuilder(e.Request.Uri).Uri] = IsBadRequest;
                }
            }
        }

        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Handling the request stops WebView2 from opening its own window; the popup opens in
            // the external browser or replaces this page.
            e.Handled = true;
            if (IsOpenPopupInExternalBrowser)
            {
                Utils.OpenUrlInBrowser(e.Uri);
            }
            else
            {
                Navigate(e.Uri);
            }
        }

        private void CoreWebView2_ContainsFullScreenElementChanged(object sender, object e)
        {
            FullScreenModeChanged?.Invoke(this, new EventArgs<bool>(CoreWebView2.ContainsFullScreenElement));
        }
    }
}
