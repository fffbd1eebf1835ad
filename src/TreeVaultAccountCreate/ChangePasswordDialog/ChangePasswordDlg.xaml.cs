/*
 * Password-change window whose closing cancels any pending service call of its ChangePasswordVM.
 * With any other DataContext, closing does nothing extra.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate.ChangePasswordDialog
{
    using System.Windows;

    public partial class ChangePasswordDlg : Window
	{
		public ChangePasswordDlg()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!(this.DataContext is ChangePasswordVM vm))
            {
                return;
            }

            vm.CancelOperations();
        }
    }
}
