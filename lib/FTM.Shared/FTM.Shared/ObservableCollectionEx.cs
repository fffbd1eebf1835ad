using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace FTM.Shared
{
	/// <summary>An observable collection whose items can be replaced at once, with one notification.</summary>
	public class ObservableCollectionEx<T> : ObservableCollection<T>
	{
		/// <summary>Replaces the items; with notify, bindings hear one Reset, otherwise nothing.</summary>
		public void Reset(IEnumerable<T> items, bool notify)
		{
			Items.Clear();
			foreach (T item in items)
				Items.Add(item);
			if (notify)
			{
				OnPropertyChanged(new PropertyChangedEventArgs("Count"));
				OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}
	}
}
