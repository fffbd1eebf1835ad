/*
 * Hosts a WebView2-based weather page for one fact and keeps its connection and error state for
 * XAML bindings. The window builds the browser, exposes itself to page script as
 * ObjectForScripting, and hands the browser to HistoricalWeatherVM, which picks the page address
 * and tracks loading and availability. A fact's place and date are stored by SetFact and pushed to
 * the page script only once loading has finished, either right away or when completeInitialization
 * runs. Closing the window hides it for reuse; it is only really closed when the owner window
 * closes or the application exits.
 */
using FTM.Connectivity;
using FTM.Shared;
using FTM.Shared.ViewModels;
using Microsoft.Web.WebView2.Wpf;
using MyFamily.Shared.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace FTM.UI.Common.HistoricalWeatherDialog
{
    /// <summary>
    /// Interaction logic for HistoricalWeatherView.xaml
    /// </summary>
    public partial class HistoricalWeatherView : Window, IHistoricalWeatherWebView
    {
        #region - - - - - - Fields - - - - - -

        #endregion

        #region - - - - - - Constructors - - - - - -
        /// <summary>
        /// Order matters: SetBrowser configures the browser before the view model is created,
        /// because the view model's constructor sets the browser Source and starts navigation.
        /// </summary>
        public HistoricalWeatherView(IConnectionManager connectionManager)
        {
            InitializeComponent();
            this.SetOwner();
            this.SetBrowser();
            this.Closing += Window_Closing;
            this.SizeChanged += HistoricalWeatherView_SizeChanged;
            DataContext = new HistoricalWeatherVM(Browser, connectionManager);
        }
        #endregion


        #region - - - - - - Overohs - - - - - -
        /// <summary>
        /// Show window in the center of Main Window
        /// </summary>
        /// <param name="mainForm">Main window</param>
        public void Show(System.Windows.Forms.Form mainForm)
        {
            // Centres on a WinForms form by hand; for example a 1000-wide form at Left 100 and a
            // 600-wide window give Left = 100 + (1000 - 600) / 2 = 300.
            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            double newWidthOfImage = (mainForm.Width - this.Width) / 2f;
            double newHeigthOfIMage = (mainForm.Height - this.Height) / 2f;

            Left = mainForm.Left + newWidthOfImage;
            Top = mainForm.Top + newHeigthOfIMage;

            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;

            // Calls Window.Show explicitly because this overload takes the form and would
            // otherwise not show the window.
            base.Show();
        }

        private void HistoricalWeatherView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Browser.UpdateLayout();
        }
        #endregion


        #region - - - - - - Methods - - - - - -
        /// <summary>
        /// Context menus are limited to edit fields, and F5 refresh, zoom, reload and view-source
        /// are disabled. Popups open in the external browser, and this window is the script host,
        /// which is why its public methods can be called from page script.
        /// </summary>
        private void SetBrowser()
        {
            this.Browser.IsWebBrowserContextMenuEnabled = true;
            this.Browser.IsRefreshOnKeyF5 = false;
            this.Browser.AllowZoom = false;
            this.Browser.IsReloadContextMenuEnabled = false;
            this.Browser.IsViewSourceEnabled = false;
            this.Browser.IsContextMenuInEditFieldsOnly = true;
            this.Browser.ObjectForScripting = this;
            this.Browser.IsOpenPopupInExternalBrowser = true;
        }

        /// <summary>
        /// With a visible main WPF window, this window is owned by it and really closes when it
        /// closes. Without one, it closes on WinForms ApplicationExit instead.
        /// </summary>
        private void SetOwner()
        {
            Window mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null && mainWindow != this && mainWindow.IsVisible)
            {
                Owner = mainWindow;
                mainWindow.Closed += ForcedClose;
            }
            else
            {
                System.Windows.Forms.Application.ApplicationExit += ForcedClose;
            }
        }
        /// <summary>
        /// Window_Closing is detached first; otherwise it would cancel this Close and only hide the
        /// window again.
        /// </summary>
        private void ForcedClose(object sender, EventArgs e)
        {
            Closing -= Window_Closing;
            Close();
        }
        #endregion


        /// <summary>
        /// Detaches the script host and disposes the browser. Failures during teardown are
        /// swallowed so that base.OnClosed still runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (this.Browser != null)
            {
                try
                {
                    this.Browser.ObjectForScripting = null;
                    this.Browser.Dispose();
                }
                catch
                {
                    // Ignore any exceptions on closing
                }
                this.Browser = null;
            }
            base.OnClosed(e);
        }

        public string mapKey { get { return "YOUR_MAP_KEY"; } }
        public string weatherKey { get { return "YOUR_WEATHER_SERVICE_TOKEN"; } }

        /// <summary>
        /// Returns the map key to page script through ObjectForScripting.
        /// </summary>
        public string getMapKey()
        {
            return mapKey;
        }

        public string getWeatherKey()
        {
            return weatherKey;
        }

        /// <summary>
        /// May be entered off the UI thread, so the push of the stored fact is queued on this
        /// window's dispatcher rather than run inline.
        /// </summary>
        public void completeInitialization()
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var viewModel = this.DataContext as HistoricalWeatherVM;
                    if (viewModel != null)
                    {
                        viewModel.SetFactToBrowser();
                    }
                }));
            }
        }
        /// <summary>
        /// Closing is cancelled and the window only hidden, so the same instance and its loaded
        /// page can be shown again.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// Ignored when DataContext is not a HistoricalWeatherVM.
        /// </summary>
        public void SetFact(IFact fact)
        {
            var viewModel = this.DataContext as HistoricalWeatherVM;
            if (viewModel != null)
            {
                viewModel.SetFact(fact);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Browser.Refresh();
        }

        public void OpenExternalLink(string url)
        {
            if (!String.IsNullOrEmpty(url))
            {
                Utils.OpenUrlInBrowser(url);
            }
        }
    }

    /// <summary>
    /// Tracks whether the weather page is loading or usable and, when it is not, which
    /// no-connection state the view should show. It also sends the current fact's place and date to
    /// the page's window.findLocation script.
    /// </summary>
    public class HistoricalWeatherVM : ViewModelBase
    {
        private readonly WebView2WPF _browser;

        private readonly IConnectionManager _connectionManager;
        private bool _isWebSourceAvailable;
        private FTM.UI.Common.TreeVaultAccountManagerDialog.NoConnectionTreeVaultState _noConnectionTreeVaultState;

        private bool _isBadRequest;

        /// <summary>
        /// IsLoading starts true so that no fact is sent before the first page load completes.
        /// Handlers are attached before Source is set so the first navigation's events are caught.
        /// </summary>
        public HistoricalWeatherVM(WebView2WPF browser, IConnectionManager connectionManager)
        {
            IsLoading = true;
            IsWebSourceAvailable = true;
            _browser = browser;
            _browser.DocumentCompleted += _browser_DocumentCompleted;
            _browser.Document_Window_Error += _browser_Document_Window_Error;
            _browser.Navigating += _browser_Navigating;
            _isBadRequest = false;
            _connectionManager = connectionManager;
            InitConnectionManager();

            _browser.Source = GetWeatherUri();
        }

        /// <summary>
        /// With no connection manager, connection state is not tracked at all. The change handler
        /// only reacts to losing the connection; IsWebSourceAvailable becomes true again only
        /// through a successful DocumentCompleted.
        /// </summary>
        private void InitConnectionManager()
        {
            if (_connectionManager == null)
                return;

            if (this._connectionManager.ConnectionState != ConnectionState.Connected)
            {
                IsWebSourceAvailable = false;
                NoConnectionTreeVaultState = FTM.UI.Common.TreeVaultAccountManagerDialog.NoConnectionTreeVaultState.Offline;
            }
            this._connectionManager.ConnectionStateChangedEvent += _connectionManager_ConnectionStateChangedEvent;
        }

        /// <summary>
        /// Chooses the page address for the current cloud service id, and any unlisted id falls
        /// back to the production address.
        /// </summary>
        private Uri GetWeatherUri()
        {
            switch (Utils.GetFtmCloudServiceId())
            {
                case Utils.FtmCloudServiceId.Production:
                    return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultHistoricalWeatherURL;
                case Utils.FtmCloudServiceId.LTFamTree:
                    return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultHistoricalWeatherStageURL;
                case Utils.FtmCloudServiceId.QAFamTree:
                    return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultHistoricalWeatherQAURL;
                case Utils.FtmCloudServiceId.PreprodFamTree:
                    return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultHistoricalWeatherDevURL;
                case Utils.FtmCloudServiceId.Pentest:
                    return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultHistoricalWeatherPentestURL;
                default:
                    return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultHistoricalWeatherURL;
            }
        }

        public bool CanBeRefreshed
        {
            get
            {
                // False when there is no connection manager, because a null state never equals
                // Connected.
                return _connectionManager?.ConnectionState == ConnectionState.Connected;
            }
        }

        public FTM.UI.Common.TreeVaultAccountManagerDialog.NoConnectionTreeVaultState NoConnectionTreeVaultState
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

        public bool IsWebSourceAvailable
        {
            get { return _isWebSourceAvailable; }
            set
            {
                _isWebSourceAvailable = value;
                RaisePropertyChanged("IsWebSourceAvailable");
            }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private string _place;
        private string _date;
        /// <summary>
        /// A null fact or place clears the stored place, and a null date clears the stored date.
        /// The new values are then pushed to the page if it has finished loading.
        /// </summary>
        public void SetFact(IFact fact)
        {
            IPlace place = fact?.Place;
            if (place != null)
            {
                if (place.Latitude.HasValue && place.Longitude.HasValue)
                {
                    // Coordinates are converted from radians to degrees; for example a latitude of
                    // 0.5 becomes 28.647890 with six decimals, giving a string like
                    // "28.647890,-1.234567".
                    double Rad2Deg = 180.0f / Math.PI;
                    _place = $"{place.Latitude.Value * Rad2Deg:0.000000},{place.Longitude.Value * Rad2Deg:0.000000}";
                }
                else
                {
                    _place = place.Name?.ToString();
                }
            }
            else
            {
                _place = null;
            }

            IDate d = fact?.Date;
            // Missing parts become zeros, so year 1890 and month 3 with no day give "18900300",
            // while a date with no year gives "0000" as the year.
            _date = d != null ? $"{d.Year.GetValueOrDefault():0000}{d.Month.GetValueOrDefault():00}{d.Day.GetValueOrDefault():00}" : null;

            SetFactToBrowser();
        }

        /// <summary>
        /// While a load is in progress nothing is sent; the stored values are picked up later
        /// through completeInitialization.
        /// </summary>
        internal void SetFactToBrowser()
        {
            if (IsLoading)
                return;

            // We should check this additionally, however - just in case
            if (_browser.InvokeRequired)
            {
                var dispatcher = _browser.Dispatcher;
                if (dispatcher != null)
                    dispatcher.BeginInvoke(new Action(this.SetFactToBrowserInternal));
                return;
            }

            SetFactToBrowserInternal();
        }

        /// <summary>
        /// Loading and initialization are checked again because the state may change between
        /// queuing on the dispatcher and running. Null values are sent to the script as empty
        /// strings.
        /// </summary>
        private void SetFactToBrowserInternal()
        {
            if (!_browser.IsInitialized || IsLoading)
                return;
            _browser.InvokeScript("window.findLocation", new object[] { _place ?? "", _date ?? "" });
        }

        private void _connectionManager_ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.CurrentState != ConnectionState.Connected)
            {
                IsWebSourceAvailable = false;
                NoConnectionTreeVaultState = FTM.UI.Common.TreeVaultAccountManagerDialog.NoConnectionTreeVaultState.Offline;
            }
        }

        private void _browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            IsLoading = true;
        }

        /// <summary>
        /// Any page error ends loading and marks the page unavailable. After a bad request the
        /// ServiceUnavailable state set in DocumentCompleted is kept. Otherwise the state is
        /// Offline when disconnected and OnlineNoInternet when connected. ERR_ABORTED instead puts
        /// IsLoading back to true, so facts are still held back.
        /// </summary>
        private void _browser_Document_Window_Error(object sender, IHtmlElementErrorEventArgs e)
        {
            IsLoading = false;
            IsWebSourceAvailable = false;
            if (!_isBadRequest)
            {
                if (_connectionManager?.ConnectionState != ConnectionState.Connected)
                {
                    NoConnectionTreeVaultState = FTM.UI.Common.TreeVaultAccountManagerDialog.NoConnectionTreeVaultState.Offline;
                }
                else
                {
                    if (e.Description.Equals("ERR_ABORTED"))
                    {
                        IsLoading = true;
                    }
                    else
                    {
                        NoConnectionTreeVaultState = FTM.UI.Common.TreeVaultAccountManagerDialog.NoConnectionTreeVaultState.OnlineNoInternet;
                    }
                }
            }
        }

        /// <summary>
        /// Ignored when not loading, so a completion after a non-aborted error changes nothing.
        /// Only WV2BrowserDocumentCompletedEventArgs carry the bad-request flag; with other
        /// argument types, availability is left as it was.
        /// </summary>
        private void _browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (!IsLoading)
                return;

            if (e as WV2BrowserDocumentCompletedEventArgs != null)
            {
                _isBadRequest = ((WV2BrowserDocumentCompletedEventArgs)e).IsBadRequest;
                if (_isBadRequest)
                {
                    IsWebSourceAvailable = false;
                    NoConnectionTreeVaultState = FTM.UI.Common.TreeVaultAccountManagerDialog.NoConnectionTreeVaultState.ServiceUnavailable;
                }
                else IsWebSourceAvailable = true;
            }
            IsLoading = false;
            _browser.PreconditionURL = "Fake.url";
        }
    }

}
