/*
 * Code-behind for the filter edit dialog, passing its routed edit command to a
 * FilterSaveEditDialogVM held as the DataContext.
 */
using System.Windows;
using System.Windows.Input;

namespace FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView
{
    /// <summary>
    /// Interaction logic for FilterEditDialog.xaml
    /// </summary>
    public partial class FilterEditDialog
    {
        public FilterEditDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hides the base DataContext with a typed view; the getter throws if the base value is
        /// some other type.
        /// </summary>
        public new FilterSaveEditDialogVM DataContext
        {
            get { return (FilterSaveEditDialogVM)base.DataContext; }
            set { base.DataContext = value; }
        }

        private void EditCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            DataContext?.EditCommandExecute();
        }

        private void EditCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command stays disabled while no view model is set.
            e.CanExecute = DataContext?.EditCommandCanExecute() ?? false;
        }
    }
}
