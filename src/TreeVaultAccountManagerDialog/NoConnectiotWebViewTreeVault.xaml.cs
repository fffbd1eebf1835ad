/*
 * Shows a no-connection page for the tree vault and exposes the connection state as a dependency
 * property, from which three read-only flags are computed for bindings. Setting that property runs
 * a static callback that raises PropertyChanged for all three flags, because they have no setters
 * of their own to notify. The support-link command opens the assistance URL given by the current
 * location provider in a browser.
 */
namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    using MyFamily.Shared.LocationConfiguration;
    using FTM.Shared;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for NoConnectiotWebViewTreeVault.xaml
    /// </summary>
    public partial class NoConnectiotWebViewTreeVault : UserControl, INotifyPropertyChanged
    {
        public NoConnectiotWebViewTreeVault()
        {
            InitializeComponent();
            OpenSupportLink = new RelayCommand(OnOpenSupportLink);
        }

        public NoConnectionTreeVaultState NoConnectionTreeVaultState
        {
            get { return (NoConnectionTreeVaultState)GetValue(NoConnectionTreeVaultStateProperty); }
            set { SetValue(NoConnectionTreeVaultStateProperty, value); }
        }
        /// <summary>
        /// The default is Offline, so IsNoConnection reads true until the state is set. The
        /// callback runs only when the effective value changes, so assigning the same state again
        /// raises no notifications.
        /// </summary>
        public static readonly DependencyProperty NoConnectionTreeVaultStateProperty =
            DependencyProperty.Register("NoConnectionTreeVaultState", typeof(NoConnectionTreeVaultState), typeof(NoConnectiotWebViewTreeVault), new PropertyMetadata(NoConnectionTreeVaultState.Offline, ConnectionStateChanged));

        /// <summary>
        /// The "as" cast with "?." makes the callback do nothing when the owner is not this control
        /// type.
        /// </summary>
        private static void ConnectionStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NoConnectiotWebViewTreeVault)?.UpdateConnectionStateProperties();
        }

        public bool IsNoConnection { get { return NoConnectionTreeVaultState == NoConnectionTreeVaultState.Offline; } }
        public bool IsOnlineNoInternet { get { return NoConnectionTreeVaultState == NoConnectionTreeVaultState.OnlineNoInternet; } }
        public bool IsServerUnavailable { get { return NoConnectionTreeVaultState == NoConnectionTreeVaultState.ServiceUnavailable; } }

        public event PropertyChangedEventHandler PropertyChanged;

        // Binding notification
        private void UpdateConnectionStateProperties()
        {
            // This is the only place bindings learn that the flags changed, so any new flag
            // derived from the state must be added here too.
            NotifyPropertyChanged("IsNoConnection");
            NotifyPropertyChanged("IsOnlineNoInternet");
            NotifyPropertyChanged("IsServerUnavailable");
        }
        private void NotifyPropertyChanged(String PropertyName)
        {
            // The handler is null when nothing has subscribed, so the check avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        public ICommand OpenSupportLink { get; set; }

        private void OnOpenSupportLink()
        {
            Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceURL.AbsoluteUri);
        }
    }
}
