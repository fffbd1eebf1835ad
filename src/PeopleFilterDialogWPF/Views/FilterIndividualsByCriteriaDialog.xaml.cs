/*
 * Code-behind that wires the criteria filter dialog to its view model, so the model can close the
 * window and set its dialog result.
 */
using System.Windows.Controls;
using FTM.UI.Common.PeopleFilterDialogWPF.ViewModels;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Views
{
    /// <summary>
    /// Interaction logic for FilterIndividualsByCriteriaDialog.xaml
    /// </summary>
    public partial class FilterIndividualsByCriteriaDialog
    {
        public FilterIndividualsByCriteriaDialog(FilterByCriteriaViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            if (viewModel.CloseWindow == null)
                viewModel.CloseWindow = Close;
            // In WPF, setting DialogResult also closes the window, so the model can close with a
            // result through this delegate.
            viewModel.Result = x => DialogResult = x;
        }
    }
}
