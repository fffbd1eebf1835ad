/*
 * View model for moving items between an available list and a chosen list. From holds every item,
 * and FromView shows only those not included. Chosen items live in a dictionary keyed by Key,
 * which ToView shows. Commands change the IsIncluded and IsSelected flags and the dictionary.
 * InvalidateViewers then refreshes both views and restores a selection near where the moved items
 * were. SearchText, together with SearchProcessFunc, selects the first matching item in FromView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common
{
	public class FromListToListViewModel<T> : ViewModelBase 
		where T : class, IFromListToListItemViewModel
	{
		public FromListToListViewModel()
		{
			// The dictionary's value collection does not report changes, so this view shows
			// additions and removals only after a refresh.
			ToView = CollectionViewSource.GetDefaultView(_toDictionary.Values);
		}

		public IEnumerable<T> From
		{
			get { return Get<IList<T>>(); }
			set
			{
				if (value != null)
				{
					// Syncing before building the view lets the new view's filter hide items whose
					// keys are already chosen.
					SyncFromAndToItems(value);
					InitFromView(value);
				}
				else
				{
					FromView = null;
				}
				Set(value);
				SelectSearchItem();
			}
		}

		public ICollectionView FromView
		{
			get { return Get<ICollectionView>(); }
			private set { Set(value); }
		}

		public ICollectionView ToView
		{
			get { return Get<ICollectionView>(); }
			private set { Set(value); }
		}

		public IEnumerable<T> To
		{
			get { return _toDictionary.Values; }
		}

		public string SearchText
		{
			get { return Get<string>(); }
			set
			{
				if (SearchText != value)
				{
					Set(value);
					SelectSearchItem();
					InvalidateViewers();
				}
			}
		}

		private readonly Dictionary<string, T> _toDictionary = new Dictionary<string, T>();

		public Func<string, T, bool> SearchProcessFunc { get; set; }

		#region private ListView SelectedIndex's

		/// <summary>
		/// A value of -1 means there is no selection to restore. Any other value is the view index
		/// to reselect after the next refresh.
		/// </summary>
		private int _lastSelectedFromItemIndex = -1;
		private int _lastSelectedToItemIndex = -1;

		#endregion

		#region Private methods

		private void InitFromView(IEnumerable<T> value)
		{
			FromView = CollectionViewSource.GetDefaultView(value);
			FromView.Filter = x =>
			{
				var item = x as IFromListToListItemViewModel;
				return item != null && (item.IsIncluded != true);
			};
		}

		/// <summary>
		/// Only items whose IsIncluded is still null are classified. An item whose key is already
		/// chosen replaces the stored item in the dictionary, is marked included and keeps the
		/// stored item's selection. Any other item is marked not included.
		/// </summary>
		private void SyncFromAndToItems(IEnumerable<T> value)
		{
            if (value != null)
            {
                foreach (var item in value.Where(item => item.IsIncluded == null))
                {
                    T existed;
                    if (_toDictionary.TryGetValue(item.Key, out existed))
                    {
                        item.IsIncluded = true;
                        item.IsSelected = existed.IsSelected;
                        _toDictionary[item.Key] = item;
                    }
                    else
                    {
                        item.IsIncluded = false;
                    }
                }
            }
		    RaisePropertyChanged("ToView");
		}

		public bool IsBusy
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}

		private void IncludeItem(T item)
		{
			if (item == null)
			{
				return;
			}
			item.IsSelected = false;
			item.IsIncluded = true;

			if (_toDictionary.ContainsKey(item.Key))
			{
				_toDictionary[item.Key] = item;
			}
			else
			{
				_toDictionary.Add(item.Key, item);
			}
		}

		private void ExcludeItem(T item)
		{
			if (item == null)
			{
				return;
			}
			item.IsSelected = false;
			item.IsIncluded = false;

			_toDictionary.Remove(item.Key);
		}

		/// <summary>
		/// Nothing happens without a view, a search function and non-empty text. Items are walked
		/// in view order: the first match is selected and made current, and every other item is
		/// deselected. With no match idx stays -1, which moves the current position before the
		/// first item.
		/// </summary>
		private void SelectSearchItem()
		{
			if (FromView == null || SearchProcessFunc == null || string.IsNullOrEmpty(SearchText)) return;
			
			var idx = -1;
			var i = 0;
			foreach (var item in FromView.Cast<T>())
			{
				if (idx == -1 && SearchProcessFunc(SearchText, item))
				{
					item.IsSelected = true;
					idx = i;
				}
				else
				{
					item.IsSelected = false;
				}
				i++;
			}

			if (i > -1)
			{
				FromView.MoveCurrentToPosition(idx);
			}
		}

		/// <summary>
		/// Refreshing reapplies the From filter, so newly included items leave FromView and
		/// excluded ones return. Selection is restored only after both views show their new
		/// contents.
		/// </summary>
		protected virtual void InvalidateViewers()
		{
			if (FromView != null) FromView.Refresh();
			RaisePropertyChanged("FromView");
			if (ToView != null) ToView.Refresh();
			RaisePropertyChanged("ToView");
			RestoreSelection();
		}

		/// <summary>
		/// Returns -1 when every item is selected, so no selection is restored. Otherwise it
		/// returns the last selected index minus the number of selected items plus one. With items
		/// 0 to 4 and items 1 and 2 selected, 2 - 2 + 1 = 1. After a contiguous block moves out,
		/// index 1 holds the item that followed the block.
		/// </summary>
		private int GetLastSelectedItemIndex(ICollectionView collectionView)
		{
			var items = collectionView.Cast<IFromListToListItemViewModel>().ToList();

			// return -1 if there is not unselected items
			if (!items.Any(x => !x.IsSelected))
			{
				return -1;
			}

			var lastItem = items.LastOrDefault(x => x.IsSelected);
			var index = items.IndexOf(lastItem);

			if (index == 0) return 0;

			return index - items.Count(x => x.IsSelected) + 1;
		}

		private void RestoreSelection()
		{
			if (_lastSelectedFromItemIndex != -1)
			{
				var items = FromView.Cast<IFromListToListItemViewModel>().ToList();
				// A saved index past the end is clamped to the last item: a saved 4 with three
				// items left selects index 2. The field is then reset, so the restore happens
				// once.
				var ind = _lastSelectedFromItemIndex >= items.Count ? items.Count - 1 : _lastSelectedFromItemIndex;
				items[ind].IsSelected = true;
				_lastSelectedFromItemIndex = -1;
			}

			if (_lastSelectedToItemIndex != -1)
			{
				var items = ToView.Cast<IFromListToListItemViewModel>().ToList();
				var ind = _lastSelectedToItemIndex >= items.Count? items.Count - 1 : _lastSelectedToItemIndex;
				items[ind].IsSelected = true;
				_lastSelectedToItemIndex = -1;
			}
		}

		#endregion

		#region Commands

		#region IncludeCommand

		private RelayCommand _includeCommand;

		public RelayCommand IncludeCommand
		{
			get { return _includeCommand ?? (_includeCommand = new RelayCommand(IncludeExecute, IncludeCanExecute)); }
		}

		protected virtual void IncludeExecute()
		{
			// The index is taken before including, while the selected items are still in the view.
			_lastSelectedFromItemIndex = GetLastSelectedItemIndex(FromView);

			foreach (var item in FromView)
			{
				if (((IFromListToListItemViewModel)item).IsSelected)
				{
					IncludeItem((T)item);
				}
			}

			InvalidateViewers();
		}

		protected virtual bool IncludeCanExecute()
		{
			return true;
		}

		#endregion

		#region IncludeAllCommand

		private RelayCommand _includeAllCommand;

		public RelayCommand IncludeAllCommand
		{
			get { return _includeAllCommand ?? (_includeAllCommand = new RelayCommand(IncludeAllExecute, IncludeAllCanExecute)); }
		}

		protected virtual void IncludeAllExecute()
		{
			// Includes everything FromView shows, which is every item not already included. No
			// selection is saved for restoring.
			foreach (var item in FromView)
			{
				IncludeItem((T)item);
			}
			InvalidateViewers();
		}

		protected virtual bool IncludeAllCanExecute()
		{
			return true;
		}

		#endregion

		#region ExcludeCommand

		private RelayCommand _excludeCommand;

		public RelayCommand ExcludeCommand
		{
			get { return _excludeCommand ?? (_excludeCommand = new RelayCommand(ExcludeExecute, ExcludeCanExecute)); }
		}

		protected virtual void ExcludeExecute()
		{
			_lastSelectedToItemIndex = GetLastSelectedItemIndex(ToView);

            // ToArray copies the selection first because ExcludeItem removes from the dictionary
            // being enumerated, which would otherwise throw.
            foreach (var item in _toDictionary.Values.Where(x => x.IsSelected).ToArray())
			{
				ExcludeItem(item);
			}
			InvalidateViewers();
		}

		protected virtual bool ExcludeCanExecute()
		{
			return true;
		}

		#endregion

		#region ExcludeAllCommand

		private RelayCommand _excludeAllCommand;

		public RelayCommand ExcludeAllCommand
		{
			get { return _excludeAllCommand ?? (_excludeAllCommand = new RelayCommand(ExcludeAllExecute, ExcludeAllCanExecute)); }
		}

		private void ExcludeAllExecute()
		{
			foreach (var item in _toDictionary.Values.ToArray())
			{
				ExcludeItem(item);
			}
			InvalidateViewers();
		}

		protected virtual bool ExcludeAllCanExecute()
		{
			return true;
		}

		#endregion

		#endregion
	}
}
