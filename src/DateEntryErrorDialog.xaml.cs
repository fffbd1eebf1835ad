/*
 * Code-behind for the date error dialog. Once the dialog has loaded, all text in txtbox is
 * selected, so typing replaces it.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common
{
    public partial class DateEntryErrorDialog
    {
        public DateEntryErrorDialog()
        {
            InitializeComponent();
            Loaded += Dialog_Loaded;
        }

        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            txtbox.SelectAll();
        }
    }
}
