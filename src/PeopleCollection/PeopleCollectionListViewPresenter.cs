using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Settings = FTM.Shared.Settings;

namespace FTM.UI.Common.PeopleCollection
{
	/// <summary>
	/// The presenter of the people index. It keeps the rows of the list shown (everyone, a saved
	/// list's people, the bookmarks or the people visited) in the chosen sort, and selects a
	/// person everywhere through the "PersonSelected" event. Indexes it takes and gives are person
	/// rows: the view adds its group header rows itself.
	/// </summary>
	public class PeopleCollectionListViewPresenter : Presenter<IPeopleCollectionListView>, IPeopleFilterSupport
	{
		public const string BookmarksSetting = "Bookmarks";
		public const int MruSize = 10;

		private IDataService _dataService;
		private FiltersVM _filters;
		private PersonSortOrder _sortOrder = PersonSortOrder.FamilyName;
		private PersonListDisplayType _listType = PersonListDisplayType.Index;
		private bool _filterApplied;
		private List<int> _rows = new List<int>();
		private List<string> _names = new List<string>();
		private List<int> _years = new List<int>();
		private PersonID _selected;

		[EventPublication("PersonSelected", PublicationScope.Global)]
		public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PersonSelected;

		public bool IsDisposed { get; private set; }

		internal FiltersVM Filters => _filters;

		/// <summary>The filter applied to the index, saved or not.</summary>
		public FilterItem Filter { get; set; }

		/// <summary>The saved list the index is refined by: the filter applied.</summary>
		public FilterItem Refine
		{
			get => Filter;
			set => Filter = value;
		}

		public int CountItems => _rows.Count;

		/// <summary>The recent persons, newest first: the program's one list, the root state's "PersonMru".</summary>
		public IEnumerable<IPerson> PersonMru => WorkItem?.RootWorkItem?.State["PersonMru"] as List<IPerson> ?? new List<IPerson>();

		private IDataService DataService => _dataService ?? (_dataService = WorkItem?.RootWorkItem?.Services.Get<IDataService>());

		private IHistoryListService History => WorkItem?.RootWorkItem?.Services.Get<IHistoryListService>();

		private string NameFormat => _sortOrder == PersonSortOrder.GivenName ? "G" : "L";

		protected override void OnViewSet()
		{
			if (_filters == null && DataService != null)
				_filters = new FiltersVM(this, DataService, WorkItem.RootWorkItem.Services.Get<IMessageBoxService>());
			if (DataService != null && DataService.CurrentPerson.IsValid)
				_selected = DataService.CurrentPerson;
		}

		#region Rows

		public PersonSortOrder GetSortOrder() => _sortOrder;

		/// <summary>The name order inside the date sorts: family name first.</summary>
		public PersonSortOrder GetSecondarySortOrder() => PersonSortOrder.FamilyName;

		public void SetSortOrder(PersonSortOrder sortOrder)
		{
			_sortOrder = sortOrder;
			Reload();
		}

		/// <summary>Index shows everyone (or the applied filter's people), Bookmark the bookmarks, History the people visited (the history list service's).</summary>
		public void SetListType(PersonListDisplayType listType, bool refresh)
		{
			if (listType == PersonListDisplayType.Filter || listType == PersonListDisplayType.Index)
			{
				_filterApplied = listType == PersonListDisplayType.Filter;
				_listType = PersonListDisplayType.Index;
			}
			else
			{
				_listType = listType;
			}
			Reload();
			View?.Refresh();
		}

		/// <summary>Back to the index, filtered when the saved-lists bar applies a filter.</summary>
		public void SetFilterListType()
		{
			SetListType(_filterApplied ? PersonListDisplayType.Filter : PersonListDisplayType.Index, true);
		}

		/// <summary>A saved list was changed or picked again: its people are read anew.</summary>
		public void UpdateFilter(FilterItem item)
		{
			if (item == null)
				return;
			if (item.FilterGroupId > 0 && DataService != null)
				item.FilteredList = DataService.GetDynamicFilterPersons((int)item.FilterGroupId).Select(x => (int)x).ToList();
			Filter = item;
			if (_filterApplied)
			{
				Reload();
				View?.Refresh();
			}
		}

