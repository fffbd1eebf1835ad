using System;
using System.Drawing;
using FTM.Services;

namespace FTM.Shared
{
	/// <summary>A browser control as the program drives it, whatever engine is under it.</summary>
	public interface IMyWebBrowser
	{
		bool CanGoBack { get; }
		bool CanGoForward { get; }
		bool Visible { get; set; }

		/// <summary>Goes back when it can; gives whether it could.</summary>
		bool GoBack();

		/// <summary>Goes forward when it can; gives whether it could.</summary>
		bool GoForward();

		void Navigate(string url);
		void Stop();
		bool Focus();
	}

	/// <summary>A browser on the WebView2 engine: its engine starts after the control is made.</summary>
	public interface IWebView2Browser
	{
		bool IsInitialized { get; }

		/// <summary>Calls the page's function with the arguments written as script literals.</summary>
		void InvokeScript(string scriptName, object[] args);
	}

	/// <summary>The places browser: it opens endpoints and calls the page's script.</summary>
	public interface IPlacesWebBrowser
	{
		void Navigate(Endpoint ep);
		void InvokeScript(string scriptName, object[] args);
		Image ToImage();
	}

	/// <summary>A page's script error or a failed navigation.</summary>
	public interface IHtmlElementErrorEventArgs
	{
		int ErrorCode { get; }
		string Description { get; }
		bool Handled { get; set; }
		int LineNumber { get; }
		Uri Url { get; }
	}
}
