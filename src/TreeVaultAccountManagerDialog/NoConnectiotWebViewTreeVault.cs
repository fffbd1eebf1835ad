/*
 * Shows which kind of missing connection a web view is facing and offers a link to help. A single
 * dependency property holds the connection state, which defaults to Offline. Three read-only flags
 * are computed from that state and announced through INotifyPropertyChanged each time the property
 * changes, so bindings to the flags refresh. A command opens the assistance page in the external
 * browser.
 */
using FTM.Shared;
using MyFamily.Shared.LocationConfiguration;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    public partial class NoConnectiotWebViewTreeVault : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public NoConnectiotWebViewTreeVault()
        {
            InitializeComponent();
            // The command is created here, but its public setter lets other code replace it.
            OpenSupportLink = new RelayCommand(OnOpenSupportLink);
        }

        public NoConnectionTreeVaultState NoConnectionTreeVaultState
        {
            get { return (NoConnectionTreeVaultState)this.GetValue(NoConnectionTreeVaultStateProperty); }
            set { this.SetValue(NoConnectionTreeVaultStateProperty, value); }
        }

        /// <summary>
        /// The change callback runs only when the value actually changes, so the default Offline
        /// raises no notifications; the flags are computed on read, so they are correct from the
        /// start anyway.
        /// </summary>
        public static readonly DependencyProperty NoConnectionTreeVaultStateProperty = DependencyProperty.Register("NoConnectionTreeVaultState", typeof(NoConnectionTreeVaultState), typeof(NoConnectiotWebViewTreeVault), new PropertyMetadata(NoConnectionTreeVaultState.Offline, ConnectionStateChanged));

        /// <summary>
        /// The cast is null-conditional, so a sender of any other type is ignored.
        /// </summary>
        private static void ConnectionStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NoConnectiotWebViewTreeVault)?.UpdateConnectionStateProperties();
        }

        /// <summary>
        /// Computed on each read rather than stored, so it can only go stale for bindings, which is
        /// why changes are announced.
        /// </summary>
        public bool IsNoConnection
        {
            get { return NoConnectionTreeVaultState == NoConnectionTreeVaultState.Offline; }
        }

        public bool IsOnlineNoInternet
        {
            get { return NoConnectionTreeVaultState == NoConnectionTreeVaultState.OnlineNoInternet; }
        }

        public bool IsServerUnavailable
        {
            get { return NoConnectionTreeVaultState == NoConnectionTreeVaultState.ServiceUnavailable; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All three flags are raised together because one state change can turn one flag off and
        /// another on.
        /// </summary>
        private void UpdateConnectionStateProperties()
        {
            NotifyPropertyChanged("IsNoConnection");
            NotifyPropertyChanged("IsOnlineNoInternet");
            NotifyPropertyChanged("IsServerUnavailable");
        }

        private void NotifyPropertyChanged(String PropertyName)
        {
            // With no subscribers there is nothing to notify.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyName));
            }
        }

        public ICommand OpenSupportLink { get; set; }
        private void OnOpenSupportLink()
        {
            // Takes the absolute URI string from the current location provider each time the
            // command runs.
            FTM.Shared.Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultAssistanceURL.AbsoluteUri);
        }
    }
}
