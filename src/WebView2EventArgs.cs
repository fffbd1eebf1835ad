using System;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common
{
	/// <summary>A WebView2 page finished loading; IsBadRequest when its answer was an HTTP error (400 or above).</summary>
	public class WV2BrowserDocumentCompletedEventArgs : WebBrowserDocumentCompletedEventArgs
	{
		public WV2BrowserDocumentCompletedEventArgs(bool isBadRequest, Uri url)
			: base(url)
		{
			IsBadRequest = isBadRequest;
		}

		public bool IsBadRequest { get; }
	}

	/// <summary>A WebView2 navigation failed: ErrorCode is its CoreWebView2WebErrorStatus.</summary>
	public class WV2HtmlElementErrorEventArgs : EventArgs, IHtmlElementErrorEventArgs
	{
		public WV2HtmlElementErrorEventArgs(int errorCode, string description, bool handled, int lineNumber, Uri url, bool isNavigationError)
		{
			ErrorCode = errorCode;
			Description = description;
			Handled = handled;
			LineNumber = lineNumber;
			Url = url;
			IsNavigationError = isNavigationError;
		}

		public int ErrorCode { get; }
		public string Description { get; }
		public bool Handled { get; set; }
		public int LineNumber { get; }
		public Uri Url { get; }
		public bool IsNavigationError { get; }
	}
}
