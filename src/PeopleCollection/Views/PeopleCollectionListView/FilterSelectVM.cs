/*
 * Backs a dialog for choosing one saved list. Each person group is wrapped as a FilterItem in
 * Filters, and the user selects one and may rename it. OK is enabled only while a filter is
 * selected, and it closes the window with a true result. Renames follow the same rule as in
 * FilterSaveEditDialogVM: a blank title is refused, and any other is replaced by the title
 * SavedListsVM suggests against the other filters' titles.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using FTM.Shared;
using FTM.Shared.ViewModels;
using MyFamily.Shared.Interfaces;
using FTM.Data.DB;
using System;
using System.Linq;

namespace FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView
{
	public class FilterSelectVM : ViewModelBase
	{
		#region fields

		private readonly ObservableCollection<FilterItem> _filters = new ObservableCollection<FilterItem>();

		private FilterItem _selectedFilter;

		private RelayCommand<Window> _okCommand;

		#endregion

		#region ctor

		public FilterSelectVM(IEnumerable<IPersonGroupInfo> personGroups)
		{
			foreach (var group in personGroups)
			{
				var filter = new FilterItem(group);
				_filters.Add(filter);
			}
		}

		#endregion

		#region public properties

		public IList<FilterItem> Filters => _filters;
		public FilterItem SelectedFilter
		{
			get => _selectedFilter;
			set
			{
				if (_selectedFilter == value) return;
				_selectedFilter = value;
				RaisePropertyChanged("SelectedFilter");
				RaisePropertyChanged("FilterTitle");
				// OK depends on the selection, so its can-execute state is re-queried.
				OkCommand.RaiseCanExecuteChanged();
			}
		}

		
		public string FilterTitle
		{
			get => _selectedFilter?.FilterTitle ?? string.Empty;
			set
			{
				if (_selectedFilter == null) return;
				if (_selectedFilter.FilterTitle == value) return;
				// Blank input keeps the old title; the notification is raised either way so the
				// bound text shows the stored title.
				if (ValidateFilterTitle(value, _selectedFilter.FilterGroupId, out string validatedTitle))
				{
					_selectedFilter.FilterTitle = validatedTitle;
				}

				RaisePropertyChanged("FilterTitle");
			}
		}

		/// <summary>
		/// Validates filter title, returns whether the title is valid for new filter or is another title suggested.
		/// </summary>
		/// <param name="title">title</param>
		/// <param name="id">id of edited filter. Should be equal to 0 when creating new filter.</param>
		/// <param name="validatedTitle">validated title</param>
		/// <returns>True if filter title valid</returns>
		private bool ValidateFilterTitle(string title, long id, out string validatedTitle)
		{
			if (!string.IsNullOrWhiteSpace(title))
			{
				try
				{
					// Filters sharing the edited id are left out of the comparison, so a filter
					// does not clash with its own title.
					var titles = Filters.Where(ff => ff.FilterGroupId != id).Select(fff => fff.FilterTitle);
					validatedTitle = SavedListsVM.GetSuggestedTitleForNewFilter(title, titles);
					return true;
				}
				catch (Exception)
				{
					// ignored
				}
			}
			validatedTitle = string.Empty;
			return false;
		}
		#endregion

		#region OkCommand

		public RelayCommand<Window> OkCommand => _okCommand ?? (_okCommand = new RelayCommand<Window>(OkCommandExecute, OkCommandCanExecute));

		private void OkCommandExecute(Window window)
		{
			// Closes a window shown with ShowDialog with a true result; the caller reads the
			// choice from SelectedFilter.
			window.DialogResult = true;
		}

		private bool OkCommandCanExecute(Window window)
		{
			return SelectedFilter != null;
		}

		#endregion
	}
}
