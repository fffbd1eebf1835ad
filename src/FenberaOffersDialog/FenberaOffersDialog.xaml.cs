/*
 * Window that embeds a browser showing the offers page from the current location configuration. It
 * ties its lifetime to the WPF main window, or to the Windows Forms application when there is
 * none. A Learn More button opens a page-supplied http or https address externally, and closing
 * the window disposes the browser.
 */
using System;
using System.Diagnostics;
using System.Windows;
using FTM.UI.Common.CEF;
using InstallerLib;
using MyFamily.Shared.LocationConfiguration;
using FTM.Shared;
using EventArgs = System.EventArgs;
using WebBrowserDocumentCompletedEventArgs = System.Windows.Forms.WebBrowserDocumentCompletedEventArgs;
using WebBrowserNavigatingEventArgs = System.Windows.Forms.WebBrowserNavigatingEventArgs;

namespace FTM.UI.Common.FenberaOffersDialog;

/// <summary>
/// Interaction logic for FenberaOffersView.xaml
/// </summary>
public partial class FenberaOffersView : Window, IFenberaOffersWebView
{
    /// <summary>
    /// Set through SetLearnMoreUrl; it stays null until that is called, in which case Learn More
    /// does nothing.
    /// </summary>
    private string _learnMoreUrl;

    /// <summary>
    /// Closes this window when the Windows Forms host application exits.
    /// </summary>
    private void Application_ApplicationExit(object sender, EventArgs args)
    {
        Close();
    }

    private void MainWindow_Closed(object sender, EventArgs args)
    {
        Close();
    }

    public FenberaOffersView()
    {
        InitializeComponent();
        // The owner is set before the browser, so the close hooks are in place before any
        // navigation starts.
        SetOwner();
        SetBrowser();
    }

    private void SetBrowser()
    {
        Browser.IsWebBrowserContextMenuEnabled = true;
        Browser.IsRefreshOnKeyF5 = false;
        Browser.IsReloadContextMenuEnabled = false;
        Browser.IsViewSourceEnabled = false;
        Browser.IsContextMenuInEditFieldsOnly = true;
        // Registers this window as the browser's scripting object for the loaded page.
        Browser.ObjectForScripting = this;
        Browser.Initialized += Browser_Initialized;
    }

    private void Browser_Initialized(object sender, EventArgs e)
    {
        // Navigation waits for the browser's Initialized event; the Navigating handler is attached
        // only afterwards.
        TryNavigateToURL();
        Browser.Navigating += Browser_Navigating;
    }

    private void SetOwner()
    {
        if (Application.Current?.MainWindow != null)
        {
            Owner = Application.Current.MainWindow;
            // Closing the main window also closes this one.
            Application.Current.MainWindow.Closed += MainWindow_Closed;
        }
        else
        {
            System.Windows.Forms.Application.ApplicationExit += Application_ApplicationExit;
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            // Without a WPF main window, the first Windows Forms form becomes the native owner. A
            // null first form gives IntPtr.Zero, which means no owner.
            helper.Owner = System.Windows.Forms.Application.OpenForms[0]?.Handle ?? IntPtr.Zero;
        }
    }

    private void Cancel_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void LearnMore_OnClick(object sender, RoutedEventArgs e)
    {
        // Only an absolute http or https address is opened; any other value is silently ignored.
        if (!string.IsNullOrEmpty(_learnMoreUrl)
            && Uri.TryCreate(_learnMoreUrl, UriKind.Absolute, out var learnMoreUri)
            && (learnMoreUri.Scheme == Uri.UriSchemeHttp || learnMoreUri.Scheme == Uri.UriSchemeHttps))
        {
            Process.Start(learnMoreUri.AbsoluteUri);
        }
    }

    public void SetLearnMoreUrl(String url)
    {
        _learnMoreUrl = url;
    }
    /// <summary>
    /// Falls back from the saved LCID to the install entry's language code, then to 1033. Any
    /// exception, such as an unparsable code, leaves the result at -1, which the finally block
    /// replaces.
    /// </summary>
    private int GetApplicationCulture()
    {
        FTMInstallEntry entry = RegistryManager.Default.GetFTMInstallEntry(false);
        int cultureLCID = -1;

        try
        {
            cultureLCID = Settings.Default.LanguageLCID;
            if (cultureLCID == -1)
            {
                cultureLCID = Convert.ToInt32(entry.LanguageCode);
            }
        }
        catch { }
        
        finally
        {
            //Returns the value that works for English Us culture
            if (cultureLCID == -1)
            {
                cultureLCID = 1033;
            }
        }

        return cultureLCID;
    }

    private void TryNavigateToURL()
    {
        // The cast assumes the current provider implements ILocationSet.
        var url = ((ILocationSet)LocationProvider.Current).FenberaOffers.AbsoluteUri;
        // An empty address means no navigation takes place.
        if (!string.IsNullOrEmpty(url))
        {
            Browser.Navigate(url);
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        Browser?.Dispose();
        // Setting Browser to null after Dispose lets the null-conditional call above skip it if
        // OnClosed runs again.
        Browser = null;

        base.OnClosed(e);
    }

    private void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
    }
}
