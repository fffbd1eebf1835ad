/*
 * Hosts a browser control behind the IBrowserView interface, with a wait overlay that covers the
 * browser while pages load. Interface calls that arrive on other threads are queued to the UI
 * thread with BeginInvoke, so they return before the work is done. Navigation events are forwarded
 * to empty virtual hooks for subclasses. Setting a disconnected state writes an embedded MHT page
 * to the temp folder and shows it. The control is COM-visible and set as the page's scripting
 * object, so page script can call into it.
 */
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using FTM.Shared.Controls;
using FTM.Connectivity;
using System.Runtime.InteropServices;
using FTM.Services;

namespace FTM.UI.Common
{
   [SmartPart]
   [ToolboxItem(false)]
   [ComVisible(true)]
   [ComDefaultInterface(typeof(IBrowserView))]
   public class IEBrowserView : UserControl, IBrowserView
   {
      public IEBrowserView()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Marking the error handled suppresses the browser's own script error reporting.
      /// </summary>
      private void Window_Error(object sender, HtmlElementErrorEventArgs e)
      {
         e.Handled = true;
      }

      protected override void OnLoad(EventArgs e)
      {
         // The control is assigned only when no scripting object is set, so one set earlier is
         // kept.
         if (webBrowser1.ObjectForScripting == null)
         {
            webBrowser1.ObjectForScripting = this;
         }
      }

      #region IBrowserView Members

      private WorkItem _workItem;
      [Dependency]
      public WorkItem WorkItem
      {
         get { return _workItem; }
         set { _workItem = value; }
      }

      void IBrowserView.Register()
      {
         // Commands are looked up by name on the injected WorkItem, so WorkItem must be set
         // through the Dependency attribute before these methods are called.
         WorkItem.Commands["Registration"].Execute();
      }

      void IBrowserView.Logout()
      {
         WorkItem.Commands["Logout"].Execute();
      }

      void IBrowserView.Login()
      {
         WebServiceProxies.FTMSecurity.Login(false);
      }

