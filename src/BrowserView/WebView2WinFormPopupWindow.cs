/*
 * Hosts a web page in a WinForms window that can also serve as the target when a page asks to open
 * a new window. When built from a new-window request, it holds the request's deferral, arguments
 * and environment, and takes the size and position the page asked for. On load it initializes its
 * browser control against that environment. When initialization completes, it hands its browser
 * core back to the request as the new window and completes the deferral. Further popups open the
 * same way, the caption follows the page title, and the window closes when the page asks.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common.BrowserView
{
    public class WebView2WinFormPopupWindow : Form
    {
        private System.ComponentModel.IContainer components;
        private WebView2WinForm webView2;

        public WebView2WinFormPopupWindow()
        {
            InitializeComponent();
            ShowInTaskbar = true;
            TopMost = false;

            // The null-conditional chain yields null when there is no context or main form, so
            // ownership is set only for a live, undisposed main form.
            if (FTMApplicationContext.Instance?.MainForm?.IsDisposed == false)
            {
                Owner = FTMApplicationContext.Instance.MainForm;
            }
        }

        public WebView2WinFormPopupWindow(CoreWebView2Deferral deferral, CoreWebView2NewWindowRequestedEventArgs args, CoreWebView2Environment env)
            : this()
        {
            // The deferral keeps the page's new-window request pending until this window's browser
            // core exists.
            Core2Deferral = deferral;
            NewWindowArgs = args;
            Core2Env = env;

            if (NewWindowArgs?.WindowFeatures?.HasSize == true)
            {
                // Sizes are applied only when the page requested them; otherwise the 800x450
                // designer size stays.
                this.Width = (int)NewWindowArgs.WindowFeatures.Width;
                this.Height = (int)NewWindowArgs.WindowFeatures.Height;
            }

            if (NewWindowArgs?.WindowFeatures?.HasPosition == true)
            {
                this.Left = (int)NewWindowArgs.WindowFeatures.Left;
                this.Top = (int)NewWindowArgs.WindowFeatures.Top;
            }
        }

        protected virtual CoreWebView2Deferral Core2Deferral { get; private set; }
        protected virtual CoreWebView2Environment Core2Env { get; private set; }
        protected virtual CoreWebView2NewWindowRequestedEventArgs NewWindowArgs { get; private set; }

        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The handler is attached before initialization starts so the completion event cannot
            // be missed.
            this.webView2.CoreWebView2InitializationCompleted += OnCoreWebView2InitializationCompleted;

            // The parameterless constructor leaves the environment null, so a default one is
            // created here.
            if (Core2Env == null)
            {
                // Create environment with default options
                Core2Env = await CoreWebView2Environment.CreateAsync();
            }

            await this.webView2.EnsureCoreWebView2Async(Core2Env);
        }

        private void OnCoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            try
            {
                if (Core2Deferral != null)
                {
                    // The new window is set only for request-driven windows. The deferral is
                    // completed in the finally block, so the opener is released even if this
                    // assignment or the subscriptions throw.
                    NewWindowArgs.NewWindow = this.webView2.CoreWebView2;
                }

                this.webView2.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
                this.webView2.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                this.webView2.CoreWebView2.WindowCloseRequested += CoreWebView2_WindowCloseRequested;
            }
            catch (Exception)
            {
                ;
            }
            finally
            {
                Core2Deferral?.Complete();
            }

        }

        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                // An empty title is skipped, keeping the previous caption.
                if (!string.IsNullOrEmpty(webView2?.CoreWebView2?.DocumentTitle))
                {
                    this.Text = webView2.CoreWebView2.DocumentTitle;
                }
            }
        }

        private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Marking the request handled and passing on its deferral and this environment lets
            // the child window answer the request once its own core is ready.
            e.Handled = true;
            var popupWindow = new WebView2WinFormPopupWindow(e.GetDeferral(), e, this.Core2Env);
            popupWindow.Show();
        }

        private void CoreWebView2_WindowCloseRequested(object sender, object e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The core stays null if initialization never finished, so the handlers are detached
            // only when it exists.
            if (webView2.CoreWebView2 != null)
            {
                webView2.CoreWebView2.NewWindowRequested -= OnNewWindowRequested;
                webView2.CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;
                webView2.CoreWebView2.WindowCloseRequested -= CoreWebView2_WindowCloseRequested;
            }

        }

        /// <summary>
        /// Disposes of the components used by the form.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the component's visual appearance, including setting up
        /// controls, configuring their properties, and adding them to the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.webView2 = new WebView2WinForm();
            ((System.ComponentModel.ISupportInitialize)(this.webView2)).BeginInit();
            this.SuspendLayout();
            // 
            // webView2
            // 
            this.webView2.AllowExternalDrop = true;
            this.webView2.CreationProperties = null;
            this.webView2.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView2.Location = new System.Drawing.Point(0, 0);
            this.webView2.Name = "webView2";
            this.webView2.Size = new System.Drawing.Size(800, 450);
            this.webView2.TabIndex = 0;
            this.webView2.ZoomFactor = 1D;
            // 
            // WebView2WinFormPopupWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.webView2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Name = "WebView2WinFormPopupWindow";
            this.ShowIcon = false;
            this.Text = "";
            this.TopMost = false;
            ((System.ComponentModel.ISupportInitialize)(this.webView2)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
