using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace FTM.UI.Collections
{
	/// <summary>
	/// An observable collection that adds or removes a range of items with one change notice
	/// (a reset, which WPF lists take for any number of items).
	/// </summary>
	public class WpfObservableRangeCollection<T> : ObservableCollection<T>
	{
		public WpfObservableRangeCollection()
		{
		}

		public WpfObservableRangeCollection(IEnumerable<T> items)
			: base(items)
		{
		}

		public void AddRange(IEnumerable<T> items)
		{
			var list = items.ToList();
			if (list.Count == 0)
				return;
			CheckReentrancy();
			foreach (T item in list)
				Items.Add(item);
			RaiseReset();
		}

		/// <summary>Removes the items; the items are read first, so a query over this collection may be given.</summary>
		public void RemoveRange(IEnumerable<T> items)
		{
			var list = items.ToList();
			if (list.Count == 0)
				return;
			CheckReentrancy();
			bool removed = false;
			foreach (T item in list)
				removed |= Items.Remove(item);
			if (removed)
				RaiseReset();
		}

		private void RaiseReset()
		{
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
