/*
 * The Build and Run methods turn a choice made in the dialog into PersonFilterParameters, each an
 * ExpandoObject holding Type, Conditions, Value and MatchAll plus members of its kind. Run hands
 * each criterion's JSON to SQLGenerator, sends the resulting SQL to DataService and stores the
 * matching person IDs in FilterList, which every run replaces. DataService must be set before any
 * call that runs a criterion. MasterList is optional and decides which people are kept and their
 * order.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using FTM.Data.DB.SQLite;
using FTM.Data.Sort;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.People.Collection
{
	/// <summary>
	/// Presenter of the filter-in/out picker: the fact lists it offers, and the people of the master
	/// list that meet the chosen criterion (FilterList). A criterion is run as the filter item the
	/// dialog saves (its JSON, turned into SQL by SQLGenerator).
	/// </summary>
	public class PeopleFilterInOutDialogPresenter : IDisposable
	{
		/// <summary>
		/// This order is the order of GetFactList's vital list; a type that DataService.FactTypes
		/// doesn't return is left out there instead of giving a null entry.
		/// </summary>
		private static readonly FactTypeID[] VitalFacts = { FactTypeID.Name, FactTypeID.Sex, FactTypeID.Birth, FactTypeID.Marriage, FactTypeID.Death };

		public IPeopleFilterInOutDialog View { get; set; }
		[ServiceDependency]
		public IDataService DataService { get; set; }
		public IFtmPersonSortedList MasterList { get; set; }
		public List<PersonID> FilterList { get; private set; }

		/// <summary>The vital facts (name, sex, birth, marriage, death), or every fact type of the tree.</summary>
		public List<IFactType> GetFactList(bool vital)
		{
			// Without an injected data service there are no fact types to offer, so the list is
			// empty.
			if (DataService == null)
				return new List<IFactType>();
			if (vital)
				return VitalFacts.Select(id => DataService.FactTypes.Get(id)).Where(ft => ft != null).ToList();
			return DataService.FactTypes.FindAll(FactTypeInfo.FactTypeInfoMask).ToList();
		}

		/// <summary>The "Other" criteria, in the order of FilterType.FactType to StickyNotes.</summary>
		public List<string> GetOtherList()
		{
			return new List<string> {
				GlobalStrings.PeopleFilter_OtherList_AnyFact, GlobalStrings.PeopleFilter_OtherList_AllDates,
				GlobalStrings.PeopleFilter_OtherList_AllFields, GlobalStrings.PeopleFilter_OtherList_AllPlaces,
				GlobalStrings.PeopleFilter_OtherList_AllDesc, GlobalStrings.PeopleFilter_OtherList_AllNote,
				GlobalStrings.PeopleFilter_OtherList_Media, GlobalStrings.PeopleFilter_OtherList_MediaInfo,
				GlobalStrings.PeopleFilter_OtherList_MediaNote, GlobalStrings.PeopleFilter_OtherList_SourceInfo,
				GlobalStrings.PeopleFilter_OtherList_SourceNote, GlobalStrings.PeopleFilter_OtherList_SpouseCount,
				GlobalStrings.PeopleFilter_OtherList_ChildRelNature, GlobalStrings.PeopleFilter_OtherList_RelStatus,
				GlobalStrings.PeopleFilter_OtherList_UnionRelNature, GlobalStrings.StickyNotes
			};
		}

		/// <summary>
		/// Same body as RunFactFilter below: one criterion is built and run, and FilterList is
		/// replaced.
		/// </summary>
		public void BuildVitalFilter(IFactType type, FilterPart part, FactTypeInfo info, FilterCriteria criteria, string value, IDate date, bool all, bool secondaryFacts)
		{
			Run(BuildFactFilterParams(type, part, info, criteria, value, date, all, secondaryFacts));
		}

		public void RunFactFilter(IFactType type, FilterPart part, FactTypeInfo info, FilterCriteria criteria, string value, IDate date, bool all, bool secondaryFacts)
		{
			Run(BuildFactFilterParams(type, part, info, criteria, value, date, all, secondaryFacts));
		}

		/// <summary>People meeting any of the criteria.</summary>
		public void RunFactFilter(List<PersonFilterParameters> factList)
		{
			Run(factList.ToArray());
		}

		public PersonFilterParameters BuildFactFilterParams(IFactType type, FilterPart part, FactTypeInfo info, FilterCriteria criteria, string value, IDate date, bool all, bool secondaryFacts)
		{
			FilterFactTypeInfo factInfo;
			// Which part of the fact the criterion looks at: a value part means the description
			// when info is Description and any data otherwise, as does every part not listed.
			switch (part)
			{
				case FilterPart.Filter_Date: factInfo = FilterFactTypeInfo.Date; break;
				case FilterPart.Filter_Place: factInfo = FilterFactTypeInfo.Place; break;
				case FilterPart.Filter_Value: factInfo = info == FactTypeInfo.Description ? FilterFactTypeInfo.Description : FilterFactTypeInfo.AnyData; break;
				default: factInfo = FilterFactTypeInfo.AnyData; break;
			}
			FilterType filterType;
			// A chosen fact type always gives AllFields, with FactType added below; without one
			// the part picks a search over all facts, e.g. Filter_Place with no type gives
			// AllPlaces, and unlisted parts give FactType.
			if (type != null)
				filterType = FilterType.AllFields;
			else if (part == FilterPart.Filter_Date)
				filterType = FilterType.AllDates;
			else if (part == FilterPart.Filter_Place)
				filterType = FilterType.AllPlaces;
			else if (part == FilterPart.Filter_Value)
				filterType = FilterType.AllDescriptions;
			else
				filterType = FilterType.FactType;
			// A given date takes the place of the text value, and its ToString is what Value
			// holds.
			ExpandoObject json = Json(filterType, criteria, date?.ToString() ?? value, all);
			IDictionary<string, object> members = json;
			members["FactTypeInfo"] = (int)factInfo;
			// FactType is added only with a chosen type; IncludeAlternateFacts is always written.
			if (type != null)
				members["FactType"] = (int)type.ID;
			members["IncludeAlternateFacts"] = secondaryFacts;
			return new PersonFilterParameters(json);
		}

		public void BuildAllNoteFilter(FilterCriteria criteria, string value, bool all)
		{
			Run(new PersonFilterParameters(Json(FilterType.AllNotes, criteria, value, all)));
		}

		public void BuildAllMediaFilter(FilterCriteria criteria, string value, bool all, FilterPart part)
		{
			// The photo part gives AllMedia, audio gives MediaInfo, and any other part gives
			// MediaNote.
			FilterType type = part == FilterPart.Filter_MediaPhoto ? FilterType.AllMedia : part == FilterPart.Filter_MediaAudio ? FilterType.MediaInfo : FilterType.MediaNote;
			Run(new PersonFilterParameters(Json(type, criteria, value, all)));
		}

		public void BuildAllSourceFilter(FilterCriteria criteria, string value, bool all, bool info)
		{
			Run(new PersonFilterParameters(Json(info ? FilterType.SourceInfo : FilterType.SourceNote, criteria, value, all)));
		}

		public void BuildAllRelationshipFilter(FilterCriteria criteria, int value, FilterPart part)
		{
			FilterType type;
			switch (part)
			{
				case FilterPart.Filter_RelationshipCount: type = FilterType.ManyPersons_SpouseCount; break;
				case FilterPart.Filter_RelationshipChildNature: type = FilterType.ChildRelNature; break;
				case FilterPart.Filter_RelationshipStatus: type = FilterType.Family_Status; break;
				default: type = FilterType.UnionRelNature; break;
			}
			// The number goes in twice, as text in Value and as an integer in PredefinedValue;
			// MatchAll is always false here.
			ExpandoObject json = Json(type, criteria, value.ToString(), false);
			((IDictionary<string, object>)json)["PredefinedValue"] = value;
			Run(new PersonFilterParameters(json));
		}

		public void BuildAllStickyNoteFilter(FilterCriteria criteria, string value, bool all)
		{
			Run(new PersonFilterParameters(Json(FilterType.StickyNotes, criteria, value, all)));
		}

		/// <summary>
		/// Builds the four members every criterion holds; callers add the members of their kind
		/// afterwards.
		/// </summary>
		private static ExpandoObject Json(FilterType type, FilterCriteria criteria, string value, bool all)
		{
			var json = new ExpandoObject();
			IDictionary<string, object> members = json;
			members["Type"] = (int)type;
			members["Conditions"] = (int)criteria;
			members["Value"] = value;
			members["MatchAll"] = all;
			return json;
		}

		/// <summary>Runs the criteria (people meeting any of them) and keeps those of the master list, in its order.</summary>
		private void Run(params PersonFilterParameters[] criteria)
		{
			// A fresh list at each run, so FilterList holds just the last run's result.
			FilterList = new List<PersonID>();
			var generator = new SQLGenerator(DataService);
			// Each criterion becomes a pair of its generated SQL and the number 1; the IDs from
			// all of them go into a set, so a person matching several criteria is counted once.
			var found = new HashSet<int>(DataService.GetPersonsFromFilterData(criteria.Select(c => Tuple.Create(generator.GenerateSQL(c.Json), 1)).ToList()));
			if (MasterList == null)
			{
				// Without a master list the result is sorted by ID, e.g. found {7, 3} gives [3,
				// 7].
				FilterList.AddRange(found.OrderBy(id => id).Select(id => (PersonID)id));
				return;
			}
			// With a master list, found people outside it are dropped and the rest follow its
			// GetOrderedIDs order.
			foreach (int id in MasterList.GetOrderedIDs())
				if (found.Contains(id))
					FilterList.Add(id);
		}

		public void Dispose()
		{
			// Drops only the view reference; DataService, MasterList and FilterList stay set.
			View = null;
		}
	}
}
