/*
 * Code-behind for the main people filter dialog. It hands the view model the window, a close
 * action and a result setter, and sends every close through the model's ClosingWindow command.
 * Once the native window exists, it removes the minimize and maximize buttons.
 */
using System;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.ViewModels;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Views
{
    /// <summary>
    /// Interaction logic for PeopleFilterDialog.xaml
    /// </summary>
    public partial class PeopleFilterDialog
    {
        public PeopleFilterDialog(PeopleFilterViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.SetViewWindow(this);
            if (viewModel.CloseWindow == null)
                viewModel.CloseWindow = Close;
            viewModel.OnResult = x => DialogResult = x;
            // Closing without Apply cancels the filter steps stored so far.
            Closing += (s, e) => viewModel.ClosingWindow.Execute(null);
        }

        /// <summary>
        /// OnSourceInitialized runs after the window's native handle is created, later than the
        /// constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WPFIntegration.HideMinimizeAndMaximizeButtons(this);
        }
    }
}