		private IEnumerable<int> SourceIds()
		{
			switch (_listType)
			{
				case PersonListDisplayType.Bookmark:
					return GetBookmarks();
				case PersonListDisplayType.History:
					return History?.GetHistoryList(HistoryEntryType.Person).Select(e => e.ID) ?? new int[0];
				default:
					return _filterApplied && Filter?.FilteredList != null ? Filter.FilteredList : null;
			}
		}

		private List<int> GetBookmarks()
		{
			var text = (DataService as DataManager)?.NextDB.DbSettingsManager.Get(BookmarksSetting);
			return string.IsNullOrEmpty(text) ? new List<int>() : text.Split(',').Select(int.Parse).ToList();
		}

		/// <summary>
		/// Builds the rows: the names in the chosen name order (the date sorts start from family
		/// name order), then for a date sort a stable sort by the fact's date, people with no
		/// dated fact last (year SDNDate.MaxYear); the sticky-note sort puts people with notes first.
		/// </summary>
		private void Reload()
		{
			var dm = DataService;
			if (dm == null || dm.IsDisposed)
			{
				_rows = new List<int>();
				_names = new List<string>();
				_years = new List<int>();
				return;
			}

			var nameOrder = _sortOrder == PersonSortOrder.GivenName ? FtmPersonSortOrder.FirstNameFirstH : FtmPersonSortOrder.LastNameFirstH;
			IFtmPersonSortedList sorted = dm.People.GetSortedBySortOrder(nameOrder, FtmSortDirection.Ascending, PersonFormatInfo.Default).Result;
			var ids = sorted.GetOrderedIDs();
			var source = SourceIds();
			if (source != null)
			{
				var wanted = new HashSet<int>(source);
				ids = _listType == PersonListDisplayType.History ? source.Where(id => dm.People.Get(id) != null).ToList() : ids.Where(wanted.Contains).ToList();
			}

			var people = ids.Select(id => dm.People.Get(id)).Where(p => p != null).ToList();
			switch (_sortOrder)
			{
				case PersonSortOrder.BirthDate:
				case PersonSortOrder.MarrDate:
				case PersonSortOrder.DeathDate:
					people = people.Select((p, i) => (p, i, d: DateOf(p)?.SortValue ?? 0)).OrderBy(x => x.d == 0 ? int.MaxValue : x.d).ThenBy(x => x.i).Select(x => x.p).ToList();
					break;
				case PersonSortOrder.StickyNote:
					people = people.Select((p, i) => (p, i, n: StickyNoteCount(p))).OrderBy(x => x.n > 0 ? 0 : 1).ThenBy(x => x.i).Select(x => x.p).ToList();
					break;
			}
			_rows = people.Select(p => (int)p.ID).ToList();
			_names = people.Select(p => p.ToString(NameFormat)).ToList();
			_years = people.Select(p => DateOf(p)?.Year ?? SDNDate.MaxYear).ToList();
		}

		private IDate DateOf(IPerson person)
		{
			switch (_sortOrder)
			{
				case PersonSortOrder.BirthDate:
					return person.Birth?.Date;
				case PersonSortOrder.MarrDate:
					return person.Marriage?.Date;
				case PersonSortOrder.DeathDate:
					return person.Death?.Date;
			}
			return null;
		}

		private static int StickyNoteCount(IPerson person) => (person as IStickyNoteContainer)?.GetStickyNoteCount() ?? 0;

		public List<int> GetAllSortedBirthDateYears() => _sortOrder == PersonSortOrder.BirthDate ? _years.ToList() : new List<int>();

		public List<int> GetAllSortedMarriageDateYears() => _sortOrder == PersonSortOrder.MarrDate ? _years.ToList() : new List<int>();

		public List<int> GetAllSortedDeathDateYears() => _sortOrder == PersonSortOrder.DeathDate ? _years.ToList() : new List<int>();

		public int CountPeopleWithStickyNotes() => _rows.Count(id => StickyNoteCount(DataService.People.Get(id)) > 0);

