/*
 * Builds the item structure for the history tree once, from a snapshot of entries. It filters the
 * entries by command type and can group them under synthetic RootHistoryElement parents. It then
 * sorts the top level by time. The tree view reads it through GetChildren and HasChildrens, and
 * HistoryList gives the same content flattened to leaf entries. CurrentSelectedItem is the one
 * mutable part; it raises PropertyChanged so an owning view model can follow selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.ViewModels;
using FTM.UI.Common.HistoryTreeListView.Controls;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.HistoryTreeListView.ViewModels
{
    public class HistoryViewModel : ViewModelBase, ITreeHistoryModel
    {
        /// <summary>
        /// Holds top-level items only: plain entries, or group roots whose children sit in their
        /// Entries lists.
        /// </summary>
        private readonly IList<IHistoryItem> _historyList;

        private IHistoryItem _currentSelectedItem;

        public HistoryViewModel(
            IList<HistoryEntryEx> historyEntries, 
            GroupHistoryEnum groupByHistory, 
            CommandOperationType groupByChanges,
            bool sortAscending)
        {
            _historyList = new List<IHistoryItem>();

            // All means no filter; any other value keeps only entries with that command type.
            IEnumerable<HistoryEntryEx> source = 
                (groupByChanges == CommandOperationType.All) ?
                    historyEntries : 
                    historyEntries.Where(x => x.CommandType == groupByChanges);

            DateTime HistoryOrderFunc(IHistoryItem item) => item.Time;


            // ByObject entries with both Owner and OwnerId set are grouped per owner. For example,
            // OwnerId 12 with owner value X gives key "12_X". All other entries are grouped by
            // ActionTitle. Struct equality compares all three key fields, so entries with the same
            // title but different owner values form separate groups.
            if (groupByHistory == GroupHistoryEnum.ByObject)
            {
                foreach (IGrouping<HistoryGroupingKey, HistoryEntryEx> grouping in source.GroupBy(x =>
                {
                    if(x.Owner != null && x.OwnerId != null)
                        return new HistoryGroupingKey
                        {
                            KeyType = HistoryGroupingKeyType.OwnerType,
                            Key = $"{x.OwnerId.Value}_{x.Owner.Value}",
                            Owner = x.Owner.Value
                        };
                    else
                        return new HistoryGroupingKey
                        {
                            KeyType = HistoryGroupingKeyType.ActionTitle,
                            Key = x.ActionTitle,
                            Owner = x.Owner.GetValueOrDefault()
                        };
                }))
                {
                    // Title groups are labelled with the title; owner groups take the first
                    // entry's Name.
                    if (grouping.Key.KeyType == HistoryGroupingKeyType.ActionTitle)
                        AddHistoryRootElement(grouping.Key.Key, grouping);
                    else
                        AddHistoryRootElement(grouping.FirstOrDefault()?.Name, grouping);
                }
            }
            else
                _historyList.AddRange(source);

            // Only the top level is sorted, and a group root sorts by its latest child's time.
            // Children inside a group keep the order of the source.
            _historyList = sortAscending ? 
                _historyList.OrderBy(HistoryOrderFunc).ToList() : 
                _historyList.OrderByDescending(HistoryOrderFunc).ToList();
        }

        private void AddHistoryRootElement(string name, IEnumerable<HistoryEntryEx> children)
        {
            // The root gets ID -1, no description, the Workarea type and the maximum child time.
            // The group from GroupBy always has at least one item, so Max has input.
            var historyElement = new RootHistoryElement(-1, null, HistoryEntryType.Workarea, children.Max(item => item.Time),
                name);
            historyElement.Entries.AddRange(children);

            _historyList.Add(historyElement);
        }

        private enum HistoryGroupingKeyType
        {
            OwnerType,
            ActionTitle
        }

        private struct HistoryGroupingKey
        {
            public HistoryGroupingKeyType KeyType;
            public string Key;
            public CommandOwner Owner;
        }

        /// <summary>
        /// This is lazy. A null parent yields the top level, a group root yields its entries, and
        /// any other item yields an empty sequence.
        /// </summary>
        public IEnumerable GetChildren(IHistoryItem parent)
        {
            if (parent == null)
            {
                foreach (IHistoryItem item in _historyList)
                    yield return item;
            }
            else
            {
                if (parent is RootHistoryElement)
                {
                    foreach (IHistoryItem item in ((RootHistoryElement)parent).Entries)
                        yield return item;
                }
            }
        }

        public bool HasChildrens(IHistoryItem parent)
        {
            // For anything other than a group root, the null-conditional gives null, and the
            // comparison with 0 is then false.
            return (parent as RootHistoryElement)?.Entries.Count > 0;
        }

        public IHistoryItem CurrentSelectedItem
        {
            get { return _currentSelectedItem; }
            set
            {
                if (_currentSelectedItem != value)
                {
                    _currentSelectedItem = value;
                    RaisePropertyChanged(nameof(CurrentSelectedItem));
                }
            }
        }

        public IList<IHistoryItem> HistoryList
        {
            // Builds a new list on every read, so callers get a snapshot and edits to it do not
            // affect the tree.
            get { return GetHistoryItems(); }
        }

        private IList<IHistoryItem> GetHistoryItems()
        { 
            var historyItems = new List<IHistoryItem>();

            foreach (var historyItemBase in _historyList)
            {
                if (historyItemBase is RootHistoryElement)
                {
                    historyItems.AddRange(((RootHistoryElement) historyItemBase).Entries);
                }
                else
                {
                    historyItems.Add(historyItemBase);
                }
            }

            return historyItems;
        }
    }

    /// <summary>
    /// A group node: it looks like a HistoryEntryEx so it can sit in the same list as plain
    /// entries, and it enumerates its Entries as children.
    /// </summary>
    internal class RootHistoryElement : HistoryEntryEx, IHistoryItemContainer, IEnumerable<IHistoryItem>
    {
        public IList<IHistoryItem> Entries = new List<IHistoryItem>();

        public RootHistoryElement(int id, string desc, HistoryEntryType type, DateTime time, string name) : base(id, desc, type, time, name) {}

        IEnumerator<IHistoryItem> IEnumerable<IHistoryItem>.GetEnumerator() { return (IEnumerator<IHistoryItem>)GetEnumerator(); }
        public IEnumerator GetEnumerator() { return Entries.GetEnumerator(); }
    }
}
