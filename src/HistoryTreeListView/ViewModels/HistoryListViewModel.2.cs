/*
 * Holds the flat history entry collection and the grouping, command-type filter and sort settings,
 * and builds a HistoryViewModel tree from them. Any change to one of those three settings rebuilds
 * the tree through the object's own PropertyChanged handler. Removing an entry from HistoryEntries
 * also rebuilds it. Each rebuild tries to keep the selected entry by its ID. SelectedItem and the
 * tree's CurrentSelectedItem mirror each other through PropertyChanged, and the equality checks in
 * both setters stop that loop after one round.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.ViewModels;
using FTM.UI.Common.HistoryTreeListView.Controls;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.HistoryTreeListView.ViewModels
{
    public class HistoryListViewModel : ViewModelBase, IHistoryListViewModel2
    {
        #region Fields

        private ICommand _doubleClick;
        private GroupHistoryEnum _groupedByHistory;
        private CommandOperationType _groupedByChanges;
        private bool _sortByDateAscending;
        private IEnumerable<Tuple<string, ICommand>> _contextMenu;
        /// <summary>
        /// Replaced by a new instance on every rebuild, never updated in place.
        /// </summary>
        private HistoryViewModel _treeHistory;
        private HistoryEntryEx _selectedItem;

        #endregion

        #region Public Properties

        public string ColumnHeaderName { get; set; } = GlobalStrings.Person;

        public string ColumnHeaderDate { get; set; } = GlobalStrings.Date;

        #endregion

        public HistoryListViewModel()
        {
            Initialize();
        }

        /// <summary>
        /// History Entries on collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void HistoryEntriesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Only Remove actions trigger a rebuild; the Reset raised by the bulk methods of
            // HistroryObservableCollection does not match here.
            if (eventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                OnHistoryEntriesInitialized();
            }
        }

        /// <summary>
        /// Can be called from outside after HistoryEntries has been filled, and is also the shared
        /// rebuild path for setting changes and removals.
        /// </summary>
        public void OnHistoryEntriesInitialized()
        {
            if(TreeHistory != null)
                TreeHistory.PropertyChanged -= TreeHistoryOnPropertyChanged;

            UpdateColumnHeader();

            // Read before TreeHistory is replaced, because the new tree starts with no selection.
            int? selectedId = TreeHistory?.CurrentSelectedItem?.ID;
            TreeHistory = new HistoryViewModel(
                HistoryEntries,
                GroupedByHistory,
                GroupedByChanges,
                SortByDateAscending);
            if (selectedId != null)
            {
                // HistoryList flattens groups into their entries, so the match is always a leaf
                // entry. For example, if entry 42 was selected, the first flattened item with ID
                // 42 is selected again, even after regrouping. Setting it raises the tree's
                // PropertyChanged, which updates SelectedItem through
                // TreeHistoryOnPropertyChanged.
                TreeHistory.CurrentSelectedItem =
                    TreeHistory.HistoryList.FirstOrDefault(item => item?.ID == selectedId);
            }

            // Covers both no earlier selection and an ID that no longer survives the new filter,
            // so a stale SelectedItem is cleared.
            if (TreeHistory.CurrentSelectedItem == null)
                SelectedItem = null;
        }

        public void OnDatabaseClosed()
        {
            // Dropping the tree also unsubscribes from it through the setter; the SelectedItem
            // setter skips the tree while it is null.
            TreeHistory = null;
        }

        /// <summary>
        /// Gets the history entries.
        /// </summary>
        /// <value>The history entries.</value>
        public ObservableCollection<HistoryEntryEx> HistoryEntries { get; private set; }

        /// <summary>
        /// Flag for entries grouped by Name.
        /// </summary>
        /// <value>The history entries.</value>
        public IEnumerable<IGrouping<string, HistoryEntryEx>> HistoryEntriesByGroup => HistoryEntries.GroupBy(x => x.Name, x => x);

        public GroupHistoryEnum GroupedByHistory
        {
            get { return _groupedByHistory; }

            set
            {
                // There is no equality check, so assigning the same value still raises the event
                // and rebuilds the tree.
                _groupedByHistory = value;
                RaisePropertyChanged("GroupedByHistory");
                // SortByDateEnabled and IsGrouped are derived from this value, so their bindings
                // must be told as well.
                RaisePropertyChanged("SortByDateEnabled");
                RaisePropertyChanged("IsGrouped");
            }
        }

        public CommandOperationType GroupedByChanges
        {
            get { return _groupedByChanges; }

            set
            {
                _groupedByChanges = value;
                RaisePropertyChanged("GroupedByChanges");
            }
        }

        public int Count
        {
            get
            {
                // With ByObject it counts distinct Names, otherwise raw entries. For example,
                // entries named A, A and B give 2 when grouped and 3 otherwise. The tree itself
                // groups by owner or action title, not by Name.
                return GroupedByHistory == GroupHistoryEnum.ByObject
                    ? HistoryEntriesByGroup.Count()
                    : HistoryEntries.Count;
            }
        }

        public bool SortByDateEnabled => true;

        public bool SortByDateAscending
        {
            get { return _sortByDateAscending; }

            set
            {
                _sortByDateAscending = value;
                RaisePropertyChanged("SortByDateAscending");
            }
        }

        public bool IsGrouped => GroupedByHistory == GroupHistoryEnum.ByObject;

        /// <summary>
        /// For headers hide/show
        /// </summary>
        /// <value>
        /// The column headers.
        /// </value>
        public IList<string> ColumnHeaders { get; set; }

        /// <summary>
        /// HistoryEntries keeps this one instance for the object's lifetime; callers fill it rather
        /// than replace it.
        /// </summary>
        private void Initialize()
        {
            HistoryEntries = new HistroryObservableCollection<HistoryEntryEx>();
            HistoryEntries.CollectionChanged += HistoryEntriesOnCollectionChanged;
            // The object listens to its own notifications, so setting a grouping, filter or sort
            // property is enough to rebuild the tree.
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Refresh raises an empty property name, which matches no case here, so it refreshes
            // bindings without rebuilding.
            switch (eventArgs.PropertyName)
            {
                case nameof(GroupedByHistory):
                case nameof(GroupedByChanges):
                case nameof(SortByDateAscending):
                    OnHistoryEntriesInitialized();
                    break;
            }
        }

        private void TreeHistoryOnPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // A sender that is not an ITreeHistoryModel is ignored.
            var treeHistory = sender as ITreeHistoryModel;
            if (treeHistory == null)
                return;

            switch (eventArgs.PropertyName)
            {
                case nameof(HistoryViewModel.CurrentSelectedItem):
                    // The cast gives null for items that are not HistoryEntryEx, which clears
                    // SelectedItem.
                    SelectedItem = treeHistory.CurrentSelectedItem as HistoryEntryEx;
                    break;
            }
        }

        #region Double Click

        public ICommand DoubleClick
        {
            get { return _doubleClick; }
            set
            {
                _doubleClick = value;
                RaisePropertyChanged("DoubleClick");
            }
        }

        #endregion

        #region Context Menu

        public IEnumerable<Tuple<string, ICommand>> ContextMenu
        {
            get { return _contextMenu; }
            set
            {
                // Checks reference equality only, so a new sequence with the same items still
                // raises both notices.
                if (_contextMenu != value)
                {
                    _contextMenu = value;
                    RaisePropertyChanged(nameof(ContextMenu));
                    RaisePropertyChanged(nameof(ContextMenuVisibility));
                }
            }
        }

        /// <summary>
        /// Visible only when the menu is non-null and has at least one item. Each read enumerates
        /// the sequence again.
        /// </summary>
        public Visibility ContextMenuVisibility => ContextMenu?.Any() == true ? Visibility.Visible : Visibility.Collapsed;

        #endregion

        public HistoryViewModel TreeHistory
        {
            get { return _treeHistory; }
            private set
            {
                // Moving the handler from the old tree to the new one means only the current
                // tree's selection changes reach SelectedItem.
                if (_treeHistory != value)
                {
                    if (_treeHistory != null)
                        _treeHistory.PropertyChanged -= TreeHistoryOnPropertyChanged;

                    _treeHistory = value;

                    if(_treeHistory != null)
                        _treeHistory.PropertyChanged += TreeHistoryOnPropertyChanged;

                    RaisePropertyChanged(nameof(TreeHistory));
                }
            }
        }

        public HistoryEntryEx SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // This check ends the two-way sync: when the tree reports back the value just
                // pushed to it, nothing is raised again.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    // While no tree exists, the value is stored only here.
                    if (TreeHistory != null)
                        TreeHistory.CurrentSelectedItem = value;
                    RaisePropertyChanged(nameof(SelectedItem));
                }
            }
        }

        /// <summary>
        /// The header texts are plain auto-properties, so this only asks bindings to re-read them.
        /// </summary>
        private void UpdateColumnHeader()
        {
            RaisePropertyChanged(nameof(ColumnHeaderName));
            RaisePropertyChanged(nameof(ColumnHeaderDate));
        }

        public void Refresh()
        {
            RaisePropertyChanged(string.Empty);
        }
    }
}
