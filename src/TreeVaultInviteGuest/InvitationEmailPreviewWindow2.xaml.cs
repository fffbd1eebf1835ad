/*
 * Shows an HTML preview in the hosted Browser control. The constructor binds HtmlSource to a
 * caller-given path on the DataContext and configures the browser. HTML is pushed to the browser
 * once when the browser finishes initializing, and again on each HtmlSource change after that,
 * with HtmlSourceLoaded marking each completed load. Closing detaches the window from the browser
 * and disposes it.
 */
using FTM.Shared;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using FTM.UI.WindowCustomizer;
using System;
using System.Windows;
using System.Windows.Data;
using Microsoft.Web.WebView2.Core;
using System.Windows.Controls;
using static FTM.Shared.Utils;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    /// <summary>
    /// Interaction logic for InvitationEmailPreviewWindow2.xaml
    /// </summary>
    public partial class InvitationEmailPreviewWindow2 : Window
    {
        public InvitationEmailPreviewWindow2(string dataContextPathToHTML)
        {
            this.InitializeComponent();
            // The binding is set before SetBrowser, so an early value can arrive while the browser
            // is not yet initialized. ReloadHTMLSource then skips it, and Browser_Initialized
            // loads it later.
            this.SetBinding(HtmlSourceProperty, new Binding(dataContextPathToHTML));
            this.SetBrowser();
        }

        /// <summary>
        /// Defaults to an empty string, and every change calls ReloadHTMLSource on the owning
        /// window.
        /// </summary>
        public static readonly DependencyProperty HtmlSourceProperty = DependencyProperty
            .Register("HtmlSource", typeof(string), typeof(InvitationEmailPreviewWindow2),
            new PropertyMetadata(string.Empty, OnHtmlSourceChanged));
        public string HtmlSource
        {
            get { return (string)GetValue(HtmlSourceProperty); }
            set { SetValue(HtmlSourceProperty, value); }
        }

        public static readonly DependencyProperty HtmlSourceLoadedProperty = DependencyProperty.Register("HtmlSourceLoaded", typeof(bool),
            typeof(InvitationEmailPreviewWindow2), new PropertyMetadata(false));

        private static void OnHtmlSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as InvitationEmailPreviewWindow2)?.ReloadHTMLSource();
        }

        /// <summary>
        /// Clears the scripting object and the Initialized handler before disposing the browser,
        /// dropping both of the browser's links back to this window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Browser.ObjectForScripting = null;
            Browser.Initialized -= this.Browser_Initialized;
            Browser.Dispose();

            base.OnClosed(e);
        }

        public bool HtmlSourceLoaded
        {
            get { return (bool)GetValue(HtmlSourceLoadedProperty); }
            set { SetValue(HtmlSourceLoadedProperty, value); }
        }

        private void SetBrowser()
        {
            Browser.AllowDrop = false;
            Browser.AllowWebBrowserDrop = false;
            Browser.IsWebBrowserContextMenuEnabled = true;
            Browser.IsRefreshOnKeyF5 = false;
            Browser.AllowZoom = false;
            Browser.IsReloadContextMenuEnabled = false;
            Browser.IsViewSourceEnabled = false;
            Browser.IsContextMenuInEditFieldsOnly = true;
            // IMPORTANT - expose the current object to JavaScript
            Browser.ObjectForScripting = this;
            // has to do w/ links with this attribute "target = _blank"
            Browser.IsOpenPopupInExternalBrowser = true;
            Browser.Initialized += this.Browser_Initialized;
        }

        private void Browser_Initialized(object sender, EventArgs e)
        {
            // Unsubscribes first so that this initial load happens only once. Empty or null HTML
            // is not loaded, and HtmlSourceLoaded then stays false.
            this.Browser.Initialized -= this.Browser_Initialized;
            if (!string.IsNullOrEmpty(HtmlSource))
            {
                Browser.LoadHTMLToBrowser(HtmlSource, string.Empty);
                HtmlSourceLoaded = true;
            }
        }

        private void ReloadHTMLSource()
        {
            if (Browser.IsInitialized)
            {
                // HtmlSourceLoaded is false only while LoadHTMLToBrowser runs. A null HtmlSource
                // is loaded as an empty string.
                this.HtmlSourceLoaded = false;
                Browser.LoadHTMLToBrowser(this.HtmlSource ?? string.Empty, string.Empty);
                this.HtmlSourceLoaded = true;
            }
        }
    }
}
