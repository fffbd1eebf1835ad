/*
 * Shows a hierarchical history as a ListView of flat rows. TreeItem nodes hang under an unshown
 * Root, and TreeRows, the ItemsSource, holds the visible nodes in display order. When TreeHistory
 * changes, the expanded entries of the old model are saved by ID and Type, the top level is
 * rebuilt from the new model, and matching top-level nodes are expanded again. A node creates its
 * children on its first expansion; later expansions reinsert their rows, and collapsing removes
 * the rows of its visible descendants. Selection runs both ways between TreeItem.IsSelected and
 * the model's CurrentSelectedItem.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using MyFamily.Shared.Interfaces;
using FTM.Shared;
using FTM.Shared.Controls.WPFCommands;
using FTM.UI.Common.HistoryTreeListView.ViewModels;

namespace FTM.UI.Common.HistoryTreeListView.Controls
{
    public class TreeHistoryListView : ListView
    {
        /// <summary>
        /// Defaults to false. The change callback forwards each new value to the DataContext's
        /// SortByDateAscending.
        /// </summary>
        public static readonly DependencyProperty IsSortAscendingProperty =
            DependencyProperty.Register("IsSortAscending", typeof(bool), typeof(TreeHistoryListView),
                new PropertyMetadata(false, OnIsSortAscendingChanged));

        private static void OnIsSortAscendingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var listView = sender as TreeHistoryListView;
            if (listView == null)
                return;

            // Only a DataContext implementing IHistoryListViewModel receives the value, and
            // nothing in this class sends it again when the DataContext changes later.
            var model = listView?.DataContext as IHistoryListViewModel;
            if (model != null)
                model.SortByDateAscending = (bool)e.NewValue;
        }

        public bool IsSortAscending
        {
            get => (bool)GetValue(IsSortAscendingProperty);
            set => SetValue(IsSortAscendingProperty, value);
        }

        /// <summary>
        /// There is no default value, so the callback first fires when a model is set or bound,
        /// with a null old value.
        /// </summary>
        public static readonly DependencyProperty TreeHistoryProperty =
            DependencyProperty.Register("TreeHistory", typeof(ITreeHistoryModel), typeof(TreeHistoryListView),
                new PropertyMetadata(OnTreeChangedCallBack));

        /// <summary>
        /// A binding sets the value without the setter, so the tree is rebuilt here.
        /// </summary>
        private static void OnTreeChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TreeHistoryListView)sender).OnTreeHistoryChanged((ITreeHistoryModel)e.OldValue);
        }

        /// <summary>
        /// Maps a history entry ID to its Type for entries under expanded top-level nodes of the
        /// previous model. SaveHistoryItems fills it and RestoreExpandableItems reads it; a restore
        /// match needs both ID and Type.
        /// </summary>
        private readonly IDictionary<int, HistoryEntryType> _previousHistoryItem;
        
        public ITreeHistoryModel TreeHistory
        {
            get => (ITreeHistoryModel)GetValue(TreeHistoryProperty);
            set => SetValue(TreeHistoryProperty, value);
        }

        /// <summary>
        /// The save, resubscribe and restore steps run for every new model, set or bound.
        /// </summary>
        private void OnTreeHistoryChanged(ITreeHistoryModel oldTreeHistory)
        {
            // The old model must be saved and unsubscribed while Root still holds its rows.
            if (oldTreeHistory != null)
            {
                oldTreeHistory.PropertyChanged -= TreeHistoryOnPropertyChanged;
                SaveHistoryItems(oldTreeHistory);
            }
            // Clearing the model also forgets State and the saved entries, so the next model
            // starts fully collapsed.
            if (TreeHistory == null)
            {
                State = ExpandState.Collapsed;
                _previousHistoryItem.Clear();
            }

            if (TreeHistory != null)
                TreeHistory.PropertyChanged += TreeHistoryOnPropertyChanged;

            // With a null model the rebuild leaves the list empty, because GetChildren returns
            // null for Root.
            RefreshTree();

            // Restoring must follow the rebuild, since it walks the new top-level nodes in
            // Root.Children.
            RestoreExpandableItems();
        }

        public TreeHistoryListView()
        {
            // Root is never added to TreeRows, so IndexOf(Root) is -1 and its child rows are
            // inserted from position 0. Its null HistoryItem also marks it apart from real nodes.
            Root = new TreeItem(this, null) {IsExpanded = true};

            TreeRows = new HistroryObservableCollection<TreeItem>();
            ItemsSource = TreeRows;

            _previousHistoryItem = new Dictionary<int, HistoryEntryType>();

            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
            PreviewKeyDown += OnPreviewKeyDown;
            SizeChanged += TreeHistoryListView_SizeChanged;

            // ExpandAll and CollapseAll are enabled only while the list has rows.
            CommandManager.RegisterClassCommandBinding(typeof(TreeHistoryListView),
                new CommandBinding(ItemsCommands.ExpandAll, ExecuteExpandAll, CanExecuteExpandAll));

            CommandManager.RegisterClassCommandBinding(typeof(TreeHistoryListView),
                new CommandBinding(ItemsCommands.CollapseAll, ExecuteCollapseAll, CanExecuteCollapseAll));
        }

        private static void ExecuteExpandAll(object sender, ExecutedRoutedEventArgs e)
        {
            ExpandOrCollapseAll((TreeHistoryListView)sender, expand: true);
        }

        private static void CanExecuteExpandAll(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ((TreeHistoryListView)sender).HasItems;
        }

        private static void ExecuteCollapseAll(object sender, ExecutedRoutedEventArgs e)
        {
            ExpandOrCollapseAll((TreeHistoryListView)sender, expand: false);
        }

        private static void CanExecuteCollapseAll(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ((TreeHistoryListView)sender).HasItems;
        }

        private static void ExpandOrCollapseAll(TreeHistoryListView listView, bool expand)
        {
            // This walks a snapshot of the current rows, because expanding inserts rows into
            // TreeRows during the loop. Rows added by those expansions are not in the snapshot, so
            // only the nodes visible at the start are toggled.
            foreach (var item in listView.ItemsSource.Cast<TreeItem>().ToList())
            {
                item.IsExpanded = expand;
            }

            // Records the last bulk action, which RestoreExpandableItems applies after a model
            // change.
            listView.State = expand ? ExpandState.Expanded : ExpandState.Collapsed;
        }

        /// <summary>
        /// Reset to Collapsed when the model is cleared. Expanded makes every expandable top-level
        /// container open after a rebuild.
        /// </summary>
        public ExpandState State { get; set; } = ExpandState.Collapsed;

        public enum ExpandState
        {
            Collapsed,
            Expanded
        }

        private void TreeHistoryListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateListViewColumns(this);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a TreeItem selection is handled. All four arrow keys are marked handled even at
            // the ends of the list, so the default ListView navigation never runs for them.
            if (!(SelectedItem is TreeItem record)) return;

            switch (e.Key)
            {
                case Key.Right:
                    if (record.HasChildren)
                    {
                        record.IsExpanded = true;
                    }

                    e.Handled = true;
                    break;

                case Key.Left:
                    // A parent with a HistoryItem is a real node, so Left moves to it. A top-level
                    // node has Root as its parent and collapses instead.
                    if (record.Parent?.HistoryItem != null)
                    {
                        SelectedValue = record.Parent;
                    }
                    else
                    {
                        record.IsExpanded = false;
                    }
                    e.Handled = true;
                    break;

                case Key.Up:
                    if (SelectedIndex > 0)
                    {
                        SelectedIndex -= 1;
                        ScrollIntoView(SelectedItem);
                    }

                    e.Handled = true;
                    break;

                case Key.Down:
                    if (SelectedIndex < Items.Count - 1)
                    {
                        SelectedIndex += 1;
                        ScrollIntoView(SelectedItem);
                    }

                    e.Handled = true;
                    break;
            }
            
        }

        /// <summary>
        /// Sizes the first column to fill the space the date column leaves. For example, a 500 px
        /// viewer, a 120 px date column and a visible 17 px scroll bar give 500 - 120 - 6 - 17 =
        /// 357.
        /// </summary>
        public static void UpdateListViewColumns(object sender)
        {
            try
            {
                var listView = sender as ListView;
                if (listView.View is GridView gridView && gridView.Columns.Count > 1)
                {
                    var dateColWidth = gridView.Columns[1].ActualWidth;
                    var scrollViewer = listView.Template.FindName("PART_ScrollViewerBody", listView) as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        var scrollBar = scrollViewer.Template
                            ?.FindName("PART_VerticalScrollBar", scrollViewer) as ScrollBar;
                        // A visible bar with no template part found falls back to the system
                        // scroll bar width; a hidden bar counts as zero.
                        var verticalScrollBarWidth = scrollViewer.ComputedVerticalScrollBarVisibility ==
                                                     Visibility.Visible
                            ? scrollBar?.ActualWidth ?? SystemParameters.VerticalScrollBarWidth : 0;

                        var columnWidth = scrollViewer.ActualWidth - dateColWidth - 6 - verticalScrollBarWidth;

                        // A width of zero or less is not applied, so the column keeps its previous
                        // width.
                        if (columnWidth > 0)
                            gridView.Columns[0].Width = columnWidth;
                    }
                }
            }
            // Suppress any exceptions
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Lazily yields every visual descendant of type T depth first, each parent before its own
        /// descendants. The root itself is not included.
        /// </summary>
        private static IEnumerable<T> FindControl<T>(DependencyObject root) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(root); ++i)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is T castedChild)
                    yield return castedChild;

                var children = FindControl<T>(child);
                foreach (var t in children)
                    yield return t;
            }
        }

        private void RestoreExpandableItems()
        {
            // State is captured first and written back in finally, so the value from before the
            // rebuild survives whatever the node expansions do.
            var lastState = State;
            try
            {
                foreach (var node in Root.Children)
                {
                    // Only expandable top-level nodes whose item is an IHistoryItemContainer are
                    // considered; any other node keeps its state.
                    if (node.IsExpandable)
                    {
                        if (node.HistoryItem is IHistoryItemContainer container)
                        {
                            // For example, with a saved entry {42: Person}, a container holding
                            // entry 42 of type Person expands, but entry 42 of another type does
                            // not match.
                            if (container.Any(entry => _previousHistoryItem.TryGetValue(entry.ID, out var type) && type == entry.Type)
                                || lastState == ExpandState.Expanded)
                            {
                                node.IsExpanded = true;
                            }
                            else if (lastState == ExpandState.Collapsed)
                            {
                                node.IsExpanded = false;
                            }
                        }
                    }
                }
            }
            finally
            {
                State = lastState;
            }
        }

        /// <summary>
        /// Runs on the old model before the rebuild. It records every expanded top-level node's
        /// entries that also appear in the old model's HistoryList.
        /// </summary>
        private void SaveHistoryItems(ITreeHistoryModel treeHistory)
        {
            _previousHistoryItem.Clear();
            foreach (var node in Root.Children.Where(treeItem => treeItem.IsExpanded))
            {
                if (node.HistoryItem is IHistoryItemContainer entryCollection)
                {
                    foreach (var historyEntry in treeHistory.HistoryList)
                    {
                        // Each entry of the history list is compared by ID and Type against the
                        // container's entries, so the work is the list size times the container
                        // size for each expanded node.
                        if (entryCollection.Any(entry => IsEqualHistoryItems(historyEntry, entry)))
                        {
                            _previousHistoryItem[historyEntry.ID] = historyEntry.Type;
                        }
                    }
                }
                else
                {
                    // A plain node is recorded only if the history list contains its item under
                    // the list's own equality.
                    if (treeHistory.HistoryList.Contains(node.HistoryItem))
                    {
                        _previousHistoryItem[node.HistoryItem.ID] = node.HistoryItem.Type;
                    }
                }
            }
        }

        private void TreeHistoryOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Invoke runs the body synchronously on the control's dispatcher thread, so a
            // notification raised on another thread still reaches the rows on the UI thread.
            Dispatcher.Invoke(() =>
            {
                if (eventArgs.PropertyName == nameof(TreeHistory.CurrentSelectedItem))
                {
                    var selectedItem = GetTreeItemByHistoryItem(TreeHistory.CurrentSelectedItem);
                    if (selectedItem != null)
                    {
                        // Only top-level nodes are deselected here. Among nested nodes, only the
                        // selected node's own parent is cleared below.
                        foreach (TreeItem item in Root.Children.Where(item => item != selectedItem))
                        {
                            item.IsSelected = false;
                        }

                        if (selectedItem.Parent != null && selectedItem.Parent != Root)
                        {
                            selectedItem.Parent.IsSelected = false;
                        }

                        selectedItem.IsSelected = true;
                    }
                }
            });
        }

        /// <summary>
        /// Searches two levels in top-level order. For each node it first checks the node's created
        /// children by reference, then the node itself by reference, then the entries of a
        /// container by ID and Type. Returns null if nothing matches.
        /// </summary>
        private TreeItem GetTreeItemByHistoryItem(IHistoryItem historyItem)
        {
            foreach (TreeItem treeItem in Root.Children)
            {
                TreeItem child = treeItem.Children?
                    .FirstOrDefault(item => item.HistoryItem == historyItem);
                if (child != null)
                {
                    return child;
                }
                
                if (treeItem.HistoryItem != historyItem)
                {
                    if (!(treeItem.HistoryItem is IHistoryItemContainer entryCollection) 
                        || entryCollection.All(entry => !IsEqualHistoryItems(historyItem, entry)))
                    {
                        continue;
                    }
                }

                return treeItem;
            }
            return null;
        }

        /// <summary>
        /// Two items are equal when both ID and Type match, whatever their references.
        /// </summary>
        private static bool IsEqualHistoryItems(IHistoryItem historyItem, IHistoryItem entry)
        {
            return entry.ID == historyItem.ID && entry.Type == historyItem.Type;
        }

        private void RefreshTree()
        {
            // Both the node tree and the row list are emptied before the top level is rebuilt, so
            // no rows of the old model remain.
            Root.Children.Clear();
            TreeRows.Clear();
            CreateChildrenNodes(Root);

            InvalidateVisual();

            UpdateListViewColumns(this);
        }

        /// <summary>
        /// The change callback, and so the model update, fires only if the value was true.
        /// </summary>
        public void ResetSortByChangeDate()
        {
            IsSortAscending = false;
        }

        public void SortByChangeDate()
        {
            // After toggling, the list scrolls to the last row when ascending and to the first row
            // otherwise.
            IsSortAscending = !IsSortAscending;
            if (Items.Count > 0)
                ScrollIntoView(IsSortAscending ? Items.GetItemAt(Items.Count - 1) : Items.GetItemAt(0));
        }

        internal TreeItem Root { get; }

        /// <summary>
        /// When the container generator reports ContainersGenerated, this item's container takes
        /// focus and the field is cleared.
        /// </summary>
        internal TreeItem FocusItem { get; set; }

        /// <summary>
        /// The first expansion creates the child nodes from the model together with their rows.
        /// Later expansions reuse the kept nodes and reinsert only their visible rows. Collapsing
        /// removes the rows of the node's visible descendants before AssignIsExpanded(false) runs.
        /// </summary>
        public void SetIsExpanded(TreeItem node, bool value)
        {
            if (value)
            {
                if (!node.IsExpandedOnce)
                {
                    node.IsExpandedOnce = true;
                    node.AssignIsExpanded(value);
                    CreateChildrenNodes(node);
                }
                else
                {
                    node.AssignIsExpanded(value);
                    CreateChildrenRows(node);
                }
            }
            else
            {
                DropChildrenRows(node, false);
                node.AssignIsExpanded(value);
            }
        }

        internal HistroryObservableCollection<TreeItem> TreeRows { get; }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }

        /// <summary>
        /// The container keeps the TreeItem as Node, but base preparation receives the HistoryItem,
        /// so item templates and bindings see the history entry.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object node)
        {
            var itm = element as TreeListViewItem;
            if (itm != null && node is TreeItem item)
            {
                itm.Node = item;
                base.PrepareContainerForItemOverride(element, item.HistoryItem);
            }
        }

        private IEnumerable GetChildren(TreeItem parent)
        {
            return TreeHistory?.GetChildren(parent.HistoryItem);
        }

        /// <summary>
        /// Root always reports children. Other nodes ask the model, and no model means no children.
        /// </summary>
        private bool HasChildren(TreeItem parent)
        {
            if (parent == Root)
                return true;

            return TreeHistory != null && TreeHistory.HasChildrens(parent.HistoryItem);
        }

        /// <summary>
        /// An index outside 0..Count-1 appends the node. The row goes past the parent's row at
        /// rowIndex, after the earlier siblings and their visible rows.
        /// </summary>
        internal void InsertNewNode(TreeItem parent, IHistoryItem tag, int rowIndex, int index)
        {
            // The new node's own children are not created here; HasChildren only tells it whether
            // it can expand.
            TreeItem node = new TreeItem(this, tag);
            node.PropertyChanged += ChildOnPropertyChanged;
            node.HasChildren = HasChildren(node);
            if (index >= 0 && index < parent.Children.Count)
            {
                parent.Children.Insert(index, node);
            }
            else
            {
                index = parent.Children.Count;
                parent.Children.Add(node);
            }

            // For example, with the parent at row 3 and the node inserted at index 2 after
            // siblings that have 0 and 2 visible rows below them, the row goes at 3 + 1 + (1 + 0)
            // + (1 + 2) = 8.
            TreeRows.Insert(rowIndex + 1 + parent.Children.Take(index).Sum(sibling => 1 + sibling.AllVisibleChildren.Count()), node);
        }

        private void CreateChildrenRows(TreeItem item)
        {
            // A node without a row gets no child rows, unless it is Root, whose rows start at
            // position 0.
            int index = TreeRows.IndexOf(item);
            if (index >= 0 || item == Root)
                TreeRows.InsertRange(index + 1, item.AllVisibleChildren.ToList());
        }

        public void DropChildrenRows(TreeItem node, bool removeParent)
        {
            // With the node at row 5 and 3 visible descendants, removeParent false removes rows 6
            // to 8, and true removes rows 5 to 8.
            int index = TreeRows.IndexOf(node);
            if (index >= 0 || node == Root)
            {
                int count = node.AllVisibleChildren.Count();
                if (removeParent)
                {
                    count++;
                }
                else
                {
                    index++;
                }
                TreeRows.RemoveRange(index, count);
            }
        }

        /// <summary>
        /// Builds a TreeItem for each child the model returns, appends it to node.Children and
        /// inserts the new rows right below the node. Existing children are not checked, so callers
        /// clear first or rely on IsExpandedOnce.
        /// </summary>
        public void CreateChildrenNodes(TreeItem node)
        {
            var values = GetChildren(node);

            if (values == null)
                return;

            int index = TreeRows.IndexOf(node);

            // Set to null when the model's child collection raises no collection-change events.
            node.ChildrenCollection = values as INotifyCollectionChanged;
            
            foreach (var item in values)
            {
                // A child that is not an IHistoryItem becomes a node with a null HistoryItem.
                TreeItem child = new TreeItem(this, item as IHistoryItem);
                child.PropertyChanged += ChildOnPropertyChanged;
                child.HasChildren = HasChildren(child);            
                node.Children.Add(child);
            }

            TreeRows.InsertRange(index + 1, node.Children.ToList());
        }

        private void ChildOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            var item = sender as TreeItem;
            if (item == null)
                return;

            // Only a node becoming selected updates the model; deselection is ignored.
            if (eventArgs.PropertyName == nameof(TreeItem.IsSelected) && item.IsSelected)
            {
                TreeHistory.CurrentSelectedItem = item.HistoryItem;
            }           
        }

        private void ItemContainerGeneratorStatusChanged(object sender, System.EventArgs e)
        {
            if (ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated
                && FocusItem != null)
            {
                (ItemContainerGenerator.ContainerFromItem(FocusItem) as TreeListViewItem)?.Focus();
                FocusItem = null;
            }
        }
    }
}
