// Stand-in for FTM.Common.CEF's WPF Chromium browser (HistoricalWeatherVM.cs and the CEF
// variants HistoricalWeatherView.2 and TreeVaultTreeSharingDialog.2). There is no browser
// engine: the control keeps the address it is given, shows it as text, and raises the browser's
// events in a browser's order: Initialized once it is loaded; for each Navigate, Navigating and
// then, unless cancelled, DocumentCompleted after the call returns. Page scripts don't run.
// Only the members FTM.UI.Common calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WebBrowserDocumentCompletedEventHandler = System.Windows.Forms.WebBrowserDocumentCompletedEventHandler;
using WebBrowserNavigatingEventArgs = System.Windows.Forms.WebBrowserNavigatingEventArgs;
using WebBrowserNavigatingEventHandler = System.Windows.Forms.WebBrowserNavigatingEventHandler;

namespace FTM.UI.Common.CEF
{
	public class CEFWPFWebBrowser : ContentControl
	{
		private readonly TextBlock _address = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
		private Uri _url;
		private bool _browserInitialized;

		public CEFWPFWebBrowser()
		{
			Content = _address;
			Loaded += OnLoaded;
		}

		/// <summary>Raised once, when the browser is ready to navigate (after the control is loaded).</summary>
		public new event EventHandler Initialized;

		public event WebBrowserNavigatingEventHandler Navigating;

		public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

		/// <summary>True once the browser is ready to navigate.</summary>
		public new bool IsInitialized => _browserInitialized;

		/// <summary>True when called from a thread other than the control's.</summary>
		public bool InvokeRequired => !Dispatcher.CheckAccess();

		public bool IsWebBrowserContextMenuEnabled { get; set; }

		public bool IsRefreshOnKeyF5 { get; set; }

		public bool AllowZoom { get; set; }

		public bool IsReloadContextMenuEnabled { get; set; }

		public bool IsViewSourceEnabled { get; set; }

		public bool IsContextMenuInEditFieldsOnly { get; set; }

		public bool IsOpenPopupInExternalBrowser { get; set; }

		public string PreconditionURL { get; set; }

		/// <summary>The object whose public members page script may call.</summary>
		public object ObjectForScripting { get; set; }

		public void Navigate(string url)
		{
			var uri = new Uri(url, UriKind.RelativeOrAbsolute);
			var navigating = new WebBrowserNavigatingEventArgs(uri, string.Empty);
			Navigating?.Invoke(this, navigating);
			if (navigating.Cancel)
				return;
			_url = uri;
			_address.Text = url;
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
				DocumentCompleted?.Invoke(this, new CefBrowserDocumentCompletedEventArgs(uri, false))));
		}

		/// <summary>Page scripts don't run here: nothing is called and nothing is returned.</summary>
		public object InvokeScript(string scriptName, params object[] args)
		{
			return null;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (_browserInitialized)
				return;
			_browserInitialized = true;
			Initialized?.Invoke(this, EventArgs.Empty);
		}
	}
}
