/*
 * A closable window hosts a browser control, and a view model drives the tree vault account pages
 * shown in that browser. One constructor sets the browser's context menu, zoom, F5 and view-source
 * options and, for the next-of-kin view, a different title. The other constructor builds the view
 * model from a URL and a connection manager and leaves the browser options unchanged. Closing the
 * window disposes the browser, and pressing Escape closes it.
 */
namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    using FTM.UI.Common.ClosableBase;
    using Microsoft.Practices.CompositeUI;
    using FTM.Connectivity;
    using FTM.Shared;
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for TreeVaultAccountManager.xaml
    /// </summary>
    public partial class TreeVaultAccountManager : CloseableWindow
    {
        public TreeVaultAccountManager(WorkItem workItem, TreeVaultManagerView treeVaultManagerView = TreeVaultManagerView.Account, string email = null)
        {
            InitializeComponent();
            // Only NextOfKin replaces the title; the other views keep the title set in XAML.
            if (treeVaultManagerView == TreeVaultManagerView.NextOfKin)
            {
                this.Title = GlobalStrings.TreeVaultAccountManagerNOKTitle;
            }
            InitializeCloseable(false);
            Browser.IsWebBrowserContextMenuEnabled = true;
            Browser.IsRefreshOnKeyF5 = false;
            Browser.AllowZoom = false;
            Browser.IsReloadContextMenuEnabled = false;
            Browser.IsViewSourceEnabled = false;
            Browser.IsContextMenuInEditFieldsOnly = true;
            // The view model is created after the browser options are set, so it receives an
            // already configured browser.
            DataContext = new TreeVaultAccountManagerViewModel(Browser, workItem, treeVaultManagerView, email);
        }

        public TreeVaultAccountManager(Uri url, IConnectionManager connectionManager)
        {
            InitializeComponent();
            InitializeCloseable(false);
            DataContext = new TreeVaultAccountManagerViewModel(Browser, url, connectionManager);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The browser is disposed and cleared before the base close logic runs; "?." covers
            // the case where it is already null.
            Browser?.Dispose();
            Browser = null;
            base.OnClosed(e);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels, so the window sees Escape before the focused browser can
            // handle it.
            if (e.Key == Key.Escape)
                Close();
        }
    }
}
