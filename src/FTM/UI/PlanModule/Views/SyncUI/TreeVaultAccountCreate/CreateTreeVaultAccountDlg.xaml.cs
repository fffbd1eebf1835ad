/*
 * Code-behind of the account window: while its view model reports a step in progress, closing is
 * refused, so the window stays open during an awaited call.
 */
using System.ComponentModel;
using System.Windows;

namespace FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate
{
    /// <summary>
    /// Interaction logic for CreateTreeVaultAccountDlg.xaml
    /// </summary>
    public partial class CreateTreeVaultAccountDlg : Window
    {
        public CreateTreeVaultAccountDlg()
        {
            InitializeComponent();
        }

        private void this_Closing(object sender, CancelEventArgs e)
        {
            // Any other DataContext leaves closing allowed.
            if (DataContext is CreateTreeVaultAccountVM viewModel)
            {
                e.Cancel = viewModel.OperationInProgress;
            }
        }
    }
}
