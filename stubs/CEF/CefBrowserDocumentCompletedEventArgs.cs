// Stand-in for FTM.Common.CEF: the completion of a page load, with the bad-request flag the
// callers read (HistoricalWeatherVM.cs, TreeVaultAccountManagerViewModel.2.cs).
using System;
using System.Windows.Forms;

namespace FTM.UI.Common.CEF
{
	public class CefBrowserDocumentCompletedEventArgs : WebBrowserDocumentCompletedEventArgs
	{
		public CefBrowserDocumentCompletedEventArgs(Uri url, bool isBadRequest)
			: base(url)
		{
			IsBadRequest = isBadRequest;
		}

		/// <summary>True when the server answered the request as bad; never here, where no server
		/// is asked.</summary>
		public bool IsBadRequest { get; }
	}
}
