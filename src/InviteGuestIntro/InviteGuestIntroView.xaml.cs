/*
 * Hosts a web page in a window and keeps it placed, navigated and torn down alongside the main
 * application window. The constructor sets up the browser and the view model; the browser's
 * Initialized event makes the first navigation, and the first DocumentCompleted after Show moves
 * the window into place and runs the caller's activate callback. Every navigation goes through
 * NavigateToUrl, which does nothing while the view model reports no connection. The window closes
 * with its owner window or on application exit, and OnClosed disposes the browser.
 */
using EventArgs = System.EventArgs;
using Forms = System.Windows.Forms;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Reflection;
using FTM.Connectivity;

namespace FTM.UI.Common.InviteGuestIntro
{
    public partial class InviteGuestIntroView : Window
    { 
        /// <summary>
        /// Set by Show and run at most once, on the first DocumentCompleted after Show; both
        /// callbacks are cleared after that event.
        /// </summary>
        private Action _activateAfterDocumentCompleted;
        private Action _setPositionAction;
        /// <summary>
        /// When supplied, this provider's URL is used instead of the service-specific
        /// InviteGuestIntroUri.
        /// </summary>
        private Func<string> _getNavigationURL;
        /// <summary>
        /// Turns false once positioning and activation have run, so later page loads never move the
        /// window again.
        /// </summary>
        private bool _needSetPosition = true;
        /// <summary>
        /// NaN in either coordinate means there is no preferred position, and the window is
        /// centered over the main form.
        /// </summary>
        private double _left = double.NaN;
        private double _top = double.NaN;

        public InviteGuestIntroView(IConnectionManager connectionManager, string title, Func<string> getNavigationURL = null)
        {
            InitializeComponent();
            SetOwner();
            SetBrowser();
            _needSetPosition = true;
            SizeChanged += InviteGuestIntroView_SizeChanged;
            Closing += Window_Closing;
            _getNavigationURL = getNavigationURL;
            // The view model subscribes to Browser's events in its constructor, so this must come
            // after InitializeComponent has created Browser. UpdateNavigateURL is passed in so the
            // model can reload the page when the connection comes back.
            DataContext = new InviteGuestIntroViewModel(Browser, connectionManager, UpdateNavigateURL);
            Title = title;
        }

        /// <summary>
        /// These values only take effect if set before the first DocumentCompleted after Show,
        /// because that is when the positioning action reads them.
        /// </summary>
        public void SetPreferredLeftTopStartPosition(double left, double top)
        {
            _left = left;
            _top = top;
        }

        public void Show(Form mainForm, Action activateAfterDocumentCompleted)
        {
            // Centering example: a main form 1200x800 at (100,50) and a 600x400 window give
            // offsets 300 and 200, so Left=400 and Top=250. Any exception while positioning is
            // swallowed.
            _setPositionAction = () =>
            {
                try
                {
                    WindowStartupLocation = WindowStartupLocation.Manual;
                    if (double.IsNaN(_left) || double.IsNaN(_top))
                    {
                        var count_left = (mainForm.Width - Width) / 2;
                        var count_top = (mainForm.Height - Height) / 2;

                        Left = mainForm.Left + count_left;
                        Top = mainForm.Top + count_top;
                    }
                    else
                    {
                        Left = _left;
                        Top = _top;
                    }
                }
                catch { }
            };

            _activateAfterDocumentCompleted = activateAfterDocumentCompleted;

            // Чтобы UI лоадер не отображался в центре экрана при первом показе окна удаляем его
            if (!(Browser?.IsInitialized ?? false))
            {
                if (DataContext is InviteGuestIntroViewModel vm)
                {
                    if (vm.IsWebBrowserEnabled)
                    {
                        // The window is shown far off screen here and moved onto the screen by the
                        // positioning action once the first document has completed.
                        Left = -1000;
                        Top = -1000;
                    }
                }
            }

            Show();
        }

        private void InviteGuestIntroView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Browser.UpdateLayout();
        }

        private void SetBrowser()
        {
            this.Browser.IsWebBrowserContextMenuEnabled = true;
            this.Browser.IsRefreshOnKeyF5 = false;
            this.Browser.AllowZoom = false;
            this.Browser.IsReloadContextMenuEnabled = false;
            this.Browser.IsViewSourceEnabled = false;
            this.Browser.IsContextMenuInEditFieldsOnly = true;
            // OnClosed clears this scripting object again before the browser is disposed.
            this.Browser.ObjectForScripting = this;
            this.Browser.IsOpenPopupInExternalBrowser = true;
            this.Browser.Initialized += Browser_Initialized;
        }

        private void Browser_Initialized(object sender, EventArgs e)
        {
            // The handler detaches itself, so the initial navigation and the DocumentCompleted and
            // FullScreenModeChanged subscriptions are set up only once.
            Browser.Initialized -= Browser_Initialized;

            NavigateToUrl(GetURLToNavigate());

            Browser.DocumentCompleted += Browser_DocumentCompleted;
            Browser.FullScreenModeChanged += Browser_FullScreenModeChanged;
        }

