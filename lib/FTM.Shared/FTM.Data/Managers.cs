/*
 * The managers here read and write the tree file's tables through the DataManager's database.
 * Their Get methods by ID look the row up and wrap the ID in an object, or return null when there
 * is no such row, and Count runs a COUNT(*). Each creation goes through RunCommand, so it is one
 * change log entry, and the new row's ID is read back once the insert has run. Person lists are
 * sorted by a name key with ties broken by ID, and the person manager remembers the last order
 * asked for so that GetSorted can reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FTM.Data.Sort;
using FTM.Shared.Commands;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Data
{
	/// <summary>The people a tree's owner may invite: the living adults and those with an e-mail.</summary>
	public interface IFtmPersonManagerForMerge
	{
		/// <summary>The living adults (or of unknown age) and the people with an e-mail, that the filter keeps.</summary>
		IEnumerable<IPerson> GetAdultLivingOrHasEmail(Func<IPerson, bool> filter);

		/// <summary>
		/// Those of the people that were not in the list the last time it was asked for (all of
		/// them the first time); the people given become the list seen, kept in the tree.
		/// </summary>
		IEnumerable<PersonID> FilterChangedAdultLivingOrHasEmail(IEnumerable<IPerson> persons);
	}

	public class FtmPersonManager : PersonManager, IFtmPersonManagerForMerge
	{
		private readonly DataManager _dm;
		/// <summary>
		/// The order given to the last GetSortedBySortOrder call; GetSorted passes it back in with
		/// the default name format.
		/// </summary>
		private Tuple<FtmPersonSortOrder, FtmSortDirection> _currentOrder = Tuple.Create(FtmPersonSortOrder.LastNameFirst, FtmSortDirection.Ascending);

		public FtmPersonManager(DataManager dm) { _dm = dm; }

		public override int Count => Convert.ToInt32(_dm.Db.Scalar("SELECT COUNT(*) FROM Person"));

		/// <summary>
		/// The row is checked first, so a missing ID gives null rather than a person over no row.
		/// </summary>
		public override IPerson Get(PersonID id) => _dm.Db.Row("Person", (int)id) == null ? null : new FtmPerson(_dm, id);

		/// <summary>
		/// Builds every person in ID order and stops at the first match; null when none match.
		/// </summary>
		public override IPerson Find(Predicate<IPerson> match) => GetAll().FirstOrDefault(p => match(p));

		public IList<IPerson> GetAll() => _dm.Db.Query("SELECT ID FROM Person ORDER BY ID").Select(r => (IPerson)new FtmPerson(_dm, (int)Row.L(r, "ID"))).ToList();

		public IEnumerable<IPerson> GetAdultLivingOrHasEmail(Func<IPerson, bool> filter)
		{
			// The IDs come from the NextDB person manager, which must implement the extended
			// interface, or the cast throws InvalidCastException.
			var ids = ((FTM.Data.NextDB.Managers.Extended.IExtendedDbPersonManager)_dm.NextDB.DbPersonManager).GetAdultLivingOrHasEmailIDs();
			// IDs without a row are dropped before the filter runs, so the filter never gets null;
			// ToList runs the lookups once.
			return ids.Select(id => Get(id)).Where(p => p != null && filter(p)).ToList();
		}

		public IEnumerable<PersonID> FilterChangedAdultLivingOrHasEmail(IEnumerable<IPerson> persons)
		{
			const string seenSetting = "InviteLivingRelativesSeenPersonsIds";
			// The setting holds comma-separated IDs; when it is absent the set is empty, so the
			// first call returns every person given.
			var seen = new HashSet<string>((_dm.Settings.Get(seenSetting) ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
			var ids = persons.Select(p => p.ID).ToList();
			// The setting is overwritten before the comparison. Example: seen "3,5", persons 3, 5
			// and 8 → returns 8 and stores "3,5,8"; the same call again returns nothing.
			_dm.Settings.Set(seenSetting, string.Join(",", ids.Select(id => ((int)id).ToString())));
			return ids.Where(id => !seen.Contains(((int)id).ToString())).ToList();
		}

		/// <summary>Stores a new person (one change log entry) and returns it.</summary>
		public override IPerson Create(PersonData data)
		{
			// Assigned inside the command body and read by the last lambda, which therefore gives
			// the inserted row's ID only after the body has run.
			long id = 0;
			_dm.RunCommand("Add person " + data.Name, () =>
			{
				// A null name is stored as empty strings, not NULLs.
				id = _dm.Db.Insert("Person", new Dictionary<string, object>
				{
					["Sex"] = (int)data.Sex,
					["GivenName"] = data.Name?.GivenName ?? "",
					["FamilyName"] = data.Name?.FamilyName ?? "",
					["NameSuffix"] = data.Name?.NameSuffix ?? ""
				});
			}, CommandOwner.Person, 0, CommandOperationType.Add, () => id);
			return Get((int)id);
		}

		/// <summary>The order the person lists were last sorted by; LastNameFirst ascending until then.</summary>
		public Tuple<FtmPersonSortOrder, FtmSortDirection> GetCurrentSortedOrder() => _currentOrder;

		/// <summary>Everyone, in the current order.</summary>
		public Task<IFtmPersonSortedList> GetSorted() => GetSortedBySortOrder(_currentOrder.Item1, _currentOrder.Item2, PersonFormatInfo.Default);

		/// <summary>Everyone in the given name order, people of equal names by ID; the order becomes the current one.</summary>
		public override Task<IFtmPersonSortedList> GetSortedBySortOrder(FtmPersonSortOrder order, FtmSortDirection direction, PersonFormatInfo format)
		{
			// The order becomes current at once, before the returned task has sorted anything.
			_currentOrder = Tuple.Create(order, direction);
			// The rows are read on the calling thread; only the key building and sorting run on
			// the worker thread.
			var rows = _dm.Db.Query("SELECT ID, GivenName, FamilyName, NameSuffix FROM Person");
			return Task.Run(() =>
			{
				var names = new Dictionary<int, string[]>();
				var keys = new Dictionary<int, string>();
				foreach (var r in rows)
				{
					int id = (int)Row.L(r, "ID");
					var name = new PersonName(Row.S(r, "GivenName"), Row.S(r, "FamilyName"), Row.S(r, "NameSuffix"));
					// The H orders show the name as formatted by format ("G" or "L"); the others
					// build it from the raw parts.
					bool displayed = order == FtmPersonSortOrder.LastNameFirstH || order == FtmPersonSortOrder.FirstNameFirstH;
					string given = displayed ? name.ToString("G", format) : Join(name.GivenName, name.FamilyName, name.NameSuffix);
					// Example: "John", "Smith", "Jr" → given "John Smith Jr", last "Smith, John
					// Jr"; with no family name, last is "John Jr".
					string last = displayed ? name.ToString("L", format) : (name.FamilyName.Length > 0 ? name.FamilyName + ", " : "") + Join(name.GivenName, name.NameSuffix);
					names[id] = new[] { given, last };
					// The sort key always uses the raw parts, even for the H orders, so the
					// displayed form never changes the order.
					keys[id] = order == FtmPersonSortOrder.FirstNameFirst || order == FtmPersonSortOrder.FirstNameFirstH
						? Join(name.GivenName, name.FamilyName, name.NameSuffix) : name.FamilyName + "\u0001" + Join(name.GivenName, name.NameSuffix);
				}
				// Equal keys go by ascending ID; reversing for Descending puts them in descending
				// ID order too.
				var ids = keys.Keys.OrderBy(id => keys[id], StringComparer.CurrentCultureIgnoreCase).ThenBy(id => id).ToList();
				if (direction == FtmSortDirection.Descending)
					ids.Reverse();
				return (IFtmPersonSortedList)new FtmPersonSortedList(_dm, ids, names);
			});
		}

		/// <summary>
		/// Null and empty parts are skipped, so a missing part leaves no double space.
		/// </summary>
		private static string Join(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
	}

	public class FactTypeManager : IFactTypeManager
	{
		private readonly DataManager _dm;

		public FactTypeManager(DataManager dm) { _dm = dm; }

		public IFactType Get(FactTypeID id) { var r = _dm.Db.Row("FactType", (int)id); return r == null ? null : new FtmFactType(r); }

		/// <summary>The fact types that have any of the given Info bits.</summary>
		public IList<IFactType> FindAll(FactTypeInfo info)
			=> _dm.Db.Query("SELECT * FROM FactType WHERE (Info & $p0) <> 0 ORDER BY Name", (int)info).Select(r => (IFactType)new FtmFactType(r)).ToList();
	}

	public class PlaceManager : Manager2<PlaceID, IPlace, Place>, IPlaceManager
	{
		private readonly DataManager _dm;

		public PlaceManager(DataManager dm) { _dm = dm; }

		public int Count => Convert.ToInt32(_dm.Db.Scalar("SELECT COUNT(*) FROM Place"));
		public override IPlace Get(PlaceID id) => _dm.Db.Row("Place", (int)id) == null ? null : new FtmPlace(_dm, id);
	}

	public class RelationshipManager : IRelationshipManager
	{
		private readonly DataManager _dm;

		public RelationshipManager(DataManager dm) { _dm = dm; }

		public IRelationship Get(RelationshipID id) => _dm.Db.Row("Relationship", (int)id) == null ? null : new FtmRelationship(_dm, id);

		public IRelationship Get(PersonID primary, PersonID secondary)
		{
			// Matches the couple in either order. SQLite hands back the ID as a long, so it is
			// unboxed as long before the narrowing to int; no row gives null.
			object id = _dm.Db.Scalar("SELECT ID FROM Relationship WHERE (Person1ID = $p0 AND Person2ID = $p1) OR (Person1ID = $p1 AND Person2ID = $p0)", (int)primary, (int)secondary);
			return id == null ? null : Get((RelationshipID)(int)(long)id);
		}

		/// <summary>Stores a new couple (one change log entry).</summary>
		public IRelationship Create(PersonID primary, PersonID secondary, RelationshipNature nature)
		{
			long id = 0;
			_dm.RunCommand("Add relationship", () =>
			{
				id = _dm.Db.Insert("Relationship", new Dictionary<string, object>
				{
					["Person1ID"] = primary.IsValid ? (object)(int)primary : null,
					["Person2ID"] = secondary.IsValid ? (object)(int)secondary : null,
					["Nature"] = (int)nature,
					["Status"] = (int)RelationshipStatus.Ongoing
				});
			}, CommandOwner.Relationship, 0, CommandOperationType.Add, () => id);
			return Get((RelationshipID)(int)id);
		}

		/// <summary>Adds a child to the couple (one change log entry).</summary>
		public void AddChild(RelationshipID parents, PersonID child, RelationshipNature nature = RelationshipNature.Natural)
		{
			// The change log entry is owned by the child, with the child's ID; the nature defaults
			// to Natural.
			_dm.RunCommand("Add child", () => _dm.Db.Insert("ChildRelationship", new Dictionary<string, object>
			{
				["RelationshipID"] = (int)parents,
				["PersonID"] = (int)child,
				["Nature"] = (int)nature
			}), CommandOwner.Child, (int)child, CommandOperationType.Add);
		}
	}

	public class MasterSourceManager : IMasterSourceManager
	{
		private readonly DataManager _dm;

		public MasterSourceManager(DataManager dm) { _dm = dm; }

		public int Count => Convert.ToInt32(_dm.Db.Scalar("SELECT COUNT(*) FROM MasterSource"));
		public IMasterSource Get(SourceID id) { var r = _dm.Db.Row("MasterSource", (int)id); return r == null ? null : new FtmMasterSource(_dm, id); }
	}

	public class FactManager : IFactManager
	{
		private readonly DataManager _dm;

		public FactManager(DataManager dm) { _dm = dm; }

		public int Count => Convert.ToInt32(_dm.Db.Scalar("SELECT COUNT(*) FROM Fact"));
		public IList<IFact> FindAll(FactTypeID type)
			=> _dm.Db.Query("SELECT ID FROM Fact WHERE FactTypeID = $p0 ORDER BY SortDate, ID", (int)type).Select(r => (IFact)new FtmFact(_dm, (int)Row.L(r, "ID"))).ToList();
	}

	public class CitationManager : ICitationManager
	{
		private readonly DataManager _dm;

		public CitationManager(DataManager dm) { _dm = dm; }

		public int Count => Convert.ToInt32(_dm.Db.Scalar("SELECT COUNT(*) FROM Citation"));
		public ICitation Get(CitationID id) { var r = _dm.Db.Row("Citation", (int)id); return r == null ? null : new FtmCitation(_dm, id); }
	}

	public class RepositoryManager : IRepositoryManager
	{
		private readonly DataManager _dm;

		public RepositoryManager(DataManager dm) { _dm = dm; }

		public IRepository Get(RepositoryID id) { var r = _dm.Db.Row("Repository", (int)id); return r == null ? null : new FtmRepository(_dm, id); }
	}

	/// <summary>The rows of the child relationship table (a child of a couple).</summary>
	public class FtmChildRelationshipManager
	{
		private readonly DataManager _dm;

		public FtmChildRelationshipManager(DataManager dm) { _dm = dm; }

		/// <summary>The child of the row with this ID; null when there is no such row.</summary>
		public IChild Get(long id)
		{
			var r = _dm.Db.Row("ChildRelationship", id);
			// Nature is kept as an integer and cast back to RelationshipNature; the child is
			// looked up by its stored PersonID.
			return r == null ? null : new FtmChild(_dm.People.Get((int)Row.L(r, "PersonID")), (RelationshipNature)Row.L(r, "Nature"));
		}
	}

	/// <summary>The managers of the tree's tables that callers reach past IDataService.</summary>
	public interface IManagersProvider
	{
		FtmChildRelationshipManager FtmChildRelationshipManager { get; }
	}
}
