/*
 * Static helpers prepare URLs and JavaScript arguments for a WebView2-based browser control, and
 * PlacesWV2Browser uses them. TryConvertFileIriToUri decodes percent-escapes, and TryUpdateUrl
 * tags search URLs on a fixed set of hosts with ftm=1. InvokeScript builds a JavaScript call from
 * a function name and arguments rendered by NormalizeParameterWithNull, then runs it
 * asynchronously. Once the control has initialized, a script maps window.external to the host
 * object FTM on every new document.
 */
using FTM.Shared.Controls;
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using FTM.Services;
using FTM.Shared;
using Microsoft.Web.WebView2.WinForms;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace FTM.UI.Common
{
    public class WebView2Helper
    {
        /// <summary>
        /// Decoding uses the current culture's ANSI code page, so a byte escape maps to a
        /// single-byte character of that page rather than UTF-8. Any exception, for example from
        /// GetEncoding or the Uri constructor, leaves iri unchanged and returns false.
        /// </summary>
        public static bool TryConvertFileIriToUri(ref Uri iri)
        {
            try
            {
                var encoding = Encoding.GetEncoding(System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ANSICodePage);
                var readable = System.Web.HttpUtility.UrlDecode(iri.OriginalString, encoding);
                iri = new Uri(readable, UriKind.RelativeOrAbsolute);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces uri and returns true only when it adds the tag. For example, a matching host
        /// with path /search becomes /search?ftm=1, and /search?q=x becomes /search?q=x&amp;ftm=1.
        /// </summary>
        public static bool TryUpdateUrl(ref Uri uri)
        {
            var url = uri.OriginalString;

            if (UnderstandsQueryParams(uri))
            {
                // Each test is a substring match on the host, so any host containing one of these
                // labels qualifies, including subdomains.
                if (uri.Host.Contains("fenbera.") || 
                    uri.Host.Contains("fenberainstitution.") || 
                    uri.Host.Contains("fenberalibrary.") || 
                    uri.Host.Contains("fenberaclassroom."))
                {
                    // Both checks search the whole original string, so an already tagged URL is
                    // left alone and repeated calls add no duplicate parameter.
                    if (uri.OriginalString.Contains("search") && !uri.OriginalString.Contains("ftm=1"))
                    {
                        var kar = uri.Query == string.Empty ? "?" : "&";
                        url = url + kar + "ftm=1";
                        uri = new Uri(url);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// javascript: and about: URLs, and links ending in a download extension, are never
        /// rewritten.
        /// </summary>
        private static bool UnderstandsQueryParams(Uri uri)
        {
            var s = uri.ToString();
            return uri.Scheme != "javascript" && !s.StartsWith("about:", StringComparison.OrdinalIgnoreCase) && !IsFileUrl(s);
        }

        /// <summary>
        /// Only the end of the full string is tested, so a file link followed by a query string is
        /// not matched.
        /// </summary>
        private static bool IsFileUrl(string url)
        {
            return new[] { ".exe", ".zip", ".pdf", ".doc", ".xls", ".ppt", ".ocx", ".cab" }.Any(ext => url.EndsWith(ext, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Strings become single-quoted JavaScript literals. Other values use invariant-culture
        /// text in lower case, so true gives true and 1.5 stays 1.5 under any culture. Null returns
        /// null.
        /// </summary>
        public static string NormalizeParameter(object parameter)
        {
            if (parameter is string str)
            {
                return "'" + System.Web.HttpUtility.JavaScriptStringEncode(str) + "'";
            }

            return (parameter != null) ? Convert.ToString(parameter, System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant() : null;
        }
        /// <summary>
        /// Differs from NormalizeParameter only for null, which yields the literal text null so
        /// that argument positions survive in a generated call.
        /// </summary>
        public static string NormalizeParameterWithNull(object parameter)
        {
            if (parameter is string str)
            {
                return "'" + System.Web.HttpUtility.JavaScriptStringEncode(str) + "'";
            }

            return (parameter != null) ? Convert.ToString(parameter, System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant() : "null";
        }
        /// <summary>
        /// Maps a setting from 0 to 4 onto a zoom factor, with 2 meaning 100%. Any other value
        /// falls back to 1.
        /// </summary>
        public static double GetWebViewZoomLevel(int factor)
        {
            switch (factor)
            {
                case 0:
                    return 0.85;
                case 1:
                    return 0.9;
                case 2:
                    return 1;
                case 3:
                    return 1.1;
                case 4:
                    return 1.2;
                default:
                    return 1;
            }
        }
        /// <summary>
        /// Text containing caption has its outer quotes trimmed and its escaped quotes unescaped.
        /// Other text only loses its surrounding quotes, and the word null in any case becomes a
        /// null reference.
        /// </summary>
        public static string RemoveTrailingCommas(string result)
        {
            if (result.Contains("caption"))
            {
                return result.TrimStart('"').Replace("\\\"caption\\\"", "caption").Replace("\\\"source\\\"", "source").Replace("\\\"", "\"").TrimEnd('"');
            }
            else
            {
                string stringBuilder = result.TrimStart('"').TrimEnd('"');
                if (stringBuilder.ToLower().Equals("null"))
                {
                    return null;
                }
                else
                {
                    return stringBuilder;
                }
            }
        }
    }

    [ToolboxItem(false)]
    public class PlacesWV2Browser : WebView2WinForm, IPlacesWebBrowser, IMyWebBrowser
    {
        public PlacesWV2Browser()
            : base()
        {
            Initialized += new EventHandler(PlacesWV2Browser_Initialized);            
            IsOpenPopupInExternalBrowser = true;
        }

        void PlacesWV2Browser_Initialized(object sender, EventArgs e)
        {
            // Unsubscribes itself, so the script is registered once. WebView2 then runs it on each
            // document it creates.
            Initialized -= new EventHandler(PlacesWV2Browser_Initialized);
            CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.external = window.chrome.webview.hostObjects.sync.FTM");
        }

        public override void Navigate(string urlString)
        {
            base.Navigate(urlString);
        }

        /// <summary>
        /// A null endpoint shows a blank page, and an endpoint without data navigates by location
        /// alone. Only non-empty data goes to the four-argument overload.
        /// </summary>
        public void Navigate(Endpoint ep)
        {
            if (ep == null)
            { Navigate("about:blank"); return; }

            if (ep.Data == null || ep.Data.Length < 1)
            {
                Navigate(ep.Location); return;
            }

            Navigate(ep.Location, null, ep.Data, null);
        }

        public Image ToImage()
        {
            return null;
        }      
        /// <summary>
        /// For example, name show with args {"a'b", 3, null} runs show('a\'b',3,null), and null
        /// args give show(). Blank names do nothing. The call is not awaited, so its result and
        /// errors are not observed here.
        /// </summary>
        public override void InvokeScript(string scriptName, object[] args)
        {
            if (!string.IsNullOrWhiteSpace(scriptName))
            {
                const string separator = ",";

                var normalizedParameters = args != null ? args.Select(WebView2Helper.NormalizeParameterWithNull) : null;
                if (normalizedParameters == null)
                {
                    normalizedParameters = Enumerable.Empty<string>();
                }
                var concatenatedParameters = string.Join(separator, normalizedParameters);

                var scriptToInvoke = scriptName + "(" + concatenatedParameters + ")";
                
                ExecuteScriptAsync(scriptToInvoke);
            }
        }

        #region delegates

        /// <summary>
        /// These explicit interface members forward directly to the base control.
        /// </summary>
        bool IMyWebBrowser.CanGoBack { get { return base.CanGoBack; } }

        bool IMyWebBrowser.CanGoForward { get { return base.CanGoForward; } }

        bool IMyWebBrowser.Visible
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
        void IMyWebBrowser.Stop()
        {
            base.Stop();
        }
        bool IMyWebBrowser.Focus()
        {
            return base.Focus();
        }

        #endregion
    }
}
