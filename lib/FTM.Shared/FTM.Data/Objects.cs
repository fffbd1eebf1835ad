/*
 * Wraps the rows of an open tree file as the shared genealogy interfaces: people, relationships,
 * facts, places, media, sources, citations, notes, tasks and web links. Most objects keep only the
 * DataManager and a row ID, and read their row through Db.Row on each property access, so values
 * follow the file. Setters write one column through Db.Update. Collections are views keyed by an
 * owner, given as a column or OwnerType plus an ID, and run a fresh query on each call. Row
 * supplies the null-tolerant column readers the wrappers share, which map missing values to "", 0
 * or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using FTM.Shared.Commands;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Data
{
	/// <summary>Owner types of the link, note, task and web link rows.</summary>
	public enum OwnerType
	{
		/// <summary>
		/// These numbers are stored in the OwnerType column of MediaLink, Note, Task and WebLink
		/// rows, so changing them would misread existing files.
		/// </summary>
		Person = 0,
		Fact = 1,
		Relationship = 2,
		Place = 3
	}

	/// <summary>Rows are read from the tree file on each access, so objects always show the stored state.</summary>
	public static class Row
	{
		/// <summary>
		/// Gives "" for a null row, a null value or a non-string value, so callers can test Length
		/// without null checks. A column name absent from the row throws from the dictionary
		/// indexer.
		/// </summary>
		public static string S(Dictionary<string, object> r, string n) => r?[n] as string ?? "";
		/// <summary>
		/// A null row or null value reads as 0, which the wrappers treat as "no link"; for example,
		/// PlaceID 0 means no place. Other values go through Convert.ToInt64.
		/// </summary>
		public static long L(Dictionary<string, object> r, string n) => r?[n] == null ? 0 : Convert.ToInt64(r[n]);
		/// <summary>
		/// Unlike L, this keeps null apart from 0, so a place without coordinates has none rather
		/// than 0,0.
		/// </summary>
		public static double? D(Dictionary<string, object> r, string n) => r?[n] == null ? (double?)null : Convert.ToDouble(r[n]);
	}

	/// <summary>
	/// Read once from its row at construction, so unlike the row-following wrappers this is a
	/// snapshot.
	/// </summary>
	public class FtmFactType : IFactType
	{
		public FtmFactType(Dictionary<string, object> row)
		{
			ID = (int)Row.L(row, "ID");
			Label = Row.S(row, "Name");
			Abbreviation = Row.S(row, "Abbreviation");
			Info = (FactTypeInfo)Row.L(row, "Info");
		}

		public FactTypeID ID { get; }
		public string Label { get; }
		public string Abbreviation { get; }
		public FactTypeInfo Info { get; }
		public override string ToString() => Label;
	}

	public class FtmPlace : MyFamily.Shared.Place, IMediaContainer
	{
		private readonly DataManager _dm;

		public FtmPlace(DataManager dm, PlaceID id)
		{
			_dm = dm;
			ID = id;
		}

		public override PlaceID ID { get; }
		/// <summary>
		/// The row is fetched anew on each use. Getters that need several columns copy it into a
		/// local first, so they do one lookup and see one consistent row.
		/// </summary>
		private Dictionary<string, object> R => _dm.Db.Row("Place", (int)ID);
		public override IPlaceName Name
		{
			// A stored Code of 0 means no code and becomes null here. The setter writes null back
			// as 0, which keeps the round trip.
			get { var r = R; return new PlaceName(Row.S(r, "Name")) { Code = Row.L(r, "Code") != 0 ? (int)Row.L(r, "Code") : (int?)null, Latitude = Row.D(r, "Latitude"), Longitude = Row.D(r, "Longitude") }; }
			// Only Name and Code are written; the stored latitude and longitude are left as they
			// are.
			set => _dm.Db.Update("Place", (int)ID, new Dictionary<string, object> { ["Name"] = value.ToString(), ["Code"] = value.Code ?? 0 });
		}
		public override string DisplayName
		{
			// An empty DisplayName falls back to Name, so a place shows its full name until a
			// display name is set.
			get { var r = R; string d = Row.S(r, "DisplayName"); return d.Length > 0 ? d : Row.S(r, "Name"); }
			set => _dm.Db.Update("Place", (int)ID, new Dictionary<string, object> { ["DisplayName"] = value });
		}
		/// <summary>
		/// Stored in degrees, returned in radians: 90 becomes π/2 ≈ 1.5708, while Name carries the
		/// stored degrees. A null column stays null through the lifted arithmetic.
		/// </summary>
		public override double? Latitude => Row.D(R, "Latitude") * Math.PI / 180;
		public override double? Longitude => Row.D(R, "Longitude") * Math.PI / 180;
		/// <summary>
		/// Equality and hash go by ID only, so two wrappers of one row match in sets and
		/// dictionaries.
		/// </summary>
		public override bool Equals(object obj) => obj is FtmPlace p && p.ID == ID;
		public override int GetHashCode() => (int)ID;
		public override string ToString() => DisplayName;
		public IMediaCollection Media => new MediaCollection(_dm, OwnerType.Place, (int)ID);
	}

	public class FtmFact : IFact, IMediaContainer, ICitationContainer, INoteContainer
	{
		private readonly DataManager _dm;

		public FtmFact(DataManager dm, FactID id)
		{
			_dm = dm;
			ID = id;
		}

		public FactID ID { get; }
		/// <summary>The tree the fact is in.</summary>
		internal DataManager Manager => _dm;
		private Dictionary<string, object> R => _dm.Db.Row("Fact", (int)ID);
		public IFactType Type => _dm.FactTypes.Get((int)Row.L(R, "FactTypeID"));
		public IDate Date => _dm.ReadDate(Row.S(R, "Date"));
		/// <summary>
		/// PlaceID 0, or a null read as 0, means the fact has no place.
		/// </summary>
		public IPlace Place { get { long p = Row.L(R, "PlaceID"); return p == 0 ? null : new FtmPlace(_dm, (int)p); } }
		public string Text
		{
			get => Row.S(R, "Text");
			set => _dm.Db.Update("Fact", (int)ID, new Dictionary<string, object> { ["Text"] = value });
		}
		public bool IsPrivate => Row.L(R, "Private") != 0;
		public bool IsPreferred => Row.L(R, "Preferred") != 0;

		/// <summary>Puts the fact at the place of this name (a new place when the tree has none of it).</summary>
		internal void SetPlace(string name)
			=> _dm.Db.Update("Fact", (int)ID, new Dictionary<string, object> { ["PlaceID"] = _dm.PlaceId(name) is long p && p != 0 ? (object)p : null });
		public IMediaCollection Media => new MediaCollection(_dm, OwnerType.Fact, (int)ID);
		public IList<ICitation> Citations => _dm.GetCitations(OwnerType.Fact, (int)ID);
		public IList<INote> Notes => _dm.GetNotes(OwnerType.Fact, (int)ID);
		public object Owner
		{
			get
			{
				var r = R;
				long p = Row.L(r, "PersonID");
				// A fact belongs to a person or to a relationship. A nonzero PersonID wins;
				// otherwise the owner is looked up by RelationshipID.
				return p != 0 ? (object)_dm.People.Get((int)p) : _dm.Relationships.Get((RelationshipID)(int)Row.L(r, "RelationshipID"));
			}
		}
		public override bool Equals(object obj) => obj is FtmFact f && f.ID == ID;
		public override int GetHashCode() => (int)ID;
		/// <summary>
		/// Null parts concatenate as empty, and Trim removes the spaces left at the ends when the
		/// date or text is missing.
		/// </summary>
		public override string ToString() => (Date?.ToString() + " " + Place?.DisplayName + " " + Text).Trim();
		public string ToString(string format)
		{
			// "d" gives the date only, "t" the text only, and "PT" the place then the text. Any
			// other code gives the full ToString.
			switch (format)
			{
				case "d": return Date?.ToString() ?? string.Empty;
				case "t": return Text ?? string.Empty;
				case "PT": return (Place?.DisplayName + " " + Text).Trim();
				default: return ToString();
			}
		}
	}

	/// <summary>Facts of a person or a relationship.</summary>
	public class FactCollection : IFactCollection
	{
		private readonly DataManager _dm;
		private readonly string _ownerColumn;
		private readonly long _ownerId;

		public FactCollection(DataManager dm, string ownerColumn, long ownerId)
		{
			_dm = dm;
			_ownerColumn = ownerColumn;
			_ownerId = ownerId;
		}

		/// <summary>
		/// The owner ID is always $p0, so a condition passed in numbers its own parameters from
		/// $p1. Results come in SortDate, then ID, order.
		/// </summary>
		private IList<IFact> Select(string where, params object[] args)
			=> _dm.Db.Query("SELECT ID FROM Fact WHERE " + _ownerColumn + " = $p0" + where + " ORDER BY SortDate, ID", new object[] { _ownerId }.Concat(args).ToArray())
				.Select(r => (IFact)new FtmFact(_dm, (int)Row.L(r, "ID"))).ToList();

		/// <summary>
		/// Runs the full query and builds every fact wrapper just to count them.
		/// </summary>
		public int Count => GetAll().Count;
		public IList<IFact> GetAll() => Select("");
		public IList<IFact> FindAll(FactTypeID type) => new List<IFact>(Select(" AND FactTypeID = $p1", (int)type));
		/// <summary>
		/// Takes the first fact flagged Preferred = 1 in sort order. When none is flagged it falls
		/// back to the earliest fact of that type, and it returns null when the owner has none.
		/// </summary>
		public IFact GetPreferred(FactTypeID type)
			=> Select(" AND FactTypeID = $p1 AND Preferred = 1", (int)type).FirstOrDefault() ?? FindAll(type).FirstOrDefault();

		public IFact Create(FactData data)
		{
			long id = _dm.AddFact(_ownerColumn, _ownerId, data);
			return new FtmFact(_dm, (int)id);
		}

		public IEnumerator<IFact> GetEnumerator() => GetAll().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class FtmPerson : IPerson, IStickyNoteContainer, IMediaContainer
	{
		private readonly DataManager _dm;

		public FtmPerson(DataManager dm, PersonID id)
		{
			_dm = dm;
			ID = id;
		}

		public PersonID ID { get; }
		private Dictionary<string, object> R => _dm.Db.Row("Person", (int)ID);
		public IPersonName Name { get { var r = R; return new PersonName(Row.S(r, "GivenName"), Row.S(r, "FamilyName"), Row.S(r, "NameSuffix")); } }
		public Sex Sex => (Sex)Row.L(R, "Sex");
		public IFactCollection Facts => new FactCollection(_dm, "PersonID", (int)ID);
		public IFact Birth => Facts.GetPreferred(FactTypeID.Birth);
		public IFact Death => Facts.GetPreferred(FactTypeID.Death);
		public IFact Marriage => GetPreferredRelationship()?.Facts.GetPreferred(FactTypeID.Marriage);
		public IPerson Spouse
		{
			get
			{
				var rel = GetPreferredRelationship();
				if (rel == null)
					return null;
				// Returns the partner on the other side of the preferred relationship: Person2
				// when this person is Person1, otherwise Person1.
				return rel.Primary?.ID == ID ? rel.Secondary : rel.Primary;
			}
		}
		/// <summary>
		/// The IsDead flag is enough; failing that, any Death fact counts, since GetPreferred falls
		/// back to an unflagged one.
		/// </summary>
		public bool IsDead => Row.L(R, "IsDead") != 0 || Death != null;
		public IMediaCollection Media => new MediaCollection(_dm, OwnerType.Person, (int)ID);
		/// <summary>
		/// PhotoID 0 means no photo is set.
		/// </summary>
		public IMedia Photo { get { long m = Row.L(R, "PhotoID"); return m == 0 ? null : _dm.Media.Get((int)m); } }
		public object PreferredMediaFileCrop => null;
		public IList<ICitation> Citations => _dm.GetCitations(OwnerType.Person, (int)ID);
		public IList<INote> Notes => _dm.GetNotes(OwnerType.Person, (int)ID);
		public ITaskCollection Tasks => new TaskCollection(_dm, OwnerType.Person, (int)ID);
		public IWebLinkCollection WebLinks => new WebLinkCollection(_dm, OwnerType.Person, (int)ID);

		/// <summary>The couples this person is a child of, preferred first.</summary>
		public IList<IRelationship> GetParents()
			=> _dm.Db.Query("SELECT RelationshipID FROM ChildRelationship WHERE PersonID = $p0 ORDER BY Preferred DESC, ID", (int)ID)
				.Select(r => _dm.Relationships.Get((RelationshipID)(int)Row.L(r, "RelationshipID"))).ToList();

		/// <summary>
		/// The first row of GetParents: one flagged Preferred, else the lowest ID. Null for a
		/// person with no parent link.
		/// </summary>
		public IRelationship GetPreferredParents() => GetParents().FirstOrDefault();

		public IList<IRelationship> GetRelationships(bool includePrivate)
			=> _dm.Db.Query("SELECT ID FROM Relationship WHERE Person1ID = $p0 OR Person2ID = $p0 ORDER BY Preferred DESC, ID", (int)ID)
				.Select(r => _dm.Relationships.Get((RelationshipID)(int)Row.L(r, "ID"))).ToList();

		/// <summary>
		/// Picked as in GetPreferredParents: Preferred first, then lowest ID, and null with no
		/// relationships.
		/// </summary>
		public IRelationship GetPreferredRelationship() => GetRelationships(false).FirstOrDefault();

		/// <summary>The relationships, the preferred first, the rest by their marriage date (undated last).</summary>
		public IList<IRelationship> GetSortedRelationships()
		{
			var all = GetRelationships(false);
			if (all.Count < 2)
				return all;
			// The first (preferred) relationship keeps its place. The rest are ordered by the
			// SortValue of their preferred marriage date, with a missing or zero value treated as
			// int.MaxValue so undated ones come last. The stable OrderBy keeps ID order on ties.
			// Example: after the first, marriage sort values 1950, none and 1920 come out as 1920,
			// 1950, undated.
			return new[] { all[0] }.Concat(all.Skip(1)
				.OrderBy(r => r.Facts.GetPreferred(FactTypeID.Marriage)?.Date?.SortValue is int d && d != 0 ? d : int.MaxValue))
				.ToList();
		}

		/// <summary>
		/// Children of each relationship in Preferred-then-ID order, each group in the birth order
		/// that FtmRelationship.GetChildren gives.
		/// </summary>
		public IList<IChild> GetChildren() => GetRelationships(false).SelectMany(r => r.GetChildren(true)).ToList();

		public IList<IChild> GetChildren(IRelationship relationship) => relationship?.GetChildren(true) ?? new List<IChild>();

		/// <summary>
		/// The reference number is the numeric ID, so person 42 gives "42".
		/// </summary>
		public string GetAutoReferenceNumber() => ((int)ID).ToString();

		public int PersonId => (int)ID;
		/// <summary>
		/// These members forward to the tree-wide sticky note manager with this person's ID.
		/// </summary>
		public StickyNoteManager StickyNoteManager => _dm.StickyNoteManager;
		public IList<IStickyNote> GetStickyNotes() => _dm.StickyNoteManager.GetStickyNotes(ID);
		public int GetStickyNoteCount() => _dm.StickyNoteManager.GetStickyNoteCount(ID);
		public int GetUnreadStickyNoteCount() => _dm.StickyNoteManager.GetUnreadStickyNoteCount(ID);
		public void RemoveStickyNote(IStickyNote note) => _dm.StickyNoteManager.RemoveStickyNote(note);

		/// <summary>"ls": the life span "birth-death" (empty with neither year); other formats as PersonName.</summary>
		public string ToString(string format)
		{
			if (format == "ls")
			{
				// Null years concatenate as empty, so both years give "1850-1920", birth only
				// gives "1850-", and neither gives "-", which becomes "".
				string life = Birth?.Date?.Year + "-" + Death?.Date?.Year;
				return life == "-" ? "" : life;
			}
			return Name.ToString(format);
		}

		public override string ToString() => Name.ToString();
		public override bool Equals(object obj) => obj is FtmPerson p && p.ID == ID;
		public override int GetHashCode() => (int)ID;
	}

	public class FtmChild : IChild
	{
		public FtmChild(IPerson person, RelationshipNature nature)
		{
			Person = person;
			Nature = nature;
		}

		public IPerson Person { get; }
		public RelationshipNature Nature { get; }
	}

	public class FtmRelationship : IRelationship
	{
		private readonly DataManager _dm;

		public FtmRelationship(DataManager dm, RelationshipID id)
		{
			_dm = dm;
			ID = id;
		}

		public RelationshipID ID { get; }
		private Dictionary<string, object> R => _dm.Db.Row("Relationship", (int)ID);
		/// <summary>
		/// A Person1ID or Person2ID of 0 marks an empty slot, so either partner may be null.
		/// </summary>
		public IPerson Primary { get { long p = Row.L(R, "Person1ID"); return p == 0 ? null : _dm.People.Get((int)p); } }
		public IPerson Secondary { get { long p = Row.L(R, "Person2ID"); return p == 0 ? null : _dm.People.Get((int)p); } }
		public RelationshipNature Nature => (RelationshipNature)Row.L(R, "Nature");
		public RelationshipStatus Status => (RelationshipStatus)Row.L(R, "Status");
		public IFactCollection Facts => new FactCollection(_dm, "RelationshipID", (int)ID);

		/// <summary>
		/// Children come from ChildRelationship rows, each with its own Nature. They are read in ID
		/// order and then stably sorted by birth SortValue, so a child with no birth date sorts
		/// last as int.MaxValue.
		/// </summary>
		public IList<IChild> GetChildren(bool includeAll)
			=> _dm.Db.Query("SELECT PersonID, Nature FROM ChildRelationship WHERE RelationshipID = $p0 ORDER BY ID", (int)ID)
				.Select(r => (IChild)new FtmChild(_dm.People.Get((int)Row.L(r, "PersonID")), (RelationshipNature)Row.L(r, "Nature")))
				.OrderBy(c => c.Person.Birth?.Date?.SortValue ?? int.MaxValue).ToList();

		public string GetAutoReferenceNumber() => ((int)ID).ToString();
		/// <summary>
		/// Lists the partners present: "A and B", one name when a slot is empty, or "" when both
		/// are empty.
		/// </summary>
		public override string ToString() => string.Join(" and ", new[] { Primary, Secondary }.Where(p => p != null));
		public override bool Equals(object obj) => obj is FtmRelationship r && r.ID == ID;
		public override int GetHashCode() => (int)ID;
	}

	public class FtmMedia : IMedia
	{
		private readonly DataManager _dm;

		public FtmMedia(DataManager dm, MediaID id)
		{
			_dm = dm;
			ID = id;
		}

		public MediaID ID { get; }
		private Dictionary<string, object> R => _dm.Db.Row("Media", (int)ID);
		/// <summary>The path of the media file; a name stored relative is in the tree's media folder.</summary>
		public string Filename
		{
			get
			{
				string name = Row.S(R, "Filename");
				// A rooted path is returned as stored; a relative one is combined with the tree's
				// media folder.
				return name == null || Path.IsPathRooted(name) ? name : Path.Combine(_dm.MediaDirectory, name);
			}
		}
		public string Caption
		{
			get => Row.S(R, "Caption");
			set => _dm.Db.Update("Media", (int)ID, new Dictionary<string, object> { ["Caption"] = value });
		}
		public string Description
		{
			get => Row.S(R, "Description");
			set => _dm.Db.Update("Media", (int)ID, new Dictionary<string, object> { ["Description"] = value });
		}
		public Image Thumbnail => FTM.Shared.ImageUtils.CreateThumbnail(FilePath) as Image;

		private string FilePath => Path.IsPathRooted(Filename) ? Filename : Path.Combine(_dm.MediaDirectory, Filename);

		/// <summary>The image file, relative paths from the tree's media folder; null when it is missing or can't be read as an image.</summary>
		public Image GetMediaImage()
		{
			string path = FilePath;
			try
			{
				// Image.FromFile throws OutOfMemoryException for a file it can't decode as an
				// image, so that case becomes null like a missing file. The returned Image keeps
				// the file open until it is disposed.
				return File.Exists(path) ? Image.FromFile(path) : null;
			}
			catch (OutOfMemoryException)
			{
				return null;
			}
		}
	}

	public class MediaCollection : MyFamily.Shared.MediaManager, IMediaCollection, IFtmMediaManager
	{
		private readonly DataManager _dm;

		/// <summary>
		/// Null for the whole-tree collection, which reads Media. When set, the collection reads
		/// MediaLink rows for that owner instead.
		/// </summary>
		private readonly OwnerType? _ownerType;
		private readonly long _ownerId;

		public MediaCollection(DataManager dm) { _dm = dm; }

		/// <summary>The media linked to one owner.</summary>
		public MediaCollection(DataManager dm, OwnerType ownerType, long ownerId) : this(dm)
		{
			_ownerType = ownerType;
			_ownerId = ownerId;
		}

		/// <summary>
		/// DISTINCT makes an item linked twice to one owner appear once, and the ID alias lets both
		/// queries be read the same way.
		/// </summary>
		private string Select => _ownerType == null ? "SELECT ID FROM Media" : "SELECT DISTINCT MediaID AS ID FROM MediaLink WHERE OwnerType = $p0 AND OwnerID = $p1";
		private object[] Args => _ownerType == null ? new object[0] : new object[] { (int)_ownerType, _ownerId };

		/// <summary>
		/// Fetches all matching IDs and counts them in memory.
		/// </summary>
		public int Count => _dm.Db.Query(Select, Args).Count;
		/// <summary>
		/// Get ignores the owner filter: it returns any media row of the tree, or null when the row
		/// doesn't exist.
		/// </summary>
		public override IMedia Get(MediaID id) => _dm.Db.Row("Media", (int)id) == null ? null : new FtmMedia(_dm, id);
		public int CountAll => Count;
		/// <summary>
		/// Builds each item in turn and stops at the first file name that ImageUtils treats as an
		/// image.
		/// </summary>
		public bool HasImages => this.Any(m => FTM.Shared.ImageUtils.IsImage(m.Filename));
		public IEnumerator<IMedia> GetEnumerator()
			=> _dm.Db.Query(Select + " ORDER BY ID", Args).Select(r => (IMedia)new FtmMedia(_dm, (int)Row.L(r, "ID"))).GetEnumerator();

		/// <summary>Links the media item to this collection's owner (once), as one change log entry.</summary>
		public void Link(IMedia media)
		{
			// A whole-tree collection has no owner to link to, and an item already linked is
			// skipped, so repeated calls add at most one MediaLink row.
			if (_ownerType == null || this.Any(m => m.ID == media.ID))
				return;
			// The insert runs as an Add command labelled with the file name. Person owners are
			// recorded as Person; the others are recorded as Media.
			_dm.RunCommand("Link media " + media.Filename, () => _dm.Db.Insert("MediaLink", new Dictionary<string, object>
			{
				["MediaID"] = (int)media.ID,
				["OwnerType"] = (int)_ownerType,
				["OwnerID"] = _ownerId
			}), _ownerType == OwnerType.Person ? CommandOwner.Person : CommandOwner.Media, _ownerId, CommandOperationType.Add);
		}
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>A row read and written field by field; a change goes through TreeDb.Update, so it is part of the open command.</summary>
	public abstract class FtmRow
	{
		protected readonly DataManager _dm;
		private readonly string _table;
		private readonly long _id;

		protected FtmRow(DataManager dm, string table, long id)
		{
			_dm = dm;
			_table = table;
			_id = id;
		}

		/// <summary>
		/// Fetched anew on each access, so each getter in a subclass costs one row lookup.
		/// </summary>
		protected Dictionary<string, object> R => _dm.Db.Row(_table, _id);
		protected string S(string column) => Row.S(R, column);
		protected void Set(string column, object value) => _dm.Db.Update(_table, _id, new Dictionary<string, object> { [column] = value });
		/// <summary>
		/// Equality needs the same concrete type as well as the ID, since each table numbers its
		/// own rows: a note and a task with ID 5 differ.
		/// </summary>
		public override bool Equals(object obj) => obj is FtmRow r && r.GetType() == GetType() && r._id == _id;
		public override int GetHashCode() => (int)_id;
	}

	public class FtmMasterSource : FtmRow, IMasterSource
	{
		public FtmMasterSource(DataManager dm, SourceID id) : base(dm, "MasterSource", (int)id)
		{
			ID = id;
		}

		public SourceID ID { get; }
		public string Title { get => S("Title"); set => Set("Title", value); }
		public string Author { get => S("Author"); set => Set("Author", value); }
		public string PublisherName { get => S("PublisherName"); set => Set("PublisherName", value); }
		public string PublisherLocation { get => S("PublisherLocation"); set => Set("PublisherLocation", value); }
		public string CallNumber { get => S("CallNumber"); set => Set("CallNumber", value); }
		public string Comment { get => S("Comment"); set => Set("Comment", value); }
		public override string ToString() => Title;
	}

	public class FtmRepository : FtmRow, IRepository
	{
		public FtmRepository(DataManager dm, RepositoryID id) : base(dm, "Repository", (int)id)
		{
			ID = id;
		}

		public RepositoryID ID { get; }
		public string Name { get => S("Name"); set => Set("Name", value); }
		public string Address { get => S("Address"); set => Set("Address", value); }
		public string Phone { get => S("Phone"); set => Set("Phone", value); }
		public string Email { get => S("Email"); set => Set("Email", value); }
		public override string ToString() => Name;
	}

	public class FtmCitation : FtmRow, ICitation
	{
		public FtmCitation(DataManager dm, CitationID id) : base(dm, "Citation", (int)id)
		{
			ID = id;
		}

		public CitationID ID { get; }
		public IMasterSource MasterSource => _dm.MasterSources.Get((int)Row.L(R, "MasterSourceID"));
		public string CitationText { get => S("CitationText"); set => Set("CitationText", value); }
		public string Location { get => S("Location"); set => Set("Location", value); }
		public string Footnote { get => S("Footnote"); set => Set("Footnote", value); }
		public string Abbreviation { get => S("Abbreviation"); set => Set("Abbreviation", value); }
		public MyFamily.Shared.Source.CitationInfoBits Info => (MyFamily.Shared.Source.CitationInfoBits)Row.L(R, "Info");
		public override string ToString() => MasterSource?.Title + ", " + Location;
	}

	public class FtmNote : FtmRow, INote, IOwned
	{
		public FtmNote(DataManager dm, NoteID id) : base(dm, "Note", (int)id)
		{
			ID = id;
		}

		public NoteID ID { get; }
		public NoteType Type => (NoteType)Row.L(R, "Type");

		/// <summary>The person, fact, relationship or place the note is on.</summary>
		public object Owner
		{
			get
			{
				var r = R;
				var type = (OwnerType)Row.L(r, "OwnerType");
				long id = Row.L(r, "OwnerID");
				// Fact and place owners are built here directly; the other owner types are
				// resolved by DataManager.Owner.
				return type == OwnerType.Fact ? new FtmFact(_dm, (int)id) : type == OwnerType.Place ? new FtmPlace(_dm, (int)id) : _dm.Owner(type, id);
			}
		}
		public string Text { get => S("Text"); set => Set("Text", value); }
	}

	public class FtmTask : FtmRow, ITask
	{
		public FtmTask(DataManager dm, TaskID id, object owner) : base(dm, "Task", (int)id)
		{
			ID = id;
			Owner = owner;
		}

		public TaskID ID { get; }
		public object Owner { get; }
		public string Text { get => S("Text"); set => Set("Text", value); }
		public int Priority { get => (int)Row.L(R, "Priority"); set => Set("Priority", value); }
		/// <summary>
		/// An empty or unparsable CreateDate reads as DateTime.MinValue, whereas DueDate reads as
		/// null.
		/// </summary>
		public DateTime CreateDate => DateTime.TryParse(S("CreateDate"), out var c) ? c : DateTime.MinValue;
		public DateTime? DueDate
		{
			get => DateTime.TryParse(S("DueDate"), out var d) ? d : (DateTime?)null;
			// Written in the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss), and a null value stores
			// null.
			set => Set("DueDate", value?.ToString("s"));
		}
		public bool IsComplete { get => Row.L(R, "IsComplete") != 0; set => Set("IsComplete", value ? 1 : 0); }

		/// <summary>The task's categories, one a line in the Categories column; adding or removing one stores it.</summary>
		public ICollection<string> Categories => new TaskCategories(this);

		private class TaskCategories : System.Collections.ObjectModel.Collection<string>
		{
			private readonly FtmTask _task;

			public TaskCategories(FtmTask task)
				: base(task.S("Categories").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList())
			{
				_task = task;
			}

			/// <summary>
			/// Rewrites the whole column after each change. A category containing a line break
			/// would come back as two on the next read.
			/// </summary>
			private void Save() => _task.Set("Categories", string.Join("\n", this));
			protected override void InsertItem(int index, string item) { base.InsertItem(index, item); Save(); }
			protected override void SetItem(int index, string item) { base.SetItem(index, item); Save(); }
			protected override void RemoveItem(int index) { base.RemoveItem(index); Save(); }
			protected override void ClearItems() { base.ClearItems(); Save(); }
		}
	}

	public class FtmWebLink : FtmRow, IWebLink
	{
		public FtmWebLink(DataManager dm, WebLinkID id, object owner) : base(dm, "WebLink", (int)id)
		{
			ID = id;
			Owner = owner;
		}

		public WebLinkID ID { get; }
		public object Owner { get; }
		public string Name { get => S("Name"); set => Set("Name", value); }
		public string URL { get => S("URL"); set => Set("URL", value); }
		public override string ToString() => Name;
	}

	/// <summary>The tasks of one owner.</summary>
	public class TaskCollection : ITaskCollection
	{
		private readonly DataManager _dm;
		private readonly OwnerType _ownerType;
		private readonly long _ownerId;

		public TaskCollection(DataManager dm, OwnerType ownerType, long ownerId)
		{
			_dm = dm;
			_ownerType = ownerType;
			_ownerId = ownerId;
		}

		public int Count => GetAll().Count;

		public IList<ITask> GetAll()
			=> _dm.Db.Query("SELECT ID FROM Task WHERE OwnerType = $p0 AND OwnerID = $p1 ORDER BY ID", (int)_ownerType, _ownerId)
				.Select(r => (ITask)new FtmTask(_dm, (int)Row.L(r, "ID"), _dm.Owner(_ownerType, _ownerId))).ToList();

		/// <summary>
		/// Loads all of the owner's tasks and picks one by ID, giving null when none matches.
		/// </summary>
		public ITask Get(TaskID id) => GetAll().FirstOrDefault(t => t.ID == id);

		public ITask Create(TaskData data)
		{
			// CreateDate is the local creation time in "s" form, and Insert returns the new row's
			// ID.
			long id = _dm.Db.Insert("Task", new Dictionary<string, object>
			{
				["OwnerType"] = (int)_ownerType, ["OwnerID"] = _ownerId, ["Text"] = data.Text, ["Priority"] = data.Priority,
				["CreateDate"] = DateTime.Now.ToString("s"), ["DueDate"] = data.DueDate?.ToString("s"), ["IsComplete"] = data.Complete ? 1 : 0
			});
			return new FtmTask(_dm, (int)id, _dm.Owner(_ownerType, _ownerId));
		}

		public TaskData Delete(ITask task)
		{
			// The values are copied before the row is deleted, so the returned TaskData can
			// describe the removed task. Categories and create date are not part of the copy.
			var data = new TaskData { ID = task.ID, Text = task.Text, Priority = task.Priority, DueDate = task.DueDate, Complete = task.IsComplete };
			_dm.Db.Delete("Task", (int)task.ID);
			return data;
		}

		public IEnumerator<ITask> GetEnumerator() => GetAll().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>The web links of one owner.</summary>
	public class WebLinkCollection : IWebLinkCollection
	{
		private readonly DataManager _dm;
		private readonly OwnerType _ownerType;
		private readonly long _ownerId;

		public WebLinkCollection(DataManager dm, OwnerType ownerType, long ownerId)
		{
			_dm = dm;
			_ownerType = ownerType;
			_ownerId = ownerId;
		}

		public int Count => GetAll().Count;

		public IList<IWebLink> GetAll()
			=> _dm.Db.Query("SELECT ID FROM WebLink WHERE OwnerType = $p0 AND OwnerID = $p1 ORDER BY ID", (int)_ownerType, _ownerId)
				.Select(r => (IWebLink)new FtmWebLink(_dm, (int)Row.L(r, "ID"), _dm.Owner(_ownerType, _ownerId))).ToList();

		public IWebLink Create(WebLinkData data)
		{
			long id = _dm.Db.Insert("WebLink", new Dictionary<string, object> { ["OwnerType"] = (int)_ownerType, ["OwnerID"] = _ownerId, ["Name"] = data.Name, ["URL"] = data.URL });
			return new FtmWebLink(_dm, (int)id, _dm.Owner(_ownerType, _ownerId));
		}

		public WebLinkData Delete(IWebLink link)
		{
			// Copied before the delete so the caller keeps the removed link's name and URL.
			var data = new WebLinkData { ID = link.ID, Name = link.Name, URL = link.URL };
			_dm.Db.Delete("WebLink", (int)link.ID);
			return data;
		}

		public IEnumerator<IWebLink> GetEnumerator() => GetAll().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