		public PersonInfo GetPersonInfo(int index)
		{
			var info = new PersonInfo { NameFormat = NameFormat };
			if (index < 0 || index >= _rows.Count || DataService == null || DataService.IsDisposed)
				return info;
			info.Person = DataService.People.Get(_rows[index]);
			info.IsHomePerson = DataService.HomePerson == _rows[index];
			info.IsBookmarked = GetBookmarks().Contains(_rows[index]);
			return info;
		}

		public int GetPersonIndex(PersonID id) => _rows.IndexOf((int)id);

		public int GetSelectedPersonIndex() => _selected.IsValid ? GetPersonIndex(_selected) : -1;

		public int GetHomePersonIndex() => DataService == null ? -1 : GetPersonIndex(DataService.HomePerson);

		public string BuildToolTip(int index)
		{
			var person = GetPersonInfo(index).Person;
			if (person == null)
				return string.Empty;
			if (_listType == PersonListDisplayType.History)
				return History?.RetrieveHistoryTooltip(person.ID, HistoryEntryType.Person) ?? string.Empty;
			string birth = person.Birth?.Date?.ToString() ?? string.Empty;
			string death = person.Death?.Date?.ToString() ?? string.Empty;
			return person.ToString("G") + (birth.Length + death.Length > 0 ? Environment.NewLine + birth + " - " + death : string.Empty);
		}

		#endregion

		#region Selection and find

		public void SelectPerson(int index)
		{
			SelectPerson(GetPersonInfo(index).Person);
		}

