/*
 * Hosts an embedded CEF browser window for tree sharing. The constructor creates the view model,
 * builds the XAML, configures the browser and hooks the view model's script requests. Once the
 * browser control is initialized, it loads the view model's URL. The view model serves as both the
 * DataContext and the page's scripting object, and the window forwards script requests it raises
 * to the browser.
 */
using FTM.UI.Common.ClosableBase;
using FTM.UI.Properties;
using FTM.UI.WindowCustomizer;
using Microsoft.Practices.CompositeUI;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using FTM.Shared;
using FTM.UI.Common.CEF;
using FTM.UI.Common.FtmMemories;
using Point = System.Windows.Point;
using Cursors = System.Windows.Input.Cursors;

namespace FTM.UI.Common.TreeVaulTreeSharingDialog
{
    /// <summary>
    /// Interaction logic for TreeVaultTreeSharingDialog.xaml
    /// </summary>
    public partial class TreeVaultTreeSharingDialog : CloseableWindow
    {

        public TreeVaultTreeSharingViewModel ViewModel
        {
            get { return DataContext as TreeVaultTreeSharingViewModel; }
        }


        /// <summary>
        /// DataContext must be set first. ConfigureBrowser and the event hookup read it through
        /// ViewModel, which would otherwise be null.
        /// </summary>
        public TreeVaultTreeSharingDialog(WorkItem workItem)
        {
            DataContext = new TreeVaultTreeSharingViewModel(workItem);
            InitializeComponent();
            ConfigureBrowser();
            WindowHelper.SetOwner(this, FTMApplicationContext.Instance.MainForm);
            ViewModel.InvokeScriptReqested += ViewModel_InvokeScriptReqested;
        }

        /// <summary>
        /// The null check drops the request when there is no browser.
        /// </summary>
        private void ViewModel_InvokeScriptReqested(object sender, InvokeScriptEventArgs e)
        {
            Browser?.InvokeScript(e.ScriptName, e.Arguments);
        }

        private void ConfigureBrowser()
        {
            this.Browser.IsWebBrowserContextMenuEnabled = true;
            this.Browser.IsRefreshOnKeyF5 = false;
            this.Browser.AllowZoom = false;
            this.Browser.IsReloadContextMenuEnabled = false;
            this.Browser.IsViewSourceEnabled = false;
            this.Browser.IsContextMenuInEditFieldsOnly = true;

            Browser.ObjectForScripting = ViewModel;
            Browser.IsOpenPopupInExternalBrowser = true;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.DisableMaximize(this);
            WindowHelper.DisableMinimize(this);
            WindowHelper.HideIcon(this);
        }

        private void CEFWPFWebBrowser_Initialized(object sender, EventArgs e)
        {
            CEFWPFWebBrowser browser = sender as CEFWPFWebBrowser;
            // Navigation waits until the control reports itself initialized; otherwise this
            // handler does nothing.
            if (browser.IsInitialized)
                browser.Navigate(ViewModel.Url.AbsoluteUri);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Escape)
            {
                this.Close();
                // Marking the key handled stops Escape from reaching other handlers once the
                // window closes.
                e.Handled = true;
            }
                
        }



    }
}
