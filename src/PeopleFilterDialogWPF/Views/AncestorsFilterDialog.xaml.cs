/*
 * Code-behind that binds the ancestors filter window to its view model and hands the model the
 * window and a way to close it.
 */
using System.Windows;
using System.Windows.Controls;
using FTM.UI.Common.PeopleFilterDialogWPF.ViewModels;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Views
{
    /// <summary>
    /// Interaction logic for AncestorsFilterDialog.xaml
    /// </summary>
    public partial class AncestorsFilterDialog : Window
    {
        public AncestorsFilterDialog(AncestorsFilterViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.SetWindow(this);
            // Keeps any close action the model already has.
            if (viewModel.CloseWindow == null) viewModel.CloseWindow = Close;
        }
    }
}
