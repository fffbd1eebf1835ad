/*
 * Window for requesting a password reset by account ID. Closing it cancels any pending request of
 * its EnterTreeVaultIDVM; with any other DataContext, closing does nothing extra.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.EnterTreeVaultIDDialog
{
    using System.Windows;

    public partial class EnterTreeVaultIDDlg : Window
    {
        public EnterTreeVaultIDDlg()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!(this.DataContext is EnterTreeVaultIDVM vm))
            {
                return;
            }

            vm.CancelOperations();
        }
    }
}
