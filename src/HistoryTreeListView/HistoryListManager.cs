/*
 * Keeps an in-memory copy of the history entries loaded from IDataService and answers tooltip,
 * listing, add and remove requests from it, sending every add and remove to the data service as
 * well. The copy is loaded lazily: each public method reloads it when it is null, and both the
 * GlobalRefresh handler and Dispose set it to null, so the next request reads fresh data. Adding
 * skips near-duplicates and first trims the oldest entries toward a fixed cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.HistoryTreeListView
{
    public class HistoryListManager : IHistoryListService, IDisposable
    {
        #region Locals

        /// <summary>
        /// Cached history in list order: new entries are appended at the end and trimming removes
        /// from index 0. Null means not loaded yet.
        /// </summary>
        private IList<HistoryEntry> _historyEntries;
        /// <summary>
        /// Checked before each add. At 400 entries one entry is removed first, so the list holds
        /// 400 again once the new entry is added.
        /// </summary>
        private const int MAXCOUNT = 400;

        #endregion

        #region Properties

        [ServiceDependency]
        public WorkItem WorkItem { get; set; } //The WorkItem where this Service lives

        [ServiceDependency]
        public IDataService DataManager { get; set; }

        #endregion

        #region Event subscriptions

        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        public void HandleGlobalRefresh(object sender, EventArgs e)
        {
            _historyEntries = null; //Clear, will reload when requested
        }

        #endregion

        #region IHistoryListService Members

        private void InitHistoryList()
        {
            _historyEntries = DataManager.GetAllHistory();
        }

        public string RetrieveHistoryTooltip(int id, HistoryEntryType type)
        {
            if (_historyEntries == null)
                InitHistoryList();

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(GlobalStrings.History_PersonToolTipSeparator + "\r\n");

            // Reverse walks the cache from the end, so the most recently appended matches come
            // first. If the reload left the cache null, the whole expression yields null rather
            // than the separator-only text.
            return _historyEntries?.Reverse()
                        .Where(x => id.Equals(x.ID) && x.Type.Equals(type))
                        .Aggregate(stringBuilder, (sb, entry) => sb.Append(string.Format("{0}\t{1}\r\n", entry.Time, entry.Description))).ToString();
        }

        public IList<HistoryEntry> GetHistoryList(HistoryEntryType type)
        {
            if (_historyEntries == null)
                InitHistoryList();

            // Workarea returns the cache object itself, not a copy, so a caller that changes the
            // result changes the cache.
            if (type == HistoryEntryType.Workarea)
                return _historyEntries;

            // Other types are reduced to one entry per ID, keeping the earliest in list order. For
            // example, entries for ID 3 at positions 2 and 9 give only the one at position 2.
            IList<HistoryEntry> list = _historyEntries.Where(x => x.Type == type)
                                            .GroupBy(x => x.ID)
                                            .Select(x => x.First()).ToList();
            return list;
        }

        public void AddHistoryEntry(HistoryEntry entry)
        {
            if (_historyEntries == null)
                InitHistoryList();

            // A duplicate is an entry with the same ID, type, hour, minute and second as a cached
            // one. Dates and milliseconds are not compared, so equal clock times on different days
            // also match.
            bool doAdd = true;
            foreach (var temp in _historyEntries)
            {
                if (entry.ID == temp.ID)
                {
                    if (entry.Time.Hour == temp.Time.Hour)
                    {
                        if (entry.Time.Minute == temp.Time.Minute)
                        {
                            if (entry.Time.Second == temp.Time.Second &&
                                entry.Type == temp.Type)
                            {
                                doAdd = false;
                            }
                        }
                    }
                }
            }

            if (doAdd)
            {
                // Deletes from the data service before the cache. If the service reports it could
                // not remove, trimming stops and the list can stay above the cap.
                while (_historyEntries.Count >= MAXCOUNT)
                {
                    if (!DataManager.RemoveTopHistoryEntry())
                        break;

                    _historyEntries.RemoveAt(0);
                }
                
                // The entry goes to the data service, then to the end of the cache, keeping the
                // newest-last order that the tooltip and trimming rely on.
                DataManager.AddHistoryEntry(entry);
                _historyEntries.Add(entry);
            }
        }

        public void RemoveHistoryEntry(int id, HistoryEntryType type)
        {
            if (_historyEntries == null)
                InitHistoryList();
            // The loop walks backwards so removals do not shift unvisited items. Every match
            // leaves the cache and DataManager.
            for (int i = _historyEntries.Count - 1; i >= 0; i--)
            {
                HistoryEntry temp = _historyEntries[i];
                if (id.Equals(temp.ID))
                {
                    if (temp.Type.Equals(type))
                    {
                        _historyEntries.Remove(temp);
                        DataManager.RemoveHistoryEntry(temp);
                    }
                }
            }

        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // free managed resources
                _historyEntries = null;
            }
        }

        #endregion
    }
}