      void IBrowserView.Browse(string url)
      {
         Uri uri;
         // Only absolute http and https URLs are started through the shell, outside this control;
         // anything else is ignored without an error.
         if (!Uri.TryCreate(url, UriKind.Absolute, out uri) ||
             (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
         {
            return;
         }
         System.Diagnostics.Process.Start(uri.AbsoluteUri);
      }

      void IBrowserView.Browse(Endpoint ep)
      {
         // This calls the public Browse(Endpoint), which does its own thread marshalling.
         Browse(ep);
      }

      FTM.Connectivity.ConnectionState IBrowserView.ConnectionState
      {
         set
         {
            // Forwarding to the virtual property lets a subclass override apply to interface
            // callers as well.
            ConnectionState = value;
         }
      }

      void IBrowserView.Navigate(string url)
      {
         if (InvokeRequired)
         {
            // BeginInvoke queues the call and returns at once, so the navigation has not started
            // when Navigate returns.
            BeginInvoke(new Action<string>(InnerNavigate), new object[] { url });
            return;
         }
         InnerNavigate(url);
      }

      void IBrowserView.Wait(bool enabled)
      {
         Wait(enabled);
      }

      #endregion

      private void InnerNavigate(string url)
      {
         webBrowser1.Navigate(url);
      }

      /// <summary>
      /// Serializes writes of the temp NoConnection file when this instance's ConnectionState is
      /// set from several threads.
      /// </summary>
      private readonly object _syncObj = new object();

      public virtual void Wait(bool enabled)
      {
         if (InvokeRequired)
         {
            BeginInvoke(new Action<bool>(InnerWait), new object[] { enabled });
            return;
         }
         InnerWait(enabled);
      }

      private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
      {
         OnNavigating(e);
      }

      private void webBrowser1_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
      {
         // The overlay shows only while a known maximum has not been reached: 40 of 100 shows it,
         // while 100 of 100 or a maximum of 0 hides it.
         Wait((e.MaximumProgress != 0) && (e.MaximumProgress > e.CurrentProgress));
      }

      private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
      {
         OnDocumentCompleted(e);
      }

      protected virtual void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e) {}

      protected virtual void OnNavigating(WebBrowserNavigatingEventArgs e) {}

      private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
      {
         OnNavigated(e);
      }

      protected virtual void OnNavigated(WebBrowserNavigatedEventArgs e) {}

      public void InnerWait(bool enabled)
      {
         // The z-order changes together with visibility, so the overlay sits above the browser
         // while waiting and below it otherwise.
         if (enabled)
            ctlWait.BringToFront();
         else
            ctlWait.SendToBack();
         ctlWait.Visible = enabled;
         webBrowser1.Visible = !enabled;
      }


      public MyWebBrowser Browser
      {
         get { return webBrowser1; }
      }

      public void Browse(Endpoint ep)
      {
         if (InvokeRequired)
         {
            BeginInvoke(new Action<Endpoint>(InnerBrowse), new object[] { ep });
            return;
         }
         InnerBrowse(ep);
      }

      private void InnerBrowse(Endpoint ep)
      {
         webBrowser1.Focus();
         // Post data is sent only for a POST that carries data; any other endpoint is opened as a
         // plain navigation to its location.
         if ((ep.Method == "POST") && (ep.Data != null))
            webBrowser1.Navigate(ep.Location, null, ep.Data, null);
         else
            webBrowser1.Navigate(ep.Location);
      }

      public virtual ConnectionState ConnectionState
      {
         set
         {
            // Other states do nothing, so reconnecting leaves the offline page showing until
            // something else navigates.
            if (value == ConnectionState.Disconnected)
            {
               Stream stream = new MemoryStream(GlobalResources.NoConnection);
               var filePath = FileUtils.TempDirectory;

               filePath = Path.Combine(filePath, "NoConnection.mht");

               lock (_syncObj)
               {
                  using (var sr = new StreamReader(stream))
                  {
                     // An IOException is retried after a one-second pause, up to three times; the
                     // fourth failure is rethrown, so there are four attempts in all.
                     int count = 0;
                     bool isExceptionHandled = false;
                     while (isExceptionHandled == false)
                     {
                        try
                        {
                           using (var sw = new StreamWriter(filePath))
                           {
                              var eoMHTMLDocument = sr.ReadToEnd();
                              sw.Write(eoMHTMLDocument);
                           }
                           isExceptionHandled = true;
                        }
                        catch (IOException)
                        {
                           if (count == 3)
                           {
                              throw;
                           }
                           count++;
                           Thread.Sleep(1000);
                           isExceptionHandled = false;
                        }
                     }
                  }
               }
               // The navigation happens after the lock is released, so the browser reads the file
               // once it has been fully written.
               webBrowser1.Navigate(filePath);
            }
         }
      }

      private System.ComponentModel.IContainer components;
      private MyWebBrowser webBrowser1;
      private FTM.Shared.Controls.WaitControl ctlWait;

      /// <summary>
      /// The browser is added to Controls before the wait control, so it starts in front; InnerWait
      /// changes the z-order later.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IEBrowserView));
         this.webBrowser1 = new FTM.UI.Common.MyWebBrowser();
         this.ctlWait = new FTM.Shared.Controls.WaitControl();
         this.SuspendLayout();
         // 
         // webBrowser1
         // 
         resources.ApplyResources(this.webBrowser1, "webBrowser1");
         this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
         this.webBrowser1.Name = "webBrowser1";
         this.webBrowser1.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowser1_Navigated);
         this.webBrowser1.ProgressChanged += new System.Windows.Forms.WebBrowserProgressChangedEventHandler(this.webBrowser1_ProgressChanged);
         this.webBrowser1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser1_Navigating);
         this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
         // 
         // ctlWait
         // 
         this.ctlWait.AutoValidate = AutoValidate.Disable;
         this.ctlWait.BackColor = System.Drawing.Color.Transparent;
         this.ctlWait.CausesValidation = false;
         resources.ApplyResources(this.ctlWait, "ctlWait");
         this.ctlWait.MinimumSize = new System.Drawing.Size(20, 20);
         this.ctlWait.Name = "ctlWait";
         // 
         // IEBrowserView
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.webBrowser1);
         this.Controls.Add(this.ctlWait);
         this.Name = "IEBrowserView";
         this.ResumeLayout(false);

      }

      #region IBrowserView Members


      FTM.Shared.IMyWebBrowser IBrowserView.Browser
      {
         get
         {
            return webBrowser1;
         }
      }
      #endregion

      #region Methods
      /// <summary>
      /// components is disposed only when it was created, and only for an explicit dispose.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }
      #endregion
   }
}
