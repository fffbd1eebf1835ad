using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Commands;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Data
{
	/// <summary>The open tree file: the data service the host registers.</summary>
	public class DataManager : IDataService, IManagersProvider, ICategoryContainer, IGeneralCitationContainer, IKinshipManager, IKinshipManagerTransactionService, IDisposable
	{
		private readonly TreeDb _db;
		private PersonID _currentPerson;

		/// <summary>Opens the tree file; a path that doesn't exist becomes an empty tree.</summary>
		public DataManager(string fileName)
		{
			FileName = fileName;
			_db = new TreeDb(fileName);
			People = new FtmPersonManager(this);
			FactTypes = new FactTypeManager(this);
			Facts = new FactManager(this);
			Places = new PlaceManager(this);
			Relationships = new RelationshipManager(this);
			MasterSources = new MasterSourceManager(this);
			Citations = new CitationManager(this);
			Repositories = new RepositoryManager(this);
			FtmChildRelationshipManager = new FtmChildRelationshipManager(this);
			Media = new MediaCollection(this);
			NextDB = new FtmDatabaseNext(this);
			Kinship = new KinshipManager(this);
			StickyNoteManager = new FtmStickyNoteManager(_db);
			DynamicFilter = new FTM.Data.DF.DynamicFilterManager(this);
			CommandManager = new CommandManager(this);
			CommandManager.Current = CommandManager;
		}

		/// <summary>Writes the sample tree of data/ (schema plus sample.sql) to a new file and opens it.</summary>
		public static DataManager CreateSample(string fileName)
		{
			var dm = new DataManager(fileName);
			dm.Db.Execute(TreeDb.ReadText("sample.sql"));
			// Sort day numbers come from the date texts.
			foreach (var r in dm.Db.Query("SELECT ID, Date FROM Fact WHERE Date IS NOT NULL"))
				dm.Db.Execute("UPDATE Fact SET SortDate = $p0 WHERE ID = $p1", dm.ReadDate(Row.S(r, "Date"))?.SortValue ?? 0, Row.L(r, "ID"));
			return dm;
		}

		public TreeDb Db => _db;
		public string FileName { get; }
		public bool IsReadOnly => false;
		public bool IsDisposed { get; private set; }
		public PersonManager People { get; }
		public IFactTypeManager FactTypes { get; }
		public IFactManager Facts { get; }
		public IPlaceManager Places { get; }
		public IRelationshipManager Relationships { get; }
		public IMasterSourceManager MasterSources { get; }
		public ICitationManager Citations { get; }
		public IRepositoryManager Repositories { get; }
		public FtmChildRelationshipManager FtmChildRelationshipManager { get; }
		public IMediaCollection Media { get; }
		public IFtmDatabaseNext NextDB { get; }
		/// <summary>The saved lists and colour coding of the people.</summary>
		public IDynamicFilterManager DynamicFilter { get; }
		/// <summary>The settings kept in the tree file.</summary>
		public IDbSettingsManager Settings => NextDB.DbSettingsManager;
		/// <summary>The commands of this tree; the host registers it as a service.</summary>
		public CommandManager CommandManager { get; }

		/// <summary>Media files with a relative name are looked up beside the tree file, in "&lt;tree&gt; Media".</summary>
		public string MediaDirectory => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(FileName)), Path.GetFileNameWithoutExtension(FileName) + " Media");

		public PersonID HomePerson
		{
			get => (int)(NextDB.DbSettingsManager.GetInt("HomePerson") ?? 0);
			set => NextDB.DbSettingsManager.Set("HomePerson", ((int)value).ToString());
		}

		/// <summary>The person of the tree who is the user ("yourself"); None when not set.</summary>
		public PersonID YourselfPerson => NextDB.DbSettingsManager.YourselfPerson;

		/// <summary>The sticky notes on the tree's people.</summary>
		public StickyNoteManager StickyNoteManager { get; }

		/// <summary>How two people of the tree are related.</summary>
		public KinshipManager Kinship { get; }

		public IKinship CalculateKinship(PersonID from, PersonID to) => Kinship.CalculateKinship(from, to);
		public bool IsAncestor(IKinship kinship) => Kinship.IsAncestor(kinship);

		public PersonID CurrentPerson => _currentPerson.IsValid ? _currentPerson : HomePerson;

		public void SetCurrentPerson(PersonID id) => _currentPerson = id;

		/// <summary>Runs the edit as one entry of the change log; a record made by the edit names its ID after it (newOwnerId).</summary>
		public void RunCommand(string description, Action edit, CommandOwner ownerType = CommandOwner.Person, long ownerId = 0, CommandOperationType operationType = CommandOperationType.All, Func<long> newOwnerId = null)
		{
			bool started = _db.BeginCommand(description, (int)ownerType, ownerId, (int)operationType);
			try
			{
				edit();
				if (started && newOwnerId != null)
					_db.UpdateCommand(description, (int)ownerType, newOwnerId());
			}
			finally
			{
				_db.EndCommand();
			}
		}

		internal IDate ReadDate(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			try
			{
				return new DateAuthority().ParseDate(text);
			}
			catch (DateParseException e)
			{
				return MyFamily.Shared.Date.CreateInstance(e.FirstDate, e.SecondDate);
			}
		}

		internal long PlaceId(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				return 0;
			object id = _db.Scalar("SELECT ID FROM Place WHERE Name = $p0", name.Trim());
			if (id != null)
				return (long)id;
			var match = (PlaceName)new PlaceAuthority().FindMatch(name).Name;
			return _db.Insert("Place", new Dictionary<string, object> { ["Name"] = name.Trim(), ["DisplayName"] = name.Trim(), ["Code"] = match.Code ?? 0, ["Latitude"] = match.Latitude, ["Longitude"] = match.Longitude });
		}

		internal long AddFact(string ownerColumn, long ownerId, FactData data)
		{
			long id = 0;
			RunCommand("Add fact", () =>
			{
				IDate date = ReadDate(data.Date);
				id = _db.Insert("Fact", new Dictionary<string, object>
				{
					[ownerColumn] = ownerId,
					["FactTypeID"] = (int)data.Type,
					["Date"] = date?.ToString() ?? data.Date,
					["SortDate"] = date?.SortValue ?? 0,
					["PlaceID"] = PlaceId(data.Place) is long p && p != 0 ? (object)p : null,
					["Text"] = data.Text?.Value,
					["Private"] = data.IsPrivate ? 1 : 0,
					["Preferred"] = Convert.ToInt64(_db.Scalar("SELECT COUNT(*) FROM Fact WHERE " + ownerColumn + " = $p0 AND FactTypeID = $p1", ownerId, (int)data.Type)) == 0 ? 1 : 0
				});
			}, ownerColumn == "PersonID" ? CommandOwner.Person : CommandOwner.Relationship, ownerId, CommandOperationType.Add);
			return id;
		}

		/// <summary>
		/// Changes the facts as one change log entry: their type (when a new one is given), their place
		/// and description moved (the moved value replaces the other, which is cleared) or swapped,
		/// and their private mark. Gives the number of facts changed; progress hears (done, total).
		/// </summary>
		public int ChangeFacts(IList<IFact> facts, IFactType newType, ChangeFactMoveDataAction move, ChangeFactPrivateAction privateAction, Action<int, int> progress = null)
		{
			int changed = 0;
			RunCommand("Change fact data", () =>
			{
				for (int i = 0; i < facts.Count; i++)
				{
					var row = _db.Row("Fact", (int)facts[i].ID);
					var values = new Dictionary<string, object>();
					if (newType != null && Row.L(row, "FactTypeID") != (int)newType.ID)
						values["FactTypeID"] = (int)newType.ID;
					string place = facts[i].Place?.DisplayName ?? string.Empty;
					string text = Row.S(row, "Text") ?? string.Empty;
					if ((move == ChangeFactMoveDataAction.MovePlaceToDescription && place.Length != 0)
						|| (move == ChangeFactMoveDataAction.SwapPlaceAndDescription && (place.Length != 0 || text.Length != 0)))
						values["Text"] = place.Length == 0 ? null : place;
					if ((move == ChangeFactMoveDataAction.MoveDescriptionToPlace && text.Length != 0)
						|| (move == ChangeFactMoveDataAction.SwapPlaceAndDescription && (place.Length != 0 || text.Length != 0)))
						values["PlaceID"] = text.Length == 0 ? null : (object)PlaceId(text);
					if (move == ChangeFactMoveDataAction.MovePlaceToDescription && place.Length != 0)
						values["PlaceID"] = null;
					if (move == ChangeFactMoveDataAction.MoveDescriptionToPlace && text.Length != 0)
						values["Text"] = null;
					if (privateAction != ChangeFactPrivateAction.None)
					{
						long isPrivate = privateAction == ChangeFactPrivateAction.SetPrivate ? 1 : 0;
						if (Row.L(row, "Private") != isPrivate)
							values["Private"] = isPrivate;
					}
					if (values.Count != 0)
					{
						_db.Update("Fact", (int)facts[i].ID, values);
						changed++;
					}
					progress?.Invoke(i + 1, facts.Count);
				}
			});
			return changed;
		}

		internal object Owner(OwnerType type, long id)
			=> type == OwnerType.Person ? (object)People.Get((int)id) : type == OwnerType.Relationship ? Relationships.Get((RelationshipID)(int)id) : null;

		/// <summary>Every citation of the tree.</summary>
		IList<ICitation> ICitationContainer.Citations
			=> _db.Query("SELECT ID FROM Citation ORDER BY ID").Select(r => (ICitation)new FtmCitation(this, (int)Row.L(r, "ID"))).ToList();

		internal IList<ICitation> GetCitations(OwnerType type, long id)
			=> _db.Query("SELECT c.* FROM Citation c JOIN CitationLink l ON l.CitationID = c.ID WHERE l.OwnerType = $p0 AND l.OwnerID = $p1 ORDER BY c.ID", (int)type, id)
				.Select(r => (ICitation)new FtmCitation(this, (int)Row.L(r, "ID"))).ToList();

		internal IList<INote> GetNotes(OwnerType type, long id)
			=> _db.Query("SELECT * FROM Note WHERE OwnerType = $p0 AND OwnerID = $p1 ORDER BY ID", (int)type, id).Select(r => (INote)new FtmNote(this, (int)Row.L(r, "ID"))).ToList();

		/// <summary>
		/// Deletes the person, their facts, their places as a child or partner, what they own (tasks, notes, web,
		/// media and citation links, sticky notes, history visits) and a family left with neither partner (with
		/// its facts and its children's links to it), as one change log entry.
		/// </summary>
		public void DeletePerson(PersonID id)
		{
			RunCommand("Delete person " + People.Get(id)?.Name, () =>
			{
				foreach (var r in _db.Query("SELECT ID FROM Fact WHERE PersonID = $p0", (int)id))
					_db.Delete("Fact", (long)r["ID"]);
				foreach (var r in _db.Query("SELECT ID FROM ChildRelationship WHERE PersonID = $p0", (int)id))
					_db.Delete("ChildRelationship", (long)r["ID"]);
				foreach (string table in new[] { "Task", "Note", "WebLink", "MediaLink", "CitationLink" })
					foreach (var r in _db.Query("SELECT ID FROM " + table + " WHERE OwnerType = $p0 AND OwnerID = $p1", (int)OwnerType.Person, (int)id))
						_db.Delete(table, (long)r["ID"]);
				foreach (var r in _db.Query("SELECT ID FROM StickyNote WHERE PersonID = $p0", (int)id))
					_db.Delete("StickyNote", (long)r["ID"]);
				foreach (var r in _db.Query("SELECT ID FROM History WHERE RecordID = $p0 AND Type = $p1", (int)id, (int)HistoryEntryType.Person))
					_db.Delete("History", (long)r["ID"]);
				foreach (var r in _db.Query("SELECT ID, Person1ID, Person2ID FROM Relationship WHERE Person1ID = $p0 OR Person2ID = $p0", (int)id))
					if (r[Row.L(r, "Person1ID") == (int)id ? "Person2ID" : "Person1ID"] == null)
					{
						foreach (string table in new[] { "Fact", "ChildRelationship" })
							foreach (var c in _db.Query("SELECT ID FROM " + table + " WHERE RelationshipID = $p0", (long)r["ID"]))
								_db.Delete(table, (long)c["ID"]);
						_db.Delete("Relationship", (long)r["ID"]);
					}
					else
						_db.Update("Relationship", (long)r["ID"], new Dictionary<string, object> { [Row.L(r, "Person1ID") == (int)id ? "Person1ID" : "Person2ID"] = null });
				_db.Delete("Person", (int)id);
			}, CommandOwner.Person, (int)id, CommandOperationType.Delete);
		}

		/// <summary>Deletes the person (as DeletePerson(PersonID)) and gives back their name and sex.</summary>
		public PersonData DeletePerson(IPerson person)
		{
			var data = new PersonData { Name = person.Name, Sex = person.Sex };
			DeletePerson(person.ID);
			return data;
		}

		public List<string> GetSurnames()
			=> _db.Query("SELECT DISTINCT FamilyName FROM Person WHERE FamilyName <> '' ORDER BY FamilyName").Select(r => (string)r["FamilyName"]).ToList();

		public int SurnameCount => GetSurnames().Count;

		public int MarriageCount => Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM Fact WHERE FactTypeID = $p0", (int)FactTypeID.Marriage));

		/// <summary>Generations through the person: the longest line of their ancestors and of their descendants, the person once.</summary>
		public int GetGenerationCount(PersonID id)
		{
			IPerson person = People.Get(id);
			return person == null ? 0 : Line(person, p => p.GetParents().SelectMany(r => new[] { r.Primary, r.Secondary })) + Line(person, p => p.GetChildren().Select(c => c.Person)) - 1;
		}

		private static int Line(IPerson person, Func<IPerson, IEnumerable<IPerson>> next)
			=> 1 + next(person).Where(p => p != null).Select(p => Line(p, next)).DefaultIfEmpty(0).Max();

		/// <summary>The person born first (the last), by the sort date of their birth; null when no birth is dated.</summary>
		public IPerson EarliestBirthDate => BirthPerson("ASC");
		public IPerson MostRecentBirthDate => BirthPerson("DESC");
		public double AverageLifespan
		{
			get
			{
				var spans = People.Count == 0 ? new List<int>() : _db.Query("SELECT b.SortDate AS B, d.SortDate AS D FROM Fact b JOIN Fact d ON d.PersonID = b.PersonID AND d.FactTypeID = $p1 WHERE b.FactTypeID = $p0 AND b.SortDate > 0 AND d.SortDate > 0", (int)FactTypeID.Birth, (int)FactTypeID.Death)
					.Select(r => (int)((Row.L(r, "D") - Row.L(r, "B")) / 365.25)).ToList();
				return spans.Count == 0 ? double.NaN : spans.Average();
			}
		}

		private IPerson BirthPerson(string order)
		{
			object id = _db.Scalar("SELECT PersonID FROM Fact WHERE FactTypeID = $p0 AND SortDate > 0 AND PersonID IS NOT NULL ORDER BY SortDate " + order + ", ID LIMIT 1", (int)FactTypeID.Birth);
			return id == null ? null : People.Get((int)(long)id);
		}

		/// <summary>Kinship is worked out from the tree's rows, so its transaction is the tree's.</summary>
		public void BeginTransaction() => _db.BeginTransaction();
		public void CommitTransaction() => _db.CommitTransaction();
		public void RollbackTransaction() => _db.RollbackTransaction();

		#region History (records visited)

		/// <summary>The visits, oldest first.</summary>
		public IList<HistoryEntry> GetAllHistory()
			=> _db.Query("SELECT * FROM History ORDER BY ID").Select(r => new HistoryEntry((int)Row.L(r, "RecordID"), Row.S(r, "Name"), Row.S(r, "Description"),
				(HistoryEntryType)Row.L(r, "Type"), DateTime.Parse(Row.S(r, "Time")))).ToList();

		public void AddHistoryEntry(HistoryEntry entry)
			=> _db.Execute("INSERT INTO History (RecordID, Type, Name, Description, Time) VALUES ($p0, $p1, $p2, $p3, $p4)",
				entry.ID, (int)entry.Type, entry.Name, entry.Description, entry.Time.ToString("s"));

		/// <summary>Removes the stored visit with the entry's record, type and time.</summary>
		public void RemoveHistoryEntry(HistoryEntry entry)
			=> _db.Execute("DELETE FROM History WHERE RecordID = $p0 AND Type = $p1 AND Time = $p2", entry.ID, (int)entry.Type, entry.Time.ToString("s"));

		/// <summary>Removes the oldest visit; false when there is none.</summary>
		public bool RemoveTopHistoryEntry()
			=> _db.Execute("DELETE FROM History WHERE ID = (SELECT MIN(ID) FROM History)") > 0;

		#endregion

		private int _autoSaveSuspended;
		public void SuspendAutoSaveAllChanges() => _autoSaveSuspended++;
		public void ResumeAutoSaveAllChanges() => _autoSaveSuspended--;

		#region Dynamic filters (saved lists)

		public IList<IPersonGroupInfo> GetDynamicFilters()
			=> _db.Query("SELECT ID FROM DynamicFilter ORDER BY ID").Select(r => (IPersonGroupInfo)NextDB.DbDynamicFilterManager.Get((int)Row.L(r, "ID"))).ToList();

		public int[] GetAllDynamicFilterItemIds(int filterId)
			=> _db.Query("SELECT ID FROM DynamicFilterItem WHERE FilterID = $p0 ORDER BY OrderNum, ID", filterId).Select(r => (int)Row.L(r, "ID")).ToArray();

		public void GetDynamicFilterItem(int itemId, out string json, out string sql, out int operationId, out int includeId, out int isInclude, out int orderNum, out long invalidatingTables, out int parent)
		{
			var r = _db.Row("DynamicFilterItem", itemId);
			json = Row.S(r, "Json");
			sql = Row.S(r, "Sql");
			operationId = (int)Row.L(r, "OperationID");
			includeId = (int)Row.L(r, "IncludeID");
			isInclude = (int)Row.L(r, "IsInclude");
			orderNum = (int)Row.L(r, "OrderNum");
			invalidatingTables = Row.L(r, "InvalidatingTables");
			parent = (int)Row.L(r, "Parent");
		}

		/// <summary>
		/// Runs each item's SQL against the tree (its first column, or the column named ID, is a person ID) and
		/// combines them in order: an include item adds its people, an exclude item takes them away. A list that
		/// starts with an exclude item starts from everyone.
		/// </summary>
		public List<int> GetPersonsFromFilterData(IList<Tuple<string, int>> items)
		{
			var result = new List<int>();
			var set = new HashSet<int>();
			bool first = true;
			foreach (var item in items)
			{
				if (first && item.Item2 == 0)
					foreach (var r in _db.Query("SELECT ID FROM Person ORDER BY ID"))
						if (set.Add((int)Row.L(r, "ID")))
							result.Add((int)Row.L(r, "ID"));
				first = false;
				var ids = RunFilterSql(item.Item1);
				if (item.Item2 != 0)
				{
					foreach (int id in ids)
						if (set.Add(id))
							result.Add(id);
				}
				else
				{
					set.ExceptWith(ids);
					result.RemoveAll(id => !set.Contains(id));
				}
			}
			return result;
		}

		private List<int> RunFilterSql(string sql)
		{
			if (string.IsNullOrWhiteSpace(sql))
				return new List<int>();
			return _db.QueryStored(sql).Select(r => Convert.ToInt32(r.ContainsKey("ID") ? r["ID"] : r.Values.First())).Distinct().ToList();
		}

		public int GetPersonsCountInFilterItemList(int itemId) => GetPersonsFromFilterItemList(itemId).Count;

		public List<int> GetPersonsFromFilterItemList(int itemId)
			=> RunFilterSql(Row.S(_db.Row("DynamicFilterItem", itemId), "Sql"));

		/// <summary>The stored result of the saved list; worked out again when it is stale.</summary>
		public IEnumerable<long> GetDynamicFilterPersons(int filterId)
		{
			var filter = _db.Row("DynamicFilter", filterId);
			if (filter == null)
				return new List<long>();
			// A frozen list (a custom group) is its stored people.
			if (Row.L(filter, "ResultSetIsReady") == 0 && Row.L(filter, "IsFrozen") == 0)
				RefreshDynamicFilter(filterId);
			return _db.Query("SELECT PersonID FROM DynamicFilterPerson WHERE FilterID = $p0", filterId).Select(r => Row.L(r, "PersonID")).ToList();
		}

		public void RefreshDynamicFilter(int filterId)
		{
			var items = GetAllDynamicFilterItemIds(filterId).Select(id => _db.Row("DynamicFilterItem", id))
				.Select(r => Tuple.Create(Row.S(r, "Sql"), (int)Row.L(r, "IsInclude"))).ToList();
			var ids = GetPersonsFromFilterData(items);
			_db.Execute("DELETE FROM DynamicFilterPerson WHERE FilterID = $p0", filterId);
			foreach (int id in ids)
				_db.Execute("INSERT INTO DynamicFilterPerson (FilterID, PersonID) VALUES ($p0, $p1)", filterId, id);
			_db.Execute("UPDATE DynamicFilter SET ResultSetIsReady = 1 WHERE ID = $p0", filterId);
		}

		/// <summary>Refreshes the list now; while NextDB updates are suspended it is only marked stale.</summary>
		public void QueueRefreshDynamicFilter(int filterId)
		{
			if (NextDB.UpdateOperationsSuspended)
				_db.Execute("UPDATE DynamicFilter SET ResultSetIsReady = 0 WHERE ID = $p0", filterId);
			else
				RefreshDynamicFilter(filterId);
		}

		public int AddDynamicFilterItem(long filterId, string json, string sql, int operationId, int includeId, int isInclude, long invalidatingTables, int parent)
			=> NextDB.DbDynamicFilterItemManager.AddDynamicFilterItem(filterId, json, sql, operationId, includeId, isInclude, invalidatingTables, parent);

		public int AddOldVersionDynamicFilterItem(long filterId, int oldItemId, string json, string sql, int operationId, int includeId, int isInclude, int orderNum, int parent)
		{
			int id = AddDynamicFilterItem(filterId, json, sql, operationId, includeId, isInclude, 0, parent);
			_db.Execute("UPDATE DynamicFilterItem SET OrderNum = $p0 WHERE ID = $p1", orderNum, id);
			return id;
		}

		public void UpdateDynamicFilterItem(int itemId, long filterId, string json, string sql, int operationId, int includeId, int isInclude, int orderNum, int parent, long invalidatingTables)
		{
			_db.Update("DynamicFilterItem", itemId, new Dictionary<string, object>
			{
				["FilterID"] = filterId, ["Json"] = json, ["Sql"] = sql, ["OperationID"] = operationId, ["IncludeID"] = includeId,
				["IsInclude"] = isInclude, ["OrderNum"] = orderNum, ["Parent"] = parent, ["InvalidatingTables"] = invalidatingTables
			});
			_db.Execute("UPDATE DynamicFilter SET ResultSetIsReady = 0 WHERE ID = $p0", filterId);
		}

		public void RemoveDynamicFilterItem(int itemId)
		{
			long filterId = Row.L(_db.Row("DynamicFilterItem", itemId), "FilterID");
			_db.Delete("DynamicFilterItem", itemId);
			_db.Execute("UPDATE DynamicFilter SET ResultSetIsReady = 0 WHERE ID = $p0", filterId);
		}

		#endregion

		/// <summary>The tree's categories of a kind, one a line in the setting "Categories.&lt;kind&gt;".</summary>
		public ICollection<string> GetCategories(string categoryType) => new TreeCategories(NextDB.DbSettingsManager, "Categories." + categoryType);

		/// <summary>A kind of categories is known by the row ID of its setting; null when no such kind is stored.</summary>
		public string GetCategoryTypeById(int id)
			=> (_db.Scalar("SELECT Name FROM Setting WHERE rowid = $p0 AND Name LIKE 'Categories.%'", id) as string)?.Substring("Categories.".Length);

		private class TreeCategories : System.Collections.ObjectModel.Collection<string>
		{
			private readonly IDbSettingsManager _settings;
			private readonly string _name;

			public TreeCategories(IDbSettingsManager settings, string name)
				: base((settings.Get(name) ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList())
			{
				_settings = settings;
				_name = name;
			}

			private void Save() => _settings.Set(_name, string.Join("\n", this));
			protected override void InsertItem(int index, string item) { base.InsertItem(index, item); Save(); }
			protected override void SetItem(int index, string item) { base.SetItem(index, item); Save(); }
			protected override void RemoveItem(int index) { base.RemoveItem(index); Save(); }
			protected override void ClearItems() { base.ClearItems(); Save(); }
		}

		public void Dispose()
		{
			if (!IsDisposed)
			{
				_db.Dispose();
				IsDisposed = true;
				if (CommandManager.Current == CommandManager)
					CommandManager.Current = null;
			}
		}
	}
}
