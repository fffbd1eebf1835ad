/*
 * Code-behind for the retrieve-filters dialog. It gives its view model an OK action that closes
 * the window with a true result, and answers routed OK command events by asking the model whether
 * OK is allowed and running it.
 */
using System.Windows;
using System.Windows.Input;
using FTM.UI.Common.PeopleFilterDialogWPF.ViewModels;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Views
{
    /// <summary>
    /// Interaction logic for RetrieveFilters.xaml
    /// </summary>
    public partial class RetrieveFilters
    {
        // CONSTRUCTORS #########################################################

        public RetrieveFilters(RetrieveFiltersViewModel vm)
        {
            InitializeComponent();
            vm.OKCloseWindow = () =>
                                        {
                                            DialogResult = true;
                                            Close();
                                        };
            DataContext = vm;
        }

        // PUBLIC PROPERTIES ####################################################

        public new RetrieveFiltersViewModel DataContext
        {
            // Returns null when the base DataContext holds anything but this model type, so the
            // handlers below use null-conditional calls.
            get { return base.DataContext as RetrieveFiltersViewModel; }
            set { base.DataContext = value; }
        }

        // PRIVATE METHODS ######################################################

        private void ExecuteOK(object sender, ExecutedRoutedEventArgs e)
        {
            DataContext?.ExecuteOK();
            e.Handled = true;
        }

        private void CanExecuteOK(object sender, CanExecuteRoutedEventArgs e)
        {
            // With a null model the comparison is false, so OK stays disabled.
            e.CanExecute = DataContext?.CanExecuteOK() == true;
            e.Handled = true;
        }
    }
}
