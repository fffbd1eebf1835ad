/*
 * Shows a modal sign-in dialog whose view model waits for an OAuth redirect. Once loaded, it
 * starts the listener. A close request from the model becomes the DialogResult, and on close the
 * listener is disposed and the handler detached.
 */
using FTM.UI.WindowCustomizer;
using System;
using System.Windows;

namespace FTM.UI.Common.OAuthDialog
{
    public partial class OAuthDialog : Window
    {
        public OAuthDialog()
        {
            InitializeComponent();

            Loaded += OAuthDialog_Loaded;
            Closed += OAuthDialog_Closed;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The icon is hidden after the native window has been created.
            this.HideIcon();
        }

        private void OAuthDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is OAuthViewModel vm)
            {
                vm.CloseRequest += Vm_CloseRequest;
                vm.InitializeListenerAndProcessAuth();
            }
        }

        private void Vm_CloseRequest(object sender, bool e)
        {
            // Setting DialogResult ends the ShowDialog call, true on success and false on cancel.
            DialogResult = e;
        }

        private void OAuthDialog_Closed(object sender, EventArgs e)
        {
            if (DataContext is OAuthViewModel vm)
            {
                vm.DisposeListener();
                vm.CloseRequest -= Vm_CloseRequest;
            }
        }
    }
}