        private void Browser_FullScreenModeChanged(object sender, Shared.EventArgs<bool> e)
        {
            if (e.Data)
            {
                WindowState = WindowState.Maximized;
                WindowStyle = WindowStyle.None;
            }
            else
            {
                WindowState = WindowState.Normal;
                WindowStyle = WindowStyle.SingleBorderWindow;
            }
        }

        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Positioning runs only if a non-null activate callback was passed to Show. Both
            // branches do the same once-only step: position the window, activate, then clear
            // _needSetPosition.
            if (_activateAfterDocumentCompleted != null)
            {
                if (Dispatcher.CurrentDispatcher.CheckAccess())
                {
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        if (_needSetPosition)
                        {
                            _setPositionAction.Invoke();
                            _activateAfterDocumentCompleted.Invoke();
                            _needSetPosition = false;
                        }
                    });
                }
                else
                {
                    if (_needSetPosition)
                    {
                        _setPositionAction.Invoke();
                        _activateAfterDocumentCompleted.Invoke();
                        _needSetPosition = false;
                    }
                }
            }
            // Cleared even when nothing ran, so a later page load cannot trigger positioning or
            // activation.
            _activateAfterDocumentCompleted = null;
            _setPositionAction = null;
        }

        public void UpdateNavigateURL()
        {
            var url = GetURLToNavigate();
            NavigateToUrl(url);
        }

        public void UpdateNavigationUsingJS(string jsScript, object[] args)
        {
            Browser.InvokeScript(jsScript, args);
        }

        private void NavigateToUrl(string urlString)
        {
            // With a null connection manager, CanBeRefreshed is false, so no navigation happens at
            // all. If DataContext is not the view model, this check is skipped.
            if (DataContext is InviteGuestIntroViewModel vm)
            {
                if (!vm.CanBeRefreshed) return;
            }

            if (Dispatcher.CurrentDispatcher.CheckAccess())
            {
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    Browser?.Navigate(urlString);
                });
                return;
            }

            Browser?.Navigate(urlString);
        }

        /// <summary>
        /// Picks the configured URL for the current cloud service. Unknown and any unlisted value
        /// fall back to the production URL.
        /// </summary>
        private Uri InviteGuestIntroUri
        {
            get
            {
                switch (Shared.Utils.GetFtmCloudServiceId())
                {
                    case FTM.Shared.Utils.FtmCloudServiceId.PreprodFamTree:
                        return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultInviteGuestIntroDevURL;
                    case FTM.Shared.Utils.FtmCloudServiceId.LTFamTree:
                        return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultInviteGuestIntroStageURL;
                    case FTM.Shared.Utils.FtmCloudServiceId.QAFamTree:
                        return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultInviteGuestIntroQaURL;
                    case FTM.Shared.Utils.FtmCloudServiceId.Production:
                        return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultInviteGuestIntroProdURL;
                    case FTM.Shared.Utils.FtmCloudServiceId.Unknown:
                    default:
                        return MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultInviteGuestIntroProdURL;
                }
            }
        }

        private void SetOwner()
        {
            var main = System.Windows.Application.Current?.MainWindow;
            // The window gets an owner and closes with the main WPF window only when that window
            // exists, is not this window and is visible. Otherwise it closes when the WinForms
            // application exits.
            if(main != null && main != this && main.IsVisible)
            {
                this.Owner = main;
                main.Closed += ForcedClose;
            }
            else
            {
                System.Windows.Forms.Application.ApplicationExit += ForcedClose;
            }
        }

        private void ForcedClose(object sender, EventArgs e)
        {
            // Window_Closing is detached first, so a forced close goes through without it.
            Closing -= Window_Closing;
            Close();
        }
        
        protected override void OnClosed(EventArgs e)
        { 
            if (Browser != null)
            {
               try
               {
                    Browser.ObjectForScripting = null;
                    Browser.DocumentCompleted -= Browser_DocumentCompleted;
                    Browser.Initialized -= Browser_Initialized;
                    Browser.Dispose();
               }
               catch { }
               // After this, Browser is null, so the later Browser?. calls in NavigateToUrl do
               // nothing.
               Browser = null;
            }
            base.OnClosed(e); 
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is InviteGuestIntroViewModel vm)
            {
                if (vm.CanBeRefreshed)
                {
                    NavigateToUrl(GetURLToNavigate());
                }
            }
        }

        private string GetURLToNavigate()
        {
            // The provider is called on every navigation, so it can return a different URL each
            // time.
            if(_getNavigationURL != null)
            {
                return _getNavigationURL();
            }

            return InviteGuestIntroUri.AbsoluteUri;
        }

        public string GetAppVersion()
        { 
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetToken() 
        {
            return string.Empty;
        }

        public void Cancel()
        {
            Close();
        }
    }
}
