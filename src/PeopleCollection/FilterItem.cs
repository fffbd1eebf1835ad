/*
 * Holds one person filter as a view model: a titled, colored group of dynamic filter items whose
 * SQL fragments the data service turns into a list of person ids. Items sit in an ordered
 * observable collection, and AddItem, RemoveItem and MoveFilterItems keep each item's OrderNum
 * equal to its position. Removed items are kept in a deleted list so that Save can delete their
 * stored rows. Save creates the group when FilterGroupId is not positive and updates it otherwise;
 * it then saves the items in order, removes the deleted ones and queues a result refresh when the
 * stored result is stale. Most setters raise change notifications and set Changed, which
 * OnInitialized clears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.DF;
using FTM.Data.DF.DataObjectProvider;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.Controls;
using FTM.Shared.ViewModels;
using FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection
{
    public class FilterItem : ViewModelBase, ICloneable, IFilterItem
    {
        /// <summary>
        /// -1 marks a filter built by the title-based constructors that has not been saved yet;
        /// UpdateFilterGroupID replaces only that value, and IsSaved needs a value above zero.
        /// </summary>
        private long _filterGroupId;
        private string _filterTitle;
        /// <summary>
        /// Null whenever the color is Black; it is derived from _filterColor in the FilterColor
        /// setter and in the protected constructors.
        /// </summary>
        private SolidColorBrush _filterColorBrush = null;
        private SingleColors _filterColor = SingleColors.Black;
        private long _personsCount;
        /// <summary>
        /// Stays null until FilteredList is assigned.
        /// </summary>
        private List<int> _filteredList;

        public bool IsSaved => FilterGroupId > 0;
        public long FilterGroupId
        {
            get { return _filterGroupId; }
            private set
            {
                _filterGroupId = value;
                RaisePropertyChanged("FilterGroupId");
                OnChanged();
            }
        }
        public string FilterTitle
        {
            get { return _filterTitle; }
            set
            {
                _filterTitle = value;
                RaisePropertyChanged("FilterTitle");
                OnChanged();
            }
        }
        public bool IsNoFilterItem { get; set; } = false;
        public SolidColorBrush FilterColorBrush
        {
            get { return _filterColorBrush; }
            private set
            {
                _filterColorBrush = value;
                RaisePropertyChanged("FilterColorBrush");
            }
        }
        public bool IsDynamicFilter { get; private set; }
        public bool IsFrozen { get; protected set; }
        public DynamicFilterType FilterType { get; protected set; }

        private readonly ObservableCollection<DynamicFilterItemVM> _items = new ObservableCollection<DynamicFilterItemVM>();
        /// <summary>
        /// Items taken out by RemoveItem or RemoveAllItems; Save deletes from the store those whose
        /// ItemId is nonzero.
        /// </summary>
        public readonly List<DynamicFilterItemVM> _deletedItems = new List<DynamicFilterItemVM>();

        internal bool CanExecuteRetrieveFilters(IDataService dataService)
        {
            if (dataService == null)
                return false;
            // If GetDynamicFilters returns null, the lifted comparison null > 0 is false, so the
            // command stays disabled.
            return dataService.GetDynamicFilters()?.Where(f => f.Type == GroupType.Undefined)?.Count() > 0;
        }

        internal List<int> ExecuteRetrieveFilters(IDataService dataService)
        {
            if (dataService == null)
                return new List<int>();

            // Offers the same Undefined-type groups that CanExecuteRetrieveFilters counts.
            FilterSelectVM filterSelectVM = new FilterSelectVM(dataService.GetDynamicFilters().Where(f => f.Type == GroupType.Undefined));
            FilterSelect filterSelect = new FilterSelect  // Template for the Dialog Control
            {
                DataContext = filterSelectVM
            };
            var helper = new System.Windows.Interop.WindowInteropHelper(filterSelect);
            // Gives the WPF dialog the first open Windows Forms form's window handle as its owner,
            // or no owner if that form has no handle.
            helper.Owner = System.Windows.Forms.Application.OpenForms[0]?.Handle ?? IntPtr.Zero;

            bool? result = filterSelect.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // No selection, or an id that is not positive, gives 0, and nothing is loaded.
                int filterGroupId = (int?) filterSelectVM.SelectedFilter?.FilterGroupId ?? 0;
                if (filterGroupId > 0)
                {
                    int[] filterItemIds = dataService.GetAllDynamicFilterItemIds(filterGroupId);
                    foreach (int filterItemId in filterItemIds)
                    {
                        dataService.GetDynamicFilterItem(filterItemId, out string filterSql, out string filterText, out int tableID, out int nextDataType,
                            out int operatorLogic, out int orderNum, out long primaryIDMask, out int parenthesisLevel);
                        // Loaded items are appended after any existing ones, so AddItem numbers
                        // them from the current count and the stored orderNum is ignored. This
                        // passes 0 where RefreshFilterItemsFromDataService passes the stored id,
                        // and passes the id as the last argument.
                        AddItem(new DynamicFilterItemVM(dataService, 0, filterSql, filterText, tableID, nextDataType, operatorLogic == 1, parenthesisLevel, (TableIDMask)primaryIDMask, filterItemId));
                    }

                    // Returns the matching ids without assigning FilteredList or PersonsCount.
                    return RefereshPersonsByFilterInMemory(dataService);
                }
            }

            return new List<int>();
        }

        public void RefreshFilteredList(IDataService dataService)
        {
            // Going through the FilteredList setter also updates PersonsCount.
            FilteredList = RefereshPersonsByFilterInMemory(dataService);
        }


        public virtual List<int> RefereshPersonsByFilterInMemory(IDataService dataService)
        {
            if (dataService == null)
                return new List<int>();

            // Each item in collection order becomes (Sql, 1 for include or 0 otherwise). With no
            // items an empty list is passed on, and a null result becomes an empty list.
            var personsFilterResultItems = new List<Tuple<string, int>>();
            foreach (var item in _items)
            {
                personsFilterResultItems.Add(Tuple.Create(item.Sql, (item.IsInclude) ? 1 : 0));
            }

            return dataService.GetPersonsFromFilterData(personsFilterResultItems) ?? new List<int>();
        }

        /// <summary>
        /// Move Filter Items within the Dynamic Filter (Change the OrderNum for item)
        /// Note: The OrderNum automatically updated in FilterOptions.GetFilterDataFromDB,
        ///       so no need to save to database.
        /// </summary>
        /// <param name="fromIndex"></param>
        /// <param name="toIndex"></param>
        /// <param name="movedItemVM"></param>
        internal void MoveFilterItems(int fromIndex, int toIndex, DynamicFilterItemVM movedItemVM)
        {
            // toIndex is an insert-before position in the list that still holds the moved item, so
            // moving down subtracts one for the slot the item leaves. Example with A0 B1 C2 D3,
            // moving A from 0 to 3: toOrderNum is 2, the other items are B C D, the first loop
            // adds B0 C1, then A2 is added, then D3, giving B C A D. toOrderNum must not exceed
            // the number of remaining items.
            int fromOrderNum = movedItemVM.OrderNum;
            int toOrderNum = fromOrderNum;

            toOrderNum = toIndex;
            if (toIndex > fromIndex)
                toOrderNum--;

            // The snapshot is taken before the collection is cleared and refilled, so the rebuild
            // reads a stable list.
            var otherItems = _items.ToList();
            _items.Clear();
            otherItems.Remove(movedItemVM);
            movedItemVM.OrderNum = toOrderNum;
            for (int i = 0; i < toOrderNum; i++)
            {
                otherItems[i].OrderNum = i;
                _items.Add(otherItems[i]);
            }
            _items.Add(movedItemVM);
            for (int i = toOrderNum; i < otherItems.Count; i++)
            {
                otherItems[i].OrderNum = (i + 1);
                _items.Add(otherItems[i]);
            }
        }

        public SingleColors FilterColor
        {
            get { return _filterColor; }
            set
            {
                // Setting the same value raises nothing and leaves Changed unset.
                if (_filterColor == value) return;
                _filterColor = value;

                // Black means no brush, so FilterColorBrush becomes null.
                var brush = (_filterColor == SingleColors.Black) ? (SolidColorBrush) null : new SolidColorBrush(ColorCodingExtensions.ColorCast(_filterColor.GetSingleColorValue()));
                FilterColorBrush = brush;

                RaisePropertyChanged("FilterColor");
                OnChanged();
            }
        }
        public long PersonsCount
        {
            get { return _personsCount; }
            set
            {
                // An unchanged count raises nothing and leaves Changed unset.
                if (_personsCount == value) return;
                _personsCount = value;
                RaisePropertyChanged("PersonsCount");
                OnChanged();
            }
        }
        public List<int> FilteredList
        {
            get { return _filteredList; }
            set
            {
                // Null is rejected; a valid list also sets PersonsCount to its length.
                if (value == null) throw new ArgumentNullException("value");

                _filteredList = value;
                PersonsCount = _filteredList.Count;
                OnChanged();
            }
        }

        internal void UpdateFilterGroupID(long savedGroupId)
        {
            // Only the unsaved marker -1 is replaced, so an existing id is never overwritten.
            if (FilterGroupId == -1)
                FilterGroupId = savedGroupId;
        }

        /// <summary>
        /// Fields are assigned directly, so no notifications fire and Changed stays false; items go
        /// through AddItem and are renumbered from 0.
        /// </summary>
        protected FilterItem(long groupId, string title, SingleColors color, long personsCount, bool isDynamic, IEnumerable<DynamicFilterItemVM> items)
        {
            _filterGroupId = groupId;
            _filterTitle = title;
            _filterColor = color;

            var brush = (_filterColor == SingleColors.Black) ? (SolidColorBrush) null : new SolidColorBrush(ColorCodingExtensions.ColorCast(_filterColor.GetSingleColorValue()));
            _filterColorBrush = brush;

            IsDynamicFilter = isDynamic;
            _personsCount = personsCount;
            if (items != null)
            {
                foreach (var item in items)
                    AddItem(item);
            }
        }

        /// <summary>
        /// Gives an unsaved filter with id -1, an empty title and a count of 0.
        /// </summary>
        public FilterItem()
            : this(0, "")
        {
        }

        public FilterItem(long personsCount, string suggestedTitle)
        {
            _filterGroupId = -1;
            _filterTitle = suggestedTitle;
            _personsCount = personsCount;
            IsDynamicFilter = false;
        }

        /// <summary>
        /// The source's item objects are shared, not cloned, and their OrderNum is reassigned in
        /// the same order. The color is not copied, so it stays Black.
        /// </summary>
        public FilterItem(FilterItem item, string suggestedTitle)
        {
            _filterGroupId = -1;
            _filterTitle = suggestedTitle;
            _personsCount = item.PersonsCount;
            IsDynamicFilter = item.IsDynamicFilter;
            if (item.Items != null)
            {
                foreach (var i in item.Items)
                    AddItem(i);
            }
        }

        /// <summary>
        /// The id is set first because Update ignores a group whose id differs; Update runs through
        /// the setters, so Changed becomes true.
        /// </summary>
        public FilterItem(IPersonGroupInfo group)
        {
            _filterGroupId = group.GroupID;
            IsDynamicFilter = true;
            Update(group);
        }

        public FilterItem(Tuple<int, string> dynamicFilter)
        {
            _filterGroupId = dynamicFilter.Item1;
            IsDynamicFilter = true;
            Update(dynamicFilter);
        }

        public void Update(Tuple<int, string> dynamicFilter)
        {
            // A mismatched id leaves the filter unchanged.
            if (_filterGroupId != dynamicFilter.Item1)
                return;

            FilterTitle = dynamicFilter.Item2;
            FilterColor = SingleColors.Black;
            PersonsCount = 0;
        }

        public void Update(IPersonGroupInfo group)
        {
            if (_filterGroupId != group.GroupID)
                return;

            // The title and color come from ColorCodingUtil rather than straight from the group.
            FilterTitle = ColorCodingUtil.GetGroupName(group);
            FilterColor = ColorCodingUtil.GetSingleColor(group.GroupColor);
            PersonsCount = group.PersonsCount;
        }

        public void Update(FilterItem item)
        {
            if (_filterGroupId != item.FilterGroupId)
                return;

            FilterTitle = item.FilterTitle;
            FilterColor = item.FilterColor;
            PersonsCount = item.PersonsCount;
        }

        /// <summary>
        /// Clones the brush and each item, but does not copy the group id, title, FilterType or
        /// IsFrozen. The copy therefore has id 0, is not saved, and Save would create a new group
        /// for it.
        /// </summary>
        protected FilterItem(FilterItem src)
        {
            _filterColor = src.FilterColor;
            _filterColorBrush = src.FilterColorBrush?.Clone();
            IsDynamicFilter = src.IsDynamicFilter;
            _personsCount = src.PersonsCount;
            foreach (var it in src.Items)
                AddItem(it.Clone());
        }

        protected void OnInitialized()
        {
            // Lets a caller treat the current state as the unmodified baseline.
            Changed = false;
        }

        public bool Changed { get; private set; }
        protected virtual void OnChanged()
        {
            Changed = true;
        }

        // ICloneable
        object ICloneable.Clone()
        {
            return Clone();
        }
        public virtual FilterItem Clone()
        {
            return new FilterItem(this);
        }

        public void AddItem(DynamicFilterItemVM itemVM)
        {
            // OrderNum equals the item's position when it is appended.
            itemVM.OrderNum = _items.Count;
            _items.Add(itemVM);
        }

        public bool RemoveItem(DynamicFilterItemVM itemVM)
        {
            // An item that is not in the collection returns false and is not added to the deleted
            // list.
            int index = _items.IndexOf(itemVM);
            if (index == -1)
                return false;

            _items.RemoveAt(index);
            _deletedItems.Add(itemVM);

            // The remaining items are renumbered so that OrderNum stays equal to position after
            // the gap closes.
            for (var i = 0; i < _items.Count; i++)
                _items[i].OrderNum = i;

            itemVM.OnRemoved();
            return true;
        }

        public void RemoveAllItems()
        {
            // Unlike RemoveItem, this neither renumbers nor calls OnRemoved.
            _deletedItems.AddRange(_items);
            _items.Clear();
        }

        public IReadOnlyCollection<DynamicFilterItemVM> Items => _items;
        public IReadOnlyCollection<DynamicFilterItemVM> DeletedItems => _deletedItems;

        public void ExecuteDeleteFilter(DynamicFilterItemVM itemVM)
        {
            RemoveItem(itemVM);
        }

        public bool CanExecuteDeleteFilter(DynamicFilterItemVM itemVM)
        {
            return _items.Contains(itemVM);
        }

        public void ExecuteEditFilter(DynamicFilterItemVM itemVM,
            DynamicFilterItemsUserControl.ShowFilterInOutDlgDelegate showFilterInOutDlgelegate)
        {

        }

        public bool CanExecuteEditFilter(DynamicFilterItemVM itemVM)
        {
            return itemVM.IsCanExecuteEditFilter;
        }

        public virtual void RefreshFilterItemsFromDataService(IDataService dataService)
        {
            // Only a saved group has stored items to reload.
            if (FilterGroupId <= 0)
                return;

            // Cleared without recording deletions, because the stored rows are read back next.
            _items.Clear();

            var filterItemIds = dataService.GetAllDynamicFilterItemIds((int)FilterGroupId);

            foreach (var filterItemId in filterItemIds)
            {
                dataService.GetDynamicFilterItem(filterItemId, out string filterSql, out string filterText, out int tableID, out int nextDataType,
                    out int operatorLogic, out int orderNum, out long primaryIDMask, out int parenthesisLevel);

                AddItem(new DynamicFilterItemVM(dataService, filterItemId, filterSql, filterText, tableID, nextDataType, operatorLogic == 1, parenthesisLevel, (TableIDMask)primaryIDMask, -1));
            }

            // Stored person ids are narrowed to int, and the setter updates PersonsCount.
            FilteredList = dataService.GetDynamicFilterPersons((int)FilterGroupId).Select(x => (int)x).ToList();
        }

        /// <summary>
        /// Save the Filter to Database
        /// </summary>
        /// <param name="dataService"></param>
        public virtual void Save(IDataService dataService, bool forceNeedRefresh = false)
        {
            IDbDynamicFilter filter = null;
            // Requires the concrete DataManager to reach the filter manager.
            var dynamicFilterManager = ((DataManager)dataService).NextDB.DbDynamicFilterManager;
            var filterColor = ColorCodingUtil.GetSingleColorNullableValue(FilterColor);
            bool needRefresh = false;
            if (FilterGroupId <= 0)
            {
                // A new group starts with an empty person set; assigning its id marks the filter
                // Changed, and a new result must be computed.
                filter = dynamicFilterManager.AddDynamicFilter(Enumerable.Empty<long>(), FilterTitle, FilterType, 0, filterColor, IsFrozen, false);
                FilterGroupId = filter.ID;
                needRefresh = true;
            }
            else
            {
                filter = dynamicFilterManager.Get((int)FilterGroupId);
                // A blank title leaves both the stored name and the stored color unchanged.
                if (!string.IsNullOrWhiteSpace(FilterTitle))
                {
                    filter.Name = FilterTitle;
                    filter.SetSingleColor(filterColor);
                }
            }

            // Items are saved in OrderNum order under the stored filter's id.
            foreach (var item in Items.OrderBy(x => x.OrderNum))
                item.Save((int)filter.ID);

            // Items with ItemId 0 are skipped, and any deletion makes the stored result stale.
            foreach (var item in _deletedItems.Where(item => item.ItemId != 0))
            {
                dataService.RemoveDynamicFilterItem(item.ItemId);
                needRefresh = true;
            }

            if (forceNeedRefresh)
            {
                needRefresh = true;
            }

            if (needRefresh)
            {
                // Marking the result as not ready makes the check after filter.Save() queue a
                // refresh.
                filter.ResultSetIsReady = false;
            }

            filter.Save();
            // A result that was already stale before this call is queued as well.
            if (!filter.ResultSetIsReady)
            {
                dataService.QueueRefreshDynamicFilter((int)FilterGroupId);
            }
        }

        /// <summary>
        /// Returns the new id, or the existing id when the filter was already saved.
        /// </summary>
        internal long CreateAndSaveFilterWithName(IDataService dataService, string title)
        {
            FilterTitle = title;
            Save(dataService);
            return FilterGroupId;
        }
    }
}
