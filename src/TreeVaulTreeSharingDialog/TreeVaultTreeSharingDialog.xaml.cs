/*
 * Hosts a web page in a modal WPF window and links it to a view model in both directions. The
 * constructor sets the view model as DataContext, builds the XAML, and then hands that same view
 * model to page script as its scripting object. It also subscribes to the view model's script
 * event so the view model can call back into the page. Navigation starts once the browser control
 * reports that it is initialized. Closing the window detaches the scripting object and disposes
 * the browser host.
 */
using FTM.Shared;
using FTM.UI.Common.ClosableBase;
using FTM.UI.WindowCustomizer;
using Microsoft.Practices.CompositeUI;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace FTM.UI.Common.TreeVaulTreeSharingDialog
{
    /// <summary>
    /// Interaction logic for TreeVaultTreeSharingDialog.xaml
    /// </summary>
    public partial class TreeVaultTreeSharingDialog : CloseableWindow
    {
        public TreeVaultTreeSharingDialog(WorkItem workItem)
        {
            // This must come before ConfigureBrowser, which reads ViewModel from DataContext; set
            // later, ObjectForScripting would be null.
            DataContext = new TreeVaultTreeSharingViewModel(workItem);

            InitializeComponent();

            ConfigureBrowser();

            WindowHelper.SetOwner(this, FTMApplicationContext.Instance.MainForm);
            ViewModel.InvokeScriptReqested += this.ViewModel_InvokeScriptReqested;
        }

        /// <summary>
        /// Yields null if DataContext holds any other type.
        /// </summary>
        public TreeVaultTreeSharingViewModel ViewModel => DataContext as TreeVaultTreeSharingViewModel;

        protected override void OnClosed(EventArgs e)
        {
            // The page's scripting object is detached before the native host is disposed, and
            // base.OnClosed runs last.
            Browser.ObjectForScripting = null;
            ((HwndHost)Browser).Dispose();
            base.OnClosed(e);
        }

        private void ViewModel_InvokeScriptReqested(object sender, InvokeScriptEventArgs e)
        {
            // Passes the script name and arguments to the page; the null-conditional skips the
            // call when Browser is null.
            Browser?.InvokeScript(e.ScriptName, e.Arguments);
        }

        private void ConfigureBrowser()
        {
            Browser.IsWebBrowserContextMenuEnabled = true;
            Browser.AllowZoom = false;
            Browser.ObjectForScripting = this.ViewModel;
            Browser.IsOpenPopupInExternalBrowser = true;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs after the native window handle exists, so the window styles can be changed
            // here.
            WindowHelper.DisableMaximize(this);
            WindowHelper.DisableMinimize(this);
            WindowHelper.HideIcon(this);
        }

        private void CEFWPFWebBrowser_Initialized(object sender, EventArgs e)
        {
            var browser = sender as WebView2WPF;
            // Navigates only when initialized, to the address the view model's Url chooses.
            if (browser.IsInitialized)
            {
                browser.Navigate(this.ViewModel.Url.AbsoluteUri);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // PreviewKeyDown tunnels from the window down, so marking Escape handled stops it from
            // reaching child controls after the window closes.
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        }
    }
}
