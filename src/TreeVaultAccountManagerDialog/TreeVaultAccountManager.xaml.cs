/*
 * Hosts a browser control for managing a TreeVault account in a closable window. Each constructor
 * builds the view model its own way: from a work item with a view kind and optional email, from a
 * known URL, or later from a task that yields a URL. On initialization and on some system
 * preference changes, the window reads the Windows text scale factor from the registry and sets
 * the browser zoom to its inverse, so enlarged text does not also enlarge page content. On close
 * it unsubscribes from system events and disposes the browser. Pressing Escape closes the window.
 */
using Microsoft.Practices.CompositeUI;
using System;
using System.Windows;
using System.Windows.Input;
using FTM.Shared;
using FTM.UI.Common.ClosableBase;
using FTM.Connectivity;
using System.Threading.Tasks;
using InstallerLib;
using Microsoft.Win32;

namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    public partial class TreeVaultAccountManager
    {
        public TreeVaultAccountManager(WorkItem workItem, TreeVaultManagerView treeVaultManagerView = TreeVaultManagerView.Account, string email = null)
        {
            InitializeComponent();

            // The NextOfKin view changes the title and also sets the browser to ignore aborted
            // connections.
            if (treeVaultManagerView == TreeVaultManagerView.NextOfKin)
            {
                this.Title = GlobalStrings.TreeVaultAccountManagerNOKTitle;
            }

            InitializeCloseable(false);

            if (treeVaultManagerView == TreeVaultManagerView.NextOfKin)
            {
                Browser.IgnoreConnectAborted = true;
            }

            Browser.IsWebBrowserContextMenuEnabled = true;
            Browser.AllowZoom = false;

            // The view model is given the browser control itself, not just a URL.
            this.DataContext = new TreeVaultAccountManagerViewModel(Browser, workItem, treeVaultManagerView, email);
        }

        public TreeVaultAccountManager(Uri url, IConnectionManager connectionManager)
        {
            InitializeComponent();
            InitializeCloseable(false);
            this.DataContext = new TreeVaultAccountManagerViewModel(Browser, url, connectionManager);
        }

        public TreeVaultAccountManager(Task<string> receiveUrlTask, IConnectionManager connectionManager)
        {
            InitializeComponent();
            InitializeCloseable(false);
            // Not awaited, so the constructor returns at once and DataContext stays unset until
            // the URL arrives.
            WaitAndSetUrl(receiveUrlTask, connectionManager);
        }

        protected override void OnInitialized(EventArgs e)
        {
            CheckTextScaleFactor();

            // SystemEvents is static and holds this handler, and with it the window, until it is
            // removed in OnClosed.
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += new Microsoft.Win32.UserPreferenceChangedEventHandler(SystemEvents_UserPreferenceChanged);
            
            base.OnInitialized(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // A new delegate instance still removes the handler, because delegates compare equal
            // by target and method.
            Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler(SystemEvents_UserPreferenceChanged);

            Browser?.Dispose();
            // Setting Browser to null is how WaitAndSetUrl tells that the window has closed.
            Browser = null;
            
            base.OnClosed(e);
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            // Only these three categories trigger a recheck; all other preference changes are
            // ignored.
            switch (e.Category)
            {
                case UserPreferenceCategory.Accessibility:
                case UserPreferenceCategory.General:
                case UserPreferenceCategory.Window:
                    CheckTextScaleFactor();
                    break;
            }
        }

        /// <summary>
        /// Worked example: a TextScaleFactor of 125 gives 100/125 = 0.8, so the zoom is 0.8; 150
        /// gives 0.666…, which truncates to 0.66. A missing value, a non-int value or a value of
        /// zero or less leaves the zoom unchanged, and so does the value already applied. Any
        /// exception, including one after close when Browser is null, is swallowed.
        /// </summary>
        void CheckTextScaleFactor()
        {
            try
            {
                IRegistryAccess RegistryAccess = InstallerLib.RegistryAccessHelper.CreateInstance();
                RegistryAccess.OpenSubkey(RegistryHive.CurrentUser, RegistryView.Default, @"Software\Microsoft\Accessibility");

                int newTextScaleFactorValue;
                object textScaleFactorObject = RegistryAccess.GetKeyValue("TextScaleFactor");

                if (textScaleFactorObject is int)
                {
                    newTextScaleFactorValue = (int)textScaleFactorObject;
                    if (newTextScaleFactorValue != _textScaleFactor && newTextScaleFactorValue > 0)
                    {
                        double factor = 100.0 / newTextScaleFactorValue;
                        Browser.ZoomFactor = Math.Floor(100 * factor) / 100.0; // truncate to two decimal places
                        _textScaleFactor = newTextScaleFactorValue;
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The last scale applied, in percent; it starts at 100, so the default Windows scale never
        /// sets a zoom.
        /// </summary>
        int _textScaleFactor = 100;

        /// <summary>
        /// Because the method is async void, no caller can observe its exceptions, so it catches
        /// them all. A faulted or cancelled task leaves DataContext unset, and the finally block
        /// restores the cursor whatever happens.
        /// </summary>
        private async void WaitAndSetUrl(Task<string> receiveUrlTask, IConnectionManager connectionManager)
        {
            var prevCursor = this.Cursor;

            try
            {
                this.Cursor = Cursors.Wait;

                // The view model is set only for an absolute URL while the window is still open.
                // If the window closed first, nothing is set.
                if (Uri.TryCreate(await receiveUrlTask, UriKind.Absolute, out var url) && Browser != null)
                {
                    this.DataContext = new TreeVaultAccountManagerViewModel(Browser, url, connectionManager);
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                this.Cursor = prevCursor;
            }
        }
    }
}
