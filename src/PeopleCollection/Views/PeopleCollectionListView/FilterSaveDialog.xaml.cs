/*
 * Code-behind for the filter save dialog, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView
{
    /// <summary>
    /// Interaction logic for FilterSaveDialog.xaml
    /// </summary>
    public partial class FilterSaveDialog
    {
        public FilterSaveDialog()
        {
            // Builds the controls declared in the dialog's XAML.
            this.InitializeComponent();
        }
    }
}
