// Stand-in for FTM.Common.CEF's WinForms Chromium browser (hosted in a WindowsFormsHost by
// FenberaOffersView.xaml and TreeVaultAccountManager.2.xaml). There is no browser engine: the
// control keeps the address it is given, shows it as text, and raises the browser's events in
// a browser's order: Initialized once its window exists; for each Navigate, Navigating and then,
// unless cancelled, DocumentCompleted after the call returns. Page scripts don't run.
// Only the members FTM.UI.Common calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common.CEF
{
	public class CEFWebBrowser : Control
	{
		private Uri _url;

		public CEFWebBrowser()
		{
			BackColor = SystemColors.Window;
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		/// <summary>Raised once, when the browser is ready to navigate.</summary>
		public event EventHandler Initialized;

		public event WebBrowserNavigatingEventHandler Navigating;

		public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

		public bool IsWebBrowserContextMenuEnabled { get; set; }

		public bool IsRefreshOnKeyF5 { get; set; }

		public bool AllowZoom { get; set; }

		public bool IsReloadContextMenuEnabled { get; set; }

		public bool IsViewSourceEnabled { get; set; }

		public bool IsContextMenuInEditFieldsOnly { get; set; }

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
			Text = url;
			Invalidate();
			Complete();
		}

		/// <summary>Loads the current address again.</summary>
		public void Refresh(WebBrowserRefreshOption option)
		{
			if (_url != null)
				Complete();
		}

		/// <summary>Page scripts don't run here: nothing is called and nothing is returned.</summary>
		public object InvokeScript(string scriptName, params object[] args)
		{
			return null;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			BeginInvoke(new Action(() => Initialized?.Invoke(this, EventArgs.Empty)));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
				TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.WordBreak);
		}

		private void Complete()
		{
			var uri = _url;
			Action complete = () => DocumentCompleted?.Invoke(this, new CefBrowserDocumentCompletedEventArgs(uri, false));
			if (IsHandleCreated)
				BeginInvoke(complete);
			else
				complete();
		}
	}
}
