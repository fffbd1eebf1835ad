/*
 * Code-behind for a user control whose RefreshInnerControls passes the embedded history list
 * view's tree history to a static column-update routine.
 */
using System.Windows;
using System.Windows.Controls;
using FTM.UI.Common.HistoryTreeListView.Controls;

namespace FTM.UI.Common.ChangeLogControl
{
    public partial class ChangeLog : UserControl
    {
        public ChangeLog()
        {
            InitializeComponent();
        }

        public void RefreshInnerControls()
        {
            TreeHistoryListView.UpdateListViewColumns(historyListView._treeHistory);
        }
    }
}
