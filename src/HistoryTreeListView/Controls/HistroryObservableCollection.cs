/*
 * Extends ObservableCollection with bulk insert and remove on the backing list. Each bulk call
 * raises one Reset plus Count and indexer change notices, instead of one event per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FTM.UI.Common.HistoryTreeListView.Controls
{
    internal class HistroryObservableCollection<T> : ObservableCollection<T>
    {
        public void RemoveRange(int index, int count)
        {
            CheckReentrancy();
            (Items as List<T>)?.RemoveRange(index, count);
            OnReset();
        }

        public void InsertRange(int index, IList<T> collection)
        {
            CheckReentrancy();
            (Items as List<T>)?.InsertRange(index, collection);
            OnReset();
        }

        private void OnReset()
        {
            OnPropertyChanged(nameof(Count));
            // "Item[]" is the indexer name that WPF bindings watch, so indexed bindings re-read
            // after a bulk change.
            OnPropertyChanged("Item[]");
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
