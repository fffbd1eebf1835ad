/*
 * Hosts the historical weather browser in a WPF window that the rest of the app shows and fills
 * through IHistoricalWeatherWebView. The constructor configures the browser before it creates the
 * view model, which subscribes to the browser's events. When the browser is initialized, the
 * window navigates to a start URL chosen by cloud service id. The window is set as the browser's
 * scripting object, so page script can read the keys and call completeInitialization and
 * OpenExternalLink. Facts pass through to the view model, which forwards them to the page once it
 * has loaded.
 */
using FTM.Connectivity;
using System.Windows;
using System;
using FTM.Shared;
using System.Windows.Controls;
using MyFamily.Shared.Interfaces;
using FTM.UI.Common.CEF;
using MyFamily.Shared.LocationConfiguration;
using System.Windows.Threading;

namespace FTM.UI.Common.HistoricalWeatherDialog
{
	/// <summary>Interaction logic for HistoricalWeatherView.xaml</summary>
	public partial class HistoricalWeatherView : System.Windows.Window, IHistoricalWeatherWebView
	{
		public HistoricalWeatherView(IConnectionManager connectionManager)
		{
			InitializeComponent();
			SetOwner();
			SetBrowser();
			SizeChanged += HistoricalWeatherView_SizeChanged;
			DataContext = new HistoricalWeatherVM(Browser, connectionManager);
		}

		public void Show(System.Windows.Forms.Form mainForm)
		{
			WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
			// Centres the window over the form. For example, a 1000-wide form at Left 100 and a
			// 600-wide window give a margin of 200 and Left 300.
			var marginLeft = (mainForm.Width - Width) / 2;
			var marginTop = (mainForm.Height - Height) / 2;
			Left = mainForm.Left + marginLeft;
			Top = mainForm.Top + marginTop;
			Show();
		}

		private void HistoricalWeatherView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			Browser.UpdateLayout();
		}

		private void SetBrowser()
		{
			Browser.IsWebBrowserContextMenuEnabled = true;
			Browser.IsRefreshOnKeyF5 = false;
			Browser.AllowZoom = false;
			Browser.IsReloadContextMenuEnabled = false;
			Browser.IsViewSourceEnabled = false;
			Browser.IsContextMenuInEditFieldsOnly = true;
			// Exposes this window's public members to page script.
			Browser.ObjectForScripting = this;
			Browser.IsOpenPopupInExternalBrowser = true;
			Browser.Initialized += Browser_Initialized;
		}

		private void Browser_Initialized(object sender, EventArgs e)
		{
			NavigateToUrl(WeatherStartUri.AbsoluteUri);
			Browser.Navigating += Browser_Navigating;
		}

		private void NavigateToUrl(string urlString)
		{
			var viewModel = DataContext as HistoricalWeatherVM;
			// Skips navigation while offline. With no view model yet, navigation proceeds.
			if (viewModel != null && !viewModel.CanBeRefreshed)
			{
				return;
			}
			if (Dispatcher.CurrentDispatcher.CheckAccess())
			{
				Dispatcher.CurrentDispatcher.Invoke(() => { Browser?.Navigate(urlString); });
			}
			else
			{
				Browser?.Navigate(urlString);
			}
		}

		private Uri WeatherStartUri
		{
			get
			{
				var serviceType = Utils.GetFtmCloudServiceId();
				var locationSet = LocationProvider.Current;
				// Any service id not listed falls through to the default historical weather URL.
				switch (serviceType)
				{
					case Utils.FtmCloudServiceId.Staging: return locationSet.TreeVaultHistoricalWeatherStageURL;
					case Utils.FtmCloudServiceId.QA: return locationSet.TreeVaultHistoricalWeatherQAURL;
					case Utils.FtmCloudServiceId.SandBox: return locationSet.TreeVaultHistoricalWeatherDevURL;
					case Utils.FtmCloudServiceId.Pentest: return locationSet.TreeVaultHistoricalWeatherPentestURL;
				}
				return locationSet.TreeVaultHistoricalWeatherURL;
			}
		}

		private void SetOwner()
		{
			// Without a WPF main window, the dialog is tied to WinForms application exit instead,
			// so it still closes with the app.
			if (System.Windows.Application.Current?.MainWindow != null)
			{
				Owner = System.Windows.Application.Current.MainWindow;
				System.Windows.Application.Current.MainWindow.Closed += (object sender, EventArgs args) => { Close(); };
			}
			else
			{
				System.Windows.Forms.Application.ApplicationExit += (object sender, EventArgs args) => { Close(); };
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			Browser = null;
			base.OnClosed(e);
		}

		private void Browser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
		{

		}
		/// The CEF object bridge
		public string mapKey
		{
			get
			{
				return "YOUR_MAP_KEY";
			}
		}

		public string weatherKey
		{
			get
			{
				return "YOUR_WEATHER_KEY";
			}
		}

		public string getMapKey()
		{
			return mapKey;
		}

		public string getWeatherKey()
		{
			return weatherKey;
		}

		/// <summary>
		/// Called by page script when the page is ready. Dispatching to the UI thread lets the view
		/// model push the current place and date, which it skipped while the page was loading.
		/// </summary>
		public void completeInitialization()
		{
			Dispatcher?.BeginInvoke(new Action(() =>
			{
				var viewModel = DataContext as HistoricalWeatherVM;
				viewModel?.SetFactToBrowser();
			}));
		}

		/// <summary>
		/// Cancels the close and only hides the window, so this instance and its browser outlive
		/// the close request.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Hide();
			e.Cancel = true;
		}

		public void SetFact(IFact fact)
		{
			var viewModel = DataContext as HistoricalWeatherVM;
			viewModel?.SetFact(fact);
		}

		/// <summary>
		/// Retries by navigating to the start URL again. This is still subject to the offline check
		/// in NavigateToUrl.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			NavigateToUrl(WeatherStartUri.AbsoluteUri);
		}

		public void OpenExternalLink(string url)
		{
			// Null or empty URLs from page script are ignored.
			if (!String.IsNullOrEmpty(url))
			{
				Utils.OpenUrlInBrowser(url);
			}
		}
	}
}
