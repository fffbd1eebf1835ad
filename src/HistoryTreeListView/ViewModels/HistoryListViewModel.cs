/*
 * Holds history entries for a WPF view and rebuilds a HistoryViewModel tree from them whenever
 * entries are removed or the grouping or sort settings change. OnHistoryEntriesInitialized is the
 * single rebuild path: it replaces TreeHistory and tries to restore the previous selection by ID.
 * Selection stays in step both ways: SelectedItem pushes into the tree, and the tree's
 * CurrentSelectedItem notifications flow back into SelectedItem. Only Remove actions on
 * HistoryEntries trigger a rebuild by themselves, so added entries show up once
 * OnHistoryEntriesInitialized runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.ViewModels;
using FTM.UI.Common.HistoryTreeListView.Controls;
using System.Linq;

namespace FTM.UI.Common.HistoryTreeListView.ViewModels
{
    public class HistoryListViewModel : ViewModelBase, IHistoryListViewModel2
    {
        #region HistoryEntries

        public ObservableCollection<HistoryEntryEx> HistoryEntries { get; private set; }

        /// <summary>
        /// Groups are recomputed by Name on every read, not cached.
        /// </summary>
        public IEnumerable<IGrouping<string, HistoryEntryEx>> HistoryEntriesByGroup =>
            HistoryEntries.GroupBy(x => x.Name, x => x);

        #endregion

        #region Grouped by

        private GroupHistoryEnum _groupedByHistory;
        private CommandOperationType _groupedByChanges;

        /// <summary>
        /// The setter notifies even when the value is unchanged, and OnPropertyChanged turns every
        /// such notification into a full tree rebuild; GroupedByChanges and SortByDateAscending
        /// behave the same way.
        /// </summary>
        public GroupHistoryEnum GroupedByHistory
        {
            get => _groupedByHistory;
            set
            {
                _groupedByHistory = value;
                RaisePropertyChanged(nameof(GroupedByHistory));
                RaisePropertyChanged(nameof(SortByDateEnabled));
                RaisePropertyChanged(nameof(IsGrouped));
            }
        }

        public CommandOperationType GroupedByChanges
        {
            get => _groupedByChanges;
            set
            {
                _groupedByChanges = value;
                RaisePropertyChanged(nameof(GroupedByChanges));
            }
        }

        /// <summary>
        /// With ByObject grouping this counts distinct names: entries named A, A and B give 2
        /// instead of 3.
        /// </summary>
        public int Count
        {
            get
            {
                if (GroupedByHistory == GroupHistoryEnum.ByObject)
                    return HistoryEntriesByGroup.Count();
                else
                    return HistoryEntries.Count;
            }
        }

        #endregion

        #region Sort by date

        private bool _sortByDateAscending;

        /// <summary>
        /// Always true; GroupedByHistory still raises its change so bindings re-read it.
        /// </summary>
        public bool SortByDateEnabled => true;

        public bool SortByDateAscending
        {
            get => _sortByDateAscending;
            set
            {
                _sortByDateAscending = value;
                RaisePropertyChanged(nameof(SortByDateAscending));
            }
        }

        public bool IsGrouped => GroupedByHistory == GroupHistoryEnum.ByObject;

        #endregion
        
        #region Headers

        public IList<string> ColumnHeaders { get; set; }

        /// <summary>
        /// These auto-properties raise no change themselves; UpdateColumnHeader raises them during
        /// each rebuild.
        /// </summary>
        public string ColumnHeaderName { get; set; } = GlobalStrings.Person;

        public string ColumnHeaderDate { get; set; } = GlobalStrings.Date;

        #endregion

        #region Initialize

        public HistoryListViewModel()
        {
            Initialize();
        }

        private void HistoryEntriesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Only removals rebuild the tree here; adds, replaces and resets are ignored.
            if (eventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                OnHistoryEntriesInitialized();
            }
        }

        public void OnHistoryEntriesInitialized()
        {
            if (TreeHistory != null)
                TreeHistory.PropertyChanged -= TreeHistoryOnPropertyChanged;

            UpdateColumnHeader();

            // Read before the tree is replaced, because afterwards TreeHistory points to the new
            // tree.
            int? selectedId = TreeHistory?.CurrentSelectedItem?.ID;

            // Assigning through the property attaches TreeHistoryOnPropertyChanged to the new tree
            // before the selection is restored, so the restore can flow back into SelectedItem.
            TreeHistory = new HistoryViewModel(HistoryEntries, GroupedByHistory, GroupedByChanges, SortByDateAscending);

            // Reselects by ID. If entry 12 was selected and the rebuilt list still has an item
            // with ID 12, that item becomes current; otherwise SelectedItem is cleared.
            if (selectedId.HasValue)
                TreeHistory.CurrentSelectedItem = TreeHistory.HistoryList.FirstOrDefault(item => item?.ID == selectedId.Value);
            if (TreeHistory.CurrentSelectedItem == null)
                SelectedItem = null;
        }

        public void OnDatabaseClosed()
        {
            // Going through the setter detaches the handler from the old tree; SelectedItem keeps
            // its last value.
            TreeHistory = null;
        }

        private void Initialize()
        {
            HistoryEntries = new HistroryObservableCollection<HistoryEntryEx>();
            HistoryEntries.CollectionChanged += HistoryEntriesOnCollectionChanged;
            // The view model listens to its own notifications, so setting a grouping or sort
            // property rebuilds the tree.
            this.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            switch (eventArgs.PropertyName)
            {
                case nameof(GroupedByHistory):
                case nameof(GroupedByChanges):
                case nameof(SortByDateAscending):
                    OnHistoryEntriesInitialized();
                    break;

                default: break;
            }
        }

        private void TreeHistoryOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            var treeModel = sender as ITreeHistoryModel;
            if (treeModel == null) return;

            if (eventArgs.PropertyName == nameof(ITreeHistoryModel.CurrentSelectedItem))
            {
                // A current item that is not a HistoryEntryEx, including null, clears
                // SelectedItem.
                SelectedItem = treeModel.CurrentSelectedItem as HistoryEntryEx;
            }
        }

        #endregion

        #region DoubleClick

        private ICommand _doubleClick;
        public ICommand DoubleClick
        {
            get => _doubleClick;
            set
            {
                _doubleClick = value;
                RaisePropertyChanged(nameof(DoubleClick));
            }
        }

        #endregion

        #region Context menu
        private IEnumerable<System.Tuple<string, ICommand>> _contextMenu;
        public IEnumerable<System.Tuple<string, ICommand>> ContextMenu
        {
            get => _contextMenu;
            set
            {
                // Reference comparison: assigning a different sequence with the same items still
                // notifies.
                if (_contextMenu != value)
                {
                    _contextMenu = value;
                    RaisePropertyChanged(nameof(ContextMenu));
                    RaisePropertyChanged(nameof(ContextMenuVisibility));
                }
            }
        }

        /// <summary>
        /// Collapsed when there is no menu or it has no entries.
        /// </summary>
        public Visibility ContextMenuVisibility => ContextMenu?.Any() == true ? Visibility.Visible : Visibility.Collapsed;
        #endregion

        #region TreeHistory

        private HistoryViewModel _treeHistory;

        public HistoryViewModel TreeHistory
        {
            get => _treeHistory;
            private set
            {
                // The equality check plus detach and attach keep one handler on the current tree
                // and none on replaced ones.
                if (_treeHistory != value)
                {
                    if (_treeHistory != null)
                        _treeHistory.PropertyChanged -= TreeHistoryOnPropertyChanged;

                    _treeHistory = value;

                    if (_treeHistory != null)
                        _treeHistory.PropertyChanged += TreeHistoryOnPropertyChanged;

                    RaisePropertyChanged(nameof(TreeHistory));
                }
            }
        }
        #endregion

        #region SelectedItem

        private HistoryEntryEx _selectedItem;

        public HistoryEntryEx SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The equality guard ends the round trip: when the tree reports the same item back
                // through TreeHistoryOnPropertyChanged, nothing changes and nothing is raised.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    if (TreeHistory != null)
                        TreeHistory.CurrentSelectedItem = value;
                    RaisePropertyChanged();
                }
            }
        }
        #endregion

        #region Update

        private void UpdateColumnHeader()
        {
            RaisePropertyChanged(nameof(ColumnHeaderName));
            RaisePropertyChanged(nameof(ColumnHeaderDate));
        }

        /// <summary>
        /// Notify all properties to update.
        /// </summary>
        public void Refresh()
        {
            // An empty property name tells WPF bindings that every property changed. It matches no
            // case in OnPropertyChanged, so it does not rebuild the tree.
            RaisePropertyChanged(string.Empty);
        }

        #endregion
    }
}
