#region Using Directives
using System.ComponentModel;
using System.Windows;
using FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate;
#endregion

namespace FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate
    {
    /// <summary>
    /// Interaction logic for ChooseStoragePlanDlg.xaml
    /// </summary>
    public partial class ChooseStoragePlanDlg
        {
        #region Constructors
        public ChooseStoragePlanDlg()
            {
            // This also attaches the Closing handler declared in the XAML.
            InitializeComponent();
            }
        #endregion


        #region Event Handler
        /// <summary>
        /// Handles the execution of the closing event when the window is closing.
        /// This method checks the data context of the window and, if it is of type `CreateTreeVaultAccountVM`,
        /// handles cancellation based on whether an operation is currently in progress.
        /// If an operation is in progress, the closing is canceled to prevent the window from closing prematurely.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A `CancelEventArgs` that contains the event data, allowing cancellation of the closing event.</param>
        void this_Closing(object sender, CancelEventArgs e)
            {
            // Any other or a null DataContext never blocks closing.
            if (DataContext is not CreateTreeVaultAccountVM viewModel) return;
            // Closing is refused for as long as the view model reports an operation in progress,
            // whether the close comes from the title bar, Alt+F4 or code.
            e.Cancel = viewModel.OperationInProgress;
            }
        #endregion
        }
    }
