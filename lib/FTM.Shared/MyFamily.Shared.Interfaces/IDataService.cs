/*
 * Declares the managers through which the library reads and changes an open tree, one for each
 * kind of record, and IDataService, which gathers them. IDataService also holds the file state,
 * the home and current person, the history list, auto-save control and the saved filters with
 * their items. People is typed as the PersonManager class, while each other manager is an
 * interface. Records are fetched by typed keys such as PersonID, and new ones are made from value
 * objects such as PersonData.
 */
using System;
using System.Collections.Generic;

namespace MyFamily.Shared.Interfaces
{
	public interface IPersonManager
	{
		int Count { get; }
		IPerson Get(PersonID id);
		IPerson Create(PersonData data);
		IPerson Find(Predicate<IPerson> match);
	}

	public interface IFactTypeManager
	{
		IFactType Get(FactTypeID id);
		/// <summary>
		/// FactTypeInfo is a [Flags] enum, so one argument can combine bits such as Date | Place.
		/// </summary>
		IList<IFactType> FindAll(FactTypeInfo info);
	}

	public interface IFactManager
	{
		int Count { get; }
		/// <summary>The tree's facts of one type, people's and relationships'.</summary>
		IList<IFact> FindAll(FactTypeID type);
	}

	public interface IPlaceManager
	{
		int Count { get; }
		IPlace Get(PlaceID id);
	}

	public interface IRelationshipManager
	{
		IRelationship Get(RelationshipID id);
		IRelationship Get(PersonID primary, PersonID secondary);
		IRelationship Create(PersonID primary, PersonID secondary, RelationshipNature nature);
	}

	public interface IMasterSourceManager
	{
		int Count { get; }
		IMasterSource Get(SourceID id);
	}

	public interface IRepositoryManager
	{
		IRepository Get(RepositoryID id);
	}

	public interface ICitationManager
	{
		int Count { get; }
		ICitation Get(CitationID id);
	}

	/// <summary>The open tree as the library sees it.</summary>
	public interface IDataService : IMediaContainer
	{
		string FileName { get; }
		bool IsReadOnly { get; }
		bool IsDisposed { get; }
		PersonManager People { get; }
		IFactTypeManager FactTypes { get; }
		IFactManager Facts { get; }
		IPlaceManager Places { get; }
		IRelationshipManager Relationships { get; }
		IMasterSourceManager MasterSources { get; }
		ICitationManager Citations { get; }
		IRepositoryManager Repositories { get; }
		MyFamily.Shared.StickyNoteManager StickyNoteManager { get; }
		FTM.Data.IDynamicFilterManager DynamicFilter { get; }
		/// <summary>
		/// HomePerson can be set directly, but this interface changes CurrentPerson only through
		/// SetCurrentPerson.
		/// </summary>
		PersonID HomePerson { get; set; }
		PersonID CurrentPerson { get; }
		void SetCurrentPerson(PersonID id);
		void DeletePerson(PersonID id);
		/// <summary>
		/// The overload that takes an ID returns nothing; this one hands back the deleted person's
		/// values as a PersonData.
		/// </summary>
		PersonData DeletePerson(IPerson person);
		List<string> GetSurnames();
		int SurnameCount { get; }
		int MarriageCount { get; }
		int GetGenerationCount(PersonID id);
		void SuspendAutoSaveAllChanges();
		/// <summary>The kind of categories (the category editor's CategoryType) with this ID; null when there is none.</summary>
		string GetCategoryTypeById(int id);

		/// <summary>The records visited, oldest first (the history list).</summary>
		IList<FTM.Shared.HistoryEntry> GetAllHistory();
		void AddHistoryEntry(FTM.Shared.HistoryEntry entry);
		void RemoveHistoryEntry(FTM.Shared.HistoryEntry entry);
		bool RemoveTopHistoryEntry();
		void ResumeAutoSaveAllChanges();

		IList<IPersonGroupInfo> GetDynamicFilters();
		int[] GetAllDynamicFilterItemIds(int filterId);
		/// <summary>
		/// The out parameters run json, sql, operationId, includeId, isInclude, orderNum,
		/// invalidatingTables, parent. UpdateDynamicFilterItem puts invalidatingTables after
		/// parent, and AddDynamicFilterItem puts it before parent and takes no orderNum. Match
		/// values copied between these calls by name, not by position.
		/// </summary>
		void GetDynamicFilterItem(int itemId, out string json, out string sql, out int operationId, out int includeId, out int isInclude, out int orderNum, out long invalidatingTables, out int parent);
		IEnumerable<long> GetDynamicFilterPersons(int filterId);
		List<int> GetPersonsFromFilterData(IList<Tuple<string, int>> items);
		int GetPersonsCountInFilterItemList(int itemId);
		/// <summary>The people the saved list item selects (its SQL run against the tree).</summary>
		List<int> GetPersonsFromFilterItemList(int itemId);
		int AddDynamicFilterItem(long filterId, string json, string sql, int operationId, int includeId, int isInclude, long invalidatingTables, int parent);
		int AddOldVersionDynamicFilterItem(long filterId, int oldItemId, string json, string sql, int operationId, int includeId, int isInclude, int orderNum, int parent);
		void UpdateDynamicFilterItem(int itemId, long filterId, string json, string sql, int operationId, int includeId, int isInclude, int orderNum, int parent, long invalidatingTables);
		void RemoveDynamicFilterItem(int itemId);
		void RefreshDynamicFilter(int filterId);
		void QueueRefreshDynamicFilter(int filterId);
	}
}
