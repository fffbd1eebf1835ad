using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common.HistoryTreeListView.Views
{
    /// <summary>
    /// The history list: a TreeHistoryListView (_treeHistory) of the IHistoryListViewModel in
    /// DataContext, with Expand/Collapse All while grouped and the model's context menu.
    /// </summary>
    public partial class HistoryListView : UserControl
    {
        public HistoryListView()
        {
            InitializeComponent();
        }

        private void DateHeader_Click(object sender, RoutedEventArgs e)
        {
            _treeHistory.SortByChangeDate();
        }
    }
}
