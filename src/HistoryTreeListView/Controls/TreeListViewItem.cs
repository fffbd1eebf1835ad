using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common.HistoryTreeListView.Controls
{
    /// <summary>
    /// The row container of a TreeHistoryListView. Its content is the history item; Node is the
    /// tree row it shows, which the row's expander and selection bind to.
    /// </summary>
    public class TreeListViewItem : ListViewItem
    {
        public static readonly DependencyProperty NodeProperty =
            DependencyProperty.Register("Node", typeof(TreeItem), typeof(TreeListViewItem));

        public TreeItem Node
        {
            get => (TreeItem)GetValue(NodeProperty);
            set => SetValue(NodeProperty, value);
        }
    }
}
