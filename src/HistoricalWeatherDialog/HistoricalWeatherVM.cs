/*
 * Drives an embedded browser page that shows historical weather for a fact's place and date, and
 * tracks whether that page can be shown. Browser events drive the IsLoading flag: navigation sets
 * it, and completion or an error clears it. While the flag is set, the fact is held back from the
 * page. Errors, a bad-request page or the connection manager going offline disable the browser and
 * set NoConnectionTreeVaultState, so the view can say why the page is unavailable. SetFact turns a
 * fact into a place string and a date string, then sends them to the page's window.findLocation
 * script.
 */
using FTM.Connectivity;
using FTM.Shared;
using FTM.UI.Common.CEF;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using InstallerLib.Common;
using MyFamily.Shared.Interfaces;
using System;
using System.Windows.Forms;

namespace FTM.UI.Common.HistoricalWeatherDialog
{
	public class HistoricalWeatherVM : ViewModelBase
	{
		private readonly CEFWPFWebBrowser _browser;
		private readonly IConnectionManager _connectionManager;
		private RelayCommand _retryCommand;
		private bool _isWebBrowserEnabled;
		private NoConnectionTreeVaultState _noConnectionTreeVaultState;
		/// <summary>
		/// Set from the last completed document. Once it is true, later window errors only disable
		/// the browser and leave the state already chosen.
		/// </summary>
		private bool _isBadRequest;
		private bool _isLoading;
		private string _place;
		private string _date;

		public HistoricalWeatherVM(CEFWPFWebBrowser browser, IConnectionManager connectionManager)
		{
			IsLoading = false;
			IsWebBrowserEnabled = true;
			_browser = browser;
			_browser.DocumentCompleted += _browser_DocumentCompleted;
			_browser.Document_Window_Error += _browser_Document_Window_Error;
			_browser.Navigating += _browser_Navigating;
			_isBadRequest = false;
			_connectionManager = connectionManager;
			// Runs last so the offline check and the event subscription see the connection manager
			// just stored.
			InitConnectionManager();
		}

		private void InitConnectionManager()
		{
			if (_connectionManager == null)
			{
				return;
			}
			// A dialog opened while offline starts disabled. Only later changes to the connection
			// state come through the event.
			if (_connectionManager.ConnectionState != ConnectionState.Online)
			{
				IsWebBrowserEnabled = false;
				NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
			}
			_connectionManager.ConnectionStateChangedEvent += _connectionManager_ConnectionStateChangedEvent;
		}

		/// <summary>
		/// False when there is no connection manager. NavigateToUrl in the view uses this to skip
		/// navigation.
		/// </summary>
		public bool CanBeRefreshed => _connectionManager?.ConnectionState == ConnectionState.Online;

		public NoConnectionTreeVaultState NoConnectionTreeVaultState
		{
			get
			{
				return _noConnectionTreeVaultState;
			}
			set
			{
				_noConnectionTreeVaultState = value;
				RaisePropertyChanged("NoConnectionTreeVaultState");
			}
		}

		public bool IsWebBrowserEnabled
		{
			get
			{
				return _isWebBrowserEnabled;
			}
			set
			{
				_isWebBrowserEnabled = value;
				RaisePropertyChanged("IsWebBrowserEnabled");
			}
		}

		public bool IsLoading
		{
			get
			{
				return _isLoading;
			}
			set
			{
				_isLoading = value;
				RaisePropertyChanged("IsLoading");
			}
		}

		public void SetFact(IFact fact)
		{
			var place = fact?.Place;
			if (place == null)
			{
				_place = null;
			}
			else
			{
				// Coordinates are converted from radians to degrees with six decimals, for example
				// latitude 0.5 becomes "28.647890". A place name is used only when either
				// coordinate is missing.
				if (place.Latitude.HasValue && place.Longitude.HasValue)
				{
					_place = $"{place.Latitude.Value * 180 / Math.PI:0.000000},{place.Longitude.Value * 180 / Math.PI:0.000000}";
				}
				else
				{
					_place = place.Name?.ToString();
				}
			}
			var date = fact?.Date;
			// Missing parts become zeros, so a fact with only the year 1850 gives "18500000". A
			// null date gives null.
			_date = (date == null) ? null : $"{(date.Year ?? 0):0000}{(date.Month ?? 0):00}{(date.Day ?? 0):00}";
			SetFactToBrowser();
		}

		internal void SetFactToBrowser()
		{
			// A page still loading cannot take the call. The page's own callback to
			// completeInitialization sends the stored values once it is ready.
			if (IsLoading)
			{
				return;
			}
			if (_browser.InvokeRequired)
			{
				_browser.Dispatcher?.BeginInvoke(new Action(SetFactToBrowserInternal));
			}
			else
			{
				SetFactToBrowserInternal();
			}
		}

		private void SetFactToBrowserInternal()
		{
			// Checked again on the UI thread, because loading may have started between the
			// dispatch and this call.
			if (!_browser.IsInitialized || IsLoading)
			{
				return;
			}
			if (!String.IsNullOrEmpty(_place) || !String.IsNullOrEmpty(_date))
			{
				_browser.InvokeScript("window.findLocation", _place, _date);
			}
		}

		private void _connectionManager_ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs e)
		{
			// Only going offline is handled here; coming back online does not re-enable the
			// browser.
			if (e.CurrentState != ConnectionState.Online)
			{
				IsWebBrowserEnabled = false;
				NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
			}
		}

		private void _browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			IsLoading = true;
		}

		private void _browser_Document_Window_Error(object sender, IHtmlElementErrorEventArgs e)
		{
			IsWebBrowserEnabled = false;
			IsLoading = false;
			if (_isBadRequest)
			{
				return;
			}
			if (_connectionManager?.ConnectionState != ConnectionState.Online)
			{
				NoConnectionTreeVaultState = NoConnectionTreeVaultState.Offline;
			}
			else
			{
				// While online, an aborted request is not treated as a failure. IsLoading is set
				// back to true so the following DocumentCompleted is still processed.
				if (!e.Description.Equals("ERR_ABORTED"))
				{
					NoConnectionTreeVaultState = NoConnectionTreeVaultState.OnlineNoInternet;
				}
				else
				{
					IsLoading = true;
				}
			}
		}

		private void _browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// Completion events that arrive without a preceding Navigating are ignored.
			if (!IsLoading)
			{
				return;
			}
			// Only the CEF event args carry the bad-request flag. For other args the enabled state
			// is left as it was.
			var eventArgs = e as CefBrowserDocumentCompletedEventArgs;
			if (eventArgs != null)
			{
				_isBadRequest = eventArgs.IsBadRequest;
				if (_isBadRequest)
				{
					IsWebBrowserEnabled = false;
					NoConnectionTreeVaultState = NoConnectionTreeVaultState.ServiceUnavailable;
				}
				else
				{
					IsWebBrowserEnabled = true;
				}
			}
			IsLoading = false;
			_browser.PreconditionURL = "Fake.url";
		}
	}
}
