/*
 * Builds the tree's database facade, in which FtmDatabaseNext creates each row manager once over
 * the same DataManager or its TreeDb. Settings are name/value text rows of the Setting table, and
 * typed properties parse them on every access. Saved lists keep their people in
 * DynamicFilterPerson and their steps in DynamicFilterItem. Adding a step or invalidating a list
 * clears ResultSetIsReady, which marks its stored result stale. FtmStorage reports which media
 * have a non-empty backup copy in a folder. A counter tracks nested suspension of update
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Data.DB;
using FTM.Data.NextDB.Managers;
using FTM.Data.DF.DataObjectProvider;
using FTM.Data.DF.DataObjectProvider.Journal;
using MyFamily.Shared.Interfaces;

namespace FTM.Data.NextDB
{
	/// <summary>
	/// One manager per table or area, plus the tree's storage and the switch that suspends update
	/// operations.
	/// </summary>
	public interface IFtmDatabaseNext
	{
		IDbSettingsManager DbSettingsManager { get; }
		IDbChangeLogManager DbChangeLogManager { get; }
		IDbDynamicFilterManager DbDynamicFilterManager { get; }
		IDbDynamicFilterItemManager DbDynamicFilterItemManager { get; }
		IDbContactManager DbContactManager { get; }
		IDbContactDetailManager DbContactDetailManager { get; }
		IDbPersonManager DbPersonManager { get; }
		IDbMasterSourceManager DbMasterSourceManager { get; }
		IDbFactManager DbFactManager { get; }
		IDbRelationshipManager DbRelationshipManager { get; }
		IDbChildRelationshipManager DbChildRelationshipManager { get; }
		ITreeVaultJournalProvider TreeVaultJournalJournalProvider { get; }
		/// <summary>Where the tree is stored: its file and its database managers.</summary>
		FtmStorage Storage { get; }
		/// <summary>While suspended, saved lists queued for a refresh are only marked stale (worked out again when read).</summary>
		void SuspendUpdateOperations();
		void ResumeUpdateOperations();
		bool UpdateOperationsSuspended { get; }
	}

	/// <summary>The tree's storage: its file, and the database managers over it.</summary>
	public class FtmStorage : IDatabaseManager, ICloudMediaProvider
	{
		private readonly DataManager _dm;

		public FtmStorage(DataManager dm) { _dm = dm; }

		public string FileName => _dm.FileName;

		/// <summary>
		/// Returns this same object, since FtmStorage implements both IDatabaseManager and
		/// ICloudMediaProvider.
		/// </summary>
		public IDatabaseManager IDatabaseManager() => this;

		public ICloudMediaProvider GetCloudMediaProvider() => this;

		/// <summary>The media whose copy (named by MediaBackuper.ConstructBackupName) is in the folder and not empty.</summary>
		public IEnumerable<long> GetAllExistedNotEmptyMediaIDs(string directory)
			=> _dm.Media.Where(m =>
			{
				// The copy's name comes from MediaBackuper.ConstructBackupName with the media's
				// file name and ID. A missing file or one of zero length leaves that media out.
				var copy = new System.IO.FileInfo(System.IO.Path.Combine(directory, MediaBackuper.ConstructBackupName(m.Filename, (int)m.ID)));
				return copy.Exists && copy.Length > 0;
			}).Select(m => (long)(int)m.ID).ToList();
	}

	public interface IDatabaseManager
	{
		ICloudMediaProvider GetCloudMediaProvider();
	}

	/// <summary>The tree's media as the cloud sync knows them.</summary>
	public interface ICloudMediaProvider
	{
		IEnumerable<long> GetAllExistedNotEmptyMediaIDs(string directory);
	}

	/// <summary>The tree's own settings, kept in its Setting table.</summary>
	public interface IDbSettingsManager
	{
		string Get(string name);
		int? GetInt(string name);
		void Set(string name, string value);
		bool FilePrivitized { get; set; }
		int YourselfPerson { get; set; }
		int LastVisitedWS { get; set; }
		string LastUsedPeopleSubWorkspace { get; set; }
		/// <summary>The most entries the change log keeps.</summary>
		int ChangeMacroCommandMaxCount { get; set; }
		/// <summary>The people hidden from the living relatives to invite.</summary>
		IEnumerable<PersonID> TreeIndexDialogHiddenPersonsIds { get; set; }
	}

	/// <summary>
	/// Each manager is created once in the constructor, and the properties only hand out those
	/// instances.
	/// </summary>
	public class FtmDatabaseNext : IFtmDatabaseNext, IDbManagersProvider
	{
		public FtmDatabaseNext(DataManager dm)
		{
			// Built first because the journal provider below reads the sync id through it.
			DbSettingsManager = new DbSettingsManager(dm.Db);
			// Receives this object while the constructor is still running, so managers assigned
			// later in it are not yet set at this point.
			DbChangeLogManager = new DbChangeLogManager(dm.Db, this);
			DbDynamicFilterManager = new DbDynamicFilterManager(dm);
			DbDynamicFilterItemManager = new DbDynamicFilterItemManager(dm.Db);
			DbPlaceManager = new DbPlaceManager(dm.Db);
			DbContactManager = new DbContactManager(dm.Db);
			DbContactDetailManager = new DbContactDetailManager(dm.Db);
			DbPersonManager = new DbPersonManager(dm);
			DbMasterSourceManager = new DbMasterSourceManager(dm.Db);
			DbFactManager = new DbFactManager(dm);
			// A single relationship manager is shared, and the child relationship manager uses it
			// to load each child row's couple.
			var relationships = new DbRelationshipManager(dm.Db);
			DbRelationshipManager = relationships;
			DbChildRelationshipManager = new DbChildRelationshipManager(dm.Db, relationships);
			TreeVaultJournalJournalProvider = new TreeVaultJournalProvider(DbSettingsManager);
			Storage = new FtmStorage(dm);
		}

		public IDbSettingsManager DbSettingsManager { get; }
		public IDbChangeLogManager DbChangeLogManager { get; }
		public IDbDynamicFilterManager DbDynamicFilterManager { get; }
		public IDbDynamicFilterItemManager DbDynamicFilterItemManager { get; }
		public IDbPlaceManager DbPlaceManager { get; }
		public IDbContactManager DbContactManager { get; }
		public IDbContactDetailManager DbContactDetailManager { get; }
		public IDbPersonManager DbPersonManager { get; }
		public IDbMasterSourceManager DbMasterSourceManager { get; }
		public IDbFactManager DbFactManager { get; }
		public IDbRelationshipManager DbRelationshipManager { get; }
		public IDbChildRelationshipManager DbChildRelationshipManager { get; }
		public ITreeVaultJournalProvider TreeVaultJournalJournalProvider { get; }
		public FtmStorage Storage { get; }

		/// <summary>
		/// Depth of nested SuspendUpdateOperations calls, with suspension lasting until each has a
		/// matching resume. Two suspends and then one resume leave it at 1, which is still
		/// suspended.
		/// </summary>
		private int _updatesSuspended;
		public void SuspendUpdateOperations() => _updatesSuspended++;
		public void ResumeUpdateOperations() => _updatesSuspended--;
		public bool UpdateOperationsSuspended => _updatesSuspended > 0;
	}

	/// <summary>
	/// Each property reads or writes the Setting table on every access, and nothing is cached.
	/// </summary>
	public class DbSettingsManager : IDbSettingsManager
	{
		private readonly TreeDb _db;

		public DbSettingsManager(TreeDb db) { _db = db; }

		/// <summary>
		/// The `as string` cast gives null when the query yields nothing or a value that is not
		/// text.
		/// </summary>
		public string Get(string name) => _db.Scalar("SELECT Value FROM Setting WHERE Name = $p0", name) as string;
		/// <summary>
		/// Null for an absent setting or one that does not parse as an int, such as "abc" or "1.5".
		/// </summary>
		public int? GetInt(string name) => int.TryParse(Get(name), out int v) ? v : (int?)null;
		/// <summary>
		/// Values are always stored as text, and the typed properties below convert them on each
		/// get and set.
		/// </summary>
		public void Set(string name, string value) => _db.Execute("INSERT OR REPLACE INTO Setting (Name, Value) VALUES ($p0, $p1)", name, value);

		/// <summary>
		/// Only a stored "1" reads as true; an absent, "0" or unparsable value reads false.
		/// </summary>
		public bool FilePrivitized { get => GetInt("FilePrivitized") == 1; set => Set("FilePrivitized", value ? "1" : "0"); }
		/// <summary>
		/// An absent or unparsable value reads as 0, and the same holds for LastVisitedWS.
		/// </summary>
		public int YourselfPerson { get => GetInt("YourselfPerson") ?? 0; set => Set("YourselfPerson", value.ToString()); }
		public int LastVisitedWS { get => GetInt("LastVisitedWS") ?? 0; set => Set("LastVisitedWS", value.ToString()); }
		public string LastUsedPeopleSubWorkspace { get => Get("LastUsedPeopleSubWorkspace"); set => Set("LastUsedPeopleSubWorkspace", value); }
		/// <summary>
		/// Stored under the name MacroCommandMaxCount rather than the property's name, and reads
		/// 1000 when absent or unparsable.
		/// </summary>
		public int ChangeMacroCommandMaxCount { get => GetInt("MacroCommandMaxCount") ?? 1000; set => Set("MacroCommandMaxCount", value.ToString()); }
		public IEnumerable<PersonID> TreeIndexDialogHiddenPersonsIds
		{
			// Kept as comma-separated ints, so "12,40" gives people 12 and 40. Empty entries are
			// skipped, but a non-numeric entry makes int.Parse throw FormatException.
			get => (Get("TreeIndexDialogHiddenPersonsIds") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (PersonID)int.Parse(s)).ToList();
			// The ids are written in the order given, and an empty sequence stores an empty
			// string, which reads back as no people.
			set => Set("TreeIndexDialogHiddenPersonsIds", string.Join(",", value.Select(id => ((int)id).ToString())));
		}
	}

	/// <summary>
	/// One DynamicFilter row held in memory; changes to Name, colour and ResultSetIsReady reach the
	/// table only through Save.
	/// </summary>
	public class DbDynamicFilter : IDbDynamicFilter
	{
		private readonly DataManager _dm;

		public DbDynamicFilter(DataManager dm, Dictionary<string, object> r)
		{
			_dm = dm;
			ID = Row.L(r, "ID");
			Name = Row.S(r, "Name");
			Type = (GroupType)Row.L(r, "Type");
			// A null Color column gives no colour; otherwise the stored number is used.
			GroupColor = r["Color"] == null ? (int?)null : (int)Row.L(r, "Color");
			ResultSetIsReady = Row.L(r, "ResultSetIsReady") != 0;
		}

		public long ID { get; }
		public long GroupID => ID;
		public string Name { get; set; }
		private string _personName;
		/// <summary>The name shown for the list; its own name until a view gives another (a colour group's root person).</summary>
		public string PersonName { get => _personName ?? Name; set => _personName = value; }
		public GroupType Type { get; }
		public int? GroupColor { get; private set; }
		public bool ResultSetIsReady { get; set; }
		/// <summary>
		/// These lists record no root person, so this is always PersonID.None.
		/// </summary>
		public PersonID RootPersonID => PersonID.None;
		/// <summary>
		/// Counted from the DataManager's stored people of this list on every read.
		/// </summary>
		public int PersonsCount => _dm.GetDynamicFilterPersons((int)ID).Count();

		/// <summary>
		/// Changes only the in-memory colour, and Save writes it to the row.
		/// </summary>
		public void SetSingleColor(int? color) => GroupColor = color;

		/// <summary>
		/// Goes through the facade's filter manager, which writes Name, Color and ResultSetIsReady.
		/// </summary>
		public void Save() => _dm.NextDB.DbDynamicFilterManager.SaveObject(this);

		public override string ToString() => Name;
	}

	public class DbDynamicFilterManager : IDbDynamicFilterManager
	{
		private readonly DataManager _dm;

		public DbDynamicFilterManager(DataManager dm) { _dm = dm; }

		/// <summary>A new saved list; the given people are stored as its result.</summary>
		public IDbDynamicFilter AddDynamicFilter(IEnumerable<long> personIds, string name, DynamicFilterType type, int groupType = 0, int? color = null, bool isFrozen = false, bool resultSetIsReady = false)
		{
			// The groupType goes to the Type column, which is read back as GroupType, and the
			// DynamicFilterType goes to DynamicType. Insert returns the new row's ID, which also
			// becomes the FilterID of the list's people.
			long id = _dm.Db.Insert("DynamicFilter", new Dictionary<string, object>
			{
				["Name"] = name, ["Type"] = groupType, ["DynamicType"] = (int)type, ["Color"] = color, ["IsFrozen"] = isFrozen ? 1 : 0, ["ResultSetIsReady"] = resultSetIsReady ? 1 : 0
			});
			// Rows of a removed list whose ID is given again.
			_dm.Db.Execute("DELETE FROM DynamicFilterPerson WHERE FilterID = $p0", id);
			// One DynamicFilterPerson row is inserted per given id, in the order given.
			foreach (long p in personIds)
				_dm.Db.Execute("INSERT INTO DynamicFilterPerson (FilterID, PersonID) VALUES ($p0, $p1)", id, p);
			// Read back from the table, so the returned object holds the stored values.
			return Get((int)id);
		}

		public IDbDynamicFilter Get(int id) { var r = _dm.Db.Row("DynamicFilter", id); return r == null ? null : new DbDynamicFilter(_dm, r); }

		/// <summary>
		/// Writes only Name, Color and ResultSetIsReady; Type, DynamicType and IsFrozen keep their
		/// values from the insert.
		/// </summary>
		public void SaveObject(IDbDynamicFilter filter)
			=> _dm.Db.Update("DynamicFilter", filter.ID, new Dictionary<string, object> { ["Name"] = filter.Name, ["Color"] = filter.GroupColor, ["ResultSetIsReady"] = filter.ResultSetIsReady ? 1 : 0 });

		/// <summary>Deletes the list with its items and people; true when it was stored.</summary>
		public bool RemoveObject(IDbDynamicFilter filter)
		{
			// The list's items are found through DataManager.GetAllDynamicFilterItemIds and
			// deleted one at a time before the people and the list row.
			foreach (int item in _dm.GetAllDynamicFilterItemIds((int)filter.ID))
				_dm.Db.Delete("DynamicFilterItem", item);
			_dm.Db.Execute("DELETE FROM DynamicFilterPerson WHERE FilterID = $p0", filter.ID);
			// Checked before the delete so the result tells whether a row existed. For a list that
			// is not stored, any leftover items and people are still removed and false is
			// returned.
			bool stored = _dm.Db.Row("DynamicFilter", filter.ID) != null;
			_dm.Db.Delete("DynamicFilter", filter.ID);
			return stored;
		}

		public IEnumerable<long> GetDynamicFilterPersons(int id) => _dm.GetDynamicFilterPersons(id);

		/// <summary>Marks the list's stored result stale, as a row change of the open command.</summary>
		public void InvalidateDynamicFilter(int id)
		{
			// An id with no row changes nothing.
			if (_dm.Db.Row("DynamicFilter", id) != null)
				_dm.Db.Update("DynamicFilter", id, new Dictionary<string, object> { ["ResultSetIsReady"] = 0 });
		}
	}

	public class DbDynamicFilterItemManager : IDbDynamicFilterItemManager
	{
		private readonly TreeDb _db;

		public DbDynamicFilterItemManager(TreeDb db) { _db = db; }

		/// <summary>A new item at the end of the filter's list.</summary>
		public int AddDynamicFilterItem(long filterId, string json, string sql, int operationId, int includeId, int isInclude, long invalidatingTables, int parent)
		{
			// The next OrderNum is one past the list's highest, so items 0, 1 and 2 give 3. A list
			// with no items gets 0 through COALESCE(-1) + 1.
			int order = Convert.ToInt32(_db.Scalar("SELECT COALESCE(MAX(OrderNum), -1) + 1 FROM DynamicFilterItem WHERE FilterID = $p0", filterId));
			long id = _db.Insert("DynamicFilterItem", new Dictionary<string, object>
			{
				["FilterID"] = filterId, ["Json"] = json, ["Sql"] = sql, ["OperationID"] = operationId, ["IncludeID"] = includeId,
				["IsInclude"] = isInclude, ["OrderNum"] = order, ["Parent"] = parent, ["InvalidatingTables"] = invalidatingTables
			});
			// A new step changes what the list selects, so its stored result is marked stale.
			_db.Execute("UPDATE DynamicFilter SET ResultSetIsReady = 0 WHERE ID = $p0", filterId);
			return (int)id;
		}
	}
}

namespace FTM.Data.DF.DataObjectProvider
{
	/// <summary>
	/// A saved list seen as a person group, holding its stored ID, its name, whether its stored
	/// result is current, and its colour, all written back by Save.
	/// </summary>
	public interface IDbDynamicFilter : IPersonGroupInfo
	{
		long ID { get; }
		string Name { get; set; }
		bool ResultSetIsReady { get; set; }
		void SetSingleColor(int? color);
		void Save();
	}
}

namespace FTM.Data.NextDB.Managers
{
	public interface IDbDynamicFilterManager
	{
		IDbDynamicFilter AddDynamicFilter(IEnumerable<long> personIds, string name, DynamicFilterType type, int groupType = 0, int? color = null, bool isFrozen = false, bool resultSetIsReady = false);
		IDbDynamicFilter Get(int id);
		void SaveObject(IDbDynamicFilter filter);
		bool RemoveObject(IDbDynamicFilter filter);
		IEnumerable<long> GetDynamicFilterPersons(int id);
		/// <summary>Marks the list's stored result stale (it is worked out again when read).</summary>
		void InvalidateDynamicFilter(int id);
	}

	public interface IDbDynamicFilterItemManager
	{
		int AddDynamicFilterItem(long filterId, string json, string sql, int operationId, int includeId, int isInclude, long invalidatingTables, int parent);
	}
}
