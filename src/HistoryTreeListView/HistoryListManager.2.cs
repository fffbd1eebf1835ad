using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;
using FTM.Shared;

namespace FTM.UI.Common.HistoryTreeListView
{
    public class HistoryListManager : IHistoryListService, IDisposable
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [ServiceDependency]
        public IDataService DataManager { get; set; }

        #region Local Variables

        // Holding the current history which is retrieved from Database or is updated during the current session.
        //This object holds the entire history object in the memory, any time when there is refresh History List, code should reset this entry. If not reset, it will always reuse the same history entry.
        IList<HistoryEntry> _historyEntries;

        // Add the following to set max count of history list
        const Int32 MAXCOUNT = 400;

        #endregion

        /// <summary>
        /// Handle the global refresh event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        public void HandleGlobalRefresh(object sender, EventArgs e)
        {
            // Clearing the cache makes the next call reload the full history from storage through
            // InitHistoryList.
            _historyEntries = null;
        }

        /// <summary>
        /// Inits the history list.
        /// </summary>
        void InitHistoryList()
        {
            // This replaces the cached list wholesale; later adds and removes change this same
            // list and storage side by side.
            _historyEntries = DataManager.GetAllHistory();
        }

        #region IHistoryListService
        public string RetrieveHistoryTooltip(Int32 id, HistoryEntryType type)
        {
            if (_historyEntries == null)
            {
                InitHistoryList();
            }
            var tooltip = new StringBuilder();
            // The tooltip always begins with the separator line, even when no entry matches, so an
            // empty history gives only the separator.
            tooltip.Append(GlobalStrings.History_PersonToolTipSeparator + "\r\n");
            // Entries are listed newest first, because the list is kept in the order they were
            // added and is read here in reverse.
            return _historyEntries?.Reverse().Where(x => id.Equals(x.ID) && x.Type.Equals(type))
                .Aggregate(tooltip,
                    (sb, entry) => sb.Append(string.Format("{0}\t{1}\r\n", entry.Time, entry.Description))).ToString();
        }

        /// <summary>
        /// Gets the history list.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>IList&lt;HistoryEntry&gt;.</returns>
        public IList<HistoryEntry> GetHistoryList(HistoryEntryType type)
        {
            if (_historyEntries == null)
            {
                InitHistoryList();
            }

            // Workarea returns the cached list itself, not a copy, so a caller that changes it
            // also changes the cache.
            if (type == HistoryEntryType.Workarea)
            {
                return _historyEntries;
            }

            // Only one entry per ID is kept, the first in list order, which is the oldest recorded
            // one for that record.
            var historyList = _historyEntries
                .Where(x => x.Type == type)
                .GroupBy(x => x.ID)
                .Select(x => x.First()).ToList();
            return historyList;
        }

        /// <summary>
        /// Adds the history entry. 
        /// </summary>
        /// <param name="entry">The entry.</param>
        public void AddHistoryEntry(HistoryEntry entry)
        {
            if (_historyEntries == null)
            {
                InitHistoryList();
            }


            // An entry counts as a duplicate when the ID, type and time of day down to the second
            // all match; the date is not compared, so the same second on another day is also
            // treated as a duplicate.
            bool existed = false;
            foreach (HistoryEntry entryItem in _historyEntries)
            {
                if (entry.ID == entryItem.ID)
                {
                    if (entry.Time.Hour == entryItem.Time.Hour)
                    {
                        if (entry.Time.Minute == entryItem.Time.Minute)
                        {
                            if (entry.Time.Second == entryItem.Time.Second)
                            {
                                if (entry.Type == entryItem.Type)
                                {
                                    existed = true;
                                }
                            }
                        }
                    }
                }
            }

            if (!existed)
            {
                //Adding history max count functionality 
                while (_historyEntries.Count >= MAXCOUNT)
                {
                    bool lasDVersionIsntSupported = !DataManager.RemoveTopHistoryEntry();
                    if (lasDVersionIsntSupported)
                    {
                        // When storage cannot remove its top entry, trimming stops and the list
                        // can grow past the cap, instead of looping forever.
                        break;
                    }
                    _historyEntries.RemoveAt(0);
                }

                DataManager.AddHistoryEntry(entry);
                _historyEntries.Add(entry);
            }
        }

        /// <summary>
        /// Removes the history entry. 
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="type">The type.</param>
        public void RemoveHistoryEntry(Int32 id, HistoryEntryType type)
        {
            if (_historyEntries == null)
            {
                InitHistoryList();
            }

            HistoryEntry entryForRemove = null;

            // The loop walks backwards so that removing an item does not shift the items still to
            // be visited.
            for (int index = _historyEntries.Count - 1; index >= 0; index--)
            {
                HistoryEntry entry = _historyEntries[index];
                if (id.Equals(entry.ID))
                {
                    if (entry.Type.Equals(type))
                    {
                        entryForRemove = entry;
                        _historyEntries.Remove(entry);
                    }
                }
            }
            // Only the last match found, which is the earliest in the list, is passed to storage;
            // every match is removed from memory.
            if (entryForRemove != null)
                DataManager.RemoveHistoryEntry(entryForRemove);
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                _historyEntries = null;
            }

        }

        #endregion
    }
}