		/// <summary>Selects the person everywhere: the tree's current person and the "PersonSelected" event (the program records the visit and the recent persons of every selection).</summary>
		public void SelectPerson(IPerson person)
		{
			if (person == null)
				return;
			_selected = person.ID;
			DataService?.SetCurrentPerson(person.ID);
			if (WorkItem?.RootWorkItem != null)
				WorkItem.RootWorkItem.State["SelectedPerson"] = person;
			PersonSelected?.Invoke(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
		}

		/// <summary>A person selected elsewhere is selected in the list too; any selection is in the recent persons.</summary>
		[EventSubscription("PersonSelected", ThreadOption.UserInterface)]
		public void OnPersonSelected(object sender, EventArgs<Tuple<IPerson, bool>> e)
		{
			View?.UpdatePersonMru();
			if (sender == this || e?.Data?.Item1 == null)
				return;
			_selected = e.Data.Item1.ID;
			View?.SelectIndex(GetSelectedPersonIndex());
		}

		/// <summary>The first row whose name, as shown, contains the text; -1 when none.</summary>
		public int FindPersonByContainsName(string text) => FindNext(text, 0);

		private int FindNext(string text, int start)
		{
			if (string.IsNullOrWhiteSpace(text))
				return -1;
			for (int i = Math.Max(0, start); i < _names.Count; i++)
				if (_names[i].IndexOf(text.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0)
					return i;
			return -1;
		}

		private int FindPrev(string text, int start)
		{
			if (string.IsNullOrWhiteSpace(text))
				return -1;
			for (int i = Math.Min(start, _names.Count - 1); i >= 0; i--)
				if (_names[i].IndexOf(text.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0)
					return i;
			return -1;
		}

		/// <summary>Selects the next match from the row on; nothing changes when there is none.</summary>
		public void FindByContainsNext(string text, int start)
		{
			SelectFound(FindNext(text, start));
		}

		public void FindByContainsPrev(string text, int start)
		{
			SelectFound(FindPrev(text, start));
		}

		private void SelectFound(int index)
		{
			if (index < 0)
				return;
			SelectPerson(index);
			View?.SelectIndex(index);
		}

		public void GotoHomePerson()
		{
			var index = GetHomePersonIndex();
			if (index < 0)
				return;
			SelectPerson(index);
			View?.SelectIndex(index);
		}

		#endregion

		#region Commands

		public void InternalViewDetails()
		{
			WorkItem.Commands["People_ViewPerson"].Execute();
		}

		public void DeletePerson()
		{
			WorkItem.Commands["DeletePerson"].Execute();
		}

		public void SetNameOptions(bool useAKA, bool useAKAAdditionalEntry, bool useMarriedName, bool useTitles)
		{
			Settings.Default.NameOptionsUseAKA = useAKA;
			Settings.Default.NameOptionsUseAKAAdditionalEntry = useAKAAdditionalEntry;
			Settings.Default.NameOptionsUseMarriedName = useMarriedName;
			Settings.Default.NameOptionsUseTitle = useTitles;
			Reload();
			View?.ClearPeopleIndexCache();
			View?.Refresh();
		}

		public void OnEnlarged(bool enlarged)
		{
			View?.Refresh();
		}

		#endregion

		#region Colours

		/// <summary>Colour coding needs colour groups; the tree's saved lists with a colour are such groups.</summary>
		public bool IsAnyColorGroup()
		{
			return DataService?.GetDynamicFilters()?.Any(g => g.GroupColor.HasValue) ?? false;
		}

		public Task<IEnumerable<Color>> GetColorsForPersonAsync(int personId, CancellationToken ct = default(CancellationToken))
		{
			var groups = DataService?.GetDynamicFilters()?.Where(g => g.GroupColor.HasValue).ToList() ?? new List<IPersonGroupInfo>();
			var colors = groups.Where(g => DataService.GetDynamicFilterPersons((int)g.GroupID).Contains(personId)).Select(g => Color.FromArgb(g.GroupColor.Value)).ToList();
			return Task.FromResult((IEnumerable<Color>)colors);
		}

		#endregion

		#region Filters

		/// <summary>
		/// Opens the people filter on the filter; on OK the filter holds the chosen people and, when
		/// asked, is applied to the index. Returns whether the filter has people.
		/// </summary>
		public bool FilterPersonList(bool createNewFilter, ref FilterItem filter, bool setFilterInIndex, out bool cancelled, bool forceSetSaveButton = false)
		{
			var changed = filter as ChangedFilterItem ?? new ChangedFilterItem(filter);
			var people = ShowPeopleFilterDialog(filter.FilteredList ?? new List<int>(), changed, out cancelled, forceSetSaveButton);
			if (cancelled)
				return false;
			changed.FilteredList = people;
			filter = changed;
			if (setFilterInIndex)
			{
				Filter = changed;
				_filterApplied = people.Count > 0;
				Reload();
			}
			return people.Count > 0;
		}

		public List<int> ShowPeopleFilterDialog(List<int> sourceFilter, ChangedFilterItem filter, out bool cancelled, bool forceSetSaveButton = false)
		{
			var dialog = WorkItem.Items.AddNew<PeopleFilterDialog>();
			try
			{
				var people = (FtmPersonManager)DataService.People;
				var order = Settings.Default.NameOptionsUseAKA || Settings.Default.NameOptionsUseTitle || Settings.Default.NameOptionsUseMarriedName
					? FtmPersonSortOrder.LastNameFirstH : FtmPersonSortOrder.LastNameFirst;
				dialog.SetPersonListTask(people.GetSortedBySortOrder(order, FtmSortDirection.Ascending, PersonFormatInfo.Default),
					people.GetSortedBySortOrder(order, FtmSortDirection.Ascending, PersonFormatInfo.Default));
				dialog.FilterList = sourceFilter;
				filter.FilteredList = sourceFilter;
				dialog.ViewModel = filter;
				dialog.DataManager = DataService;
				if (forceSetSaveButton)
					dialog.SetForceUseOfSaveButtonText();
				cancelled = dialog.ShowDialog() != DialogResult.OK;
				return cancelled ? sourceFilter : dialog.FilterList.ToList();
			}
			finally
			{
				WorkItem.Items.Remove(dialog);
				dialog.Dispose();
			}
		}

		/// <summary>
		/// Before another saved list is picked, an unsaved filter in use may be saved: the user is
		/// asked, and Save runs the saved-lists bar's save.
		/// </summary>
		public void SaveUnsavedFilter(string description)
		{
			if (Filter == null || Filter.IsSaved || !_filterApplied || !Settings.Default.ShowFilterNotSaveDialog)
				return;
			var answer = MessageBox.Show(description, string.Empty, MessageBoxButtons.YesNo);
			if (answer == DialogResult.Yes)
				_filters?.SaveCommandExecuteCheckRefresh();
		}

		#endregion

		public override void Dispose()
		{
			IsDisposed = true;
			base.Dispose();
		}
	}
}
