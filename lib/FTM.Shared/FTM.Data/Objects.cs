using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Data
{
	/// <summary>Owner types of the link, note, task and web link rows.</summary>
	public enum OwnerType
	{
		Person = 0,
		Fact = 1,
		Relationship = 2,
		Place = 3
	}

	/// <summary>Rows are read from the tree file on each access, so objects always show the stored state.</summary>
	public static class Row
	{
		public static string S(Dictionary<string, object> r, string n) => r?[n] as string ?? "";
		public static long L(Dictionary<string, object> r, string n) => r?[n] == null ? 0 : Convert.ToInt64(r[n]);
		public static double? D(Dictionary<string, object> r, string n) => r?[n] == null ? (double?)null : Convert.ToDouble(r[n]);
	}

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

	public class FtmPlace : IPlace
	{
		private readonly DataManager _dm;

		public FtmPlace(DataManager dm, PlaceID id)
		{
			_dm = dm;
			ID = id;
		}

		public PlaceID ID { get; }
		private Dictionary<string, object> R => _dm.Db.Row("Place", (int)ID);
		public IPlaceName Name { get { var r = R; return new PlaceName(Row.S(r, "Name")) { Code = (int)Row.L(r, "Code"), Latitude = Row.D(r, "Latitude"), Longitude = Row.D(r, "Longitude") }; } }
		public string DisplayName => Row.S(R, "Name");
		public double? Latitude => Row.D(R, "Latitude");
		public double? Longitude => Row.D(R, "Longitude");
		public override bool Equals(object obj) => obj is FtmPlace p && p.ID == ID;
		public override int GetHashCode() => (int)ID;
		public override string ToString() => DisplayName;
	}

	public class FtmFact : IFact
	{
		private readonly DataManager _dm;

		public FtmFact(DataManager dm, FactID id)
		{
			_dm = dm;
			ID = id;
		}

		public FactID ID { get; }
		private Dictionary<string, object> R => _dm.Db.Row("Fact", (int)ID);
		public IFactType Type => _dm.FactTypes.Get((int)Row.L(R, "FactTypeID"));
		public IDate Date => _dm.ReadDate(Row.S(R, "Date"));
		public IPlace Place { get { long p = Row.L(R, "PlaceID"); return p == 0 ? null : new FtmPlace(_dm, (int)p); } }
		public string Text => Row.S(R, "Text");
		public bool IsPrivate => Row.L(R, "Private") != 0;
		public bool IsPreferred => Row.L(R, "Preferred") != 0;
		public object Owner
		{
			get
			{
				var r = R;
				long p = Row.L(r, "PersonID");
				return p != 0 ? (object)_dm.People.Get((int)p) : _dm.Relationships.Get((RelationshipID)(int)Row.L(r, "RelationshipID"));
			}
		}
		public override bool Equals(object obj) => obj is FtmFact f && f.ID == ID;
		public override int GetHashCode() => (int)ID;
		public override string ToString() => (Date?.ToString() + " " + Place?.DisplayName + " " + Text).Trim();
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

		private IList<IFact> Select(string where, params object[] args)
			=> _dm.Db.Query("SELECT ID FROM Fact WHERE " + _ownerColumn + " = $p0" + where + " ORDER BY SortDate, ID", new object[] { _ownerId }.Concat(args).ToArray())
				.Select(r => (IFact)new FtmFact(_dm, (int)Row.L(r, "ID"))).ToList();

		public int Count => GetAll().Count;
		public IList<IFact> GetAll() => Select("");
		public IList<IFact> FindAll(FactTypeID type) => new List<IFact>(Select(" AND FactTypeID = $p1", (int)type));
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

	public class FtmPerson : IPerson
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
		public bool IsDead => Row.L(R, "IsDead") != 0 || Death != null;
		public IMedia Photo { get { long m = Row.L(R, "PhotoID"); return m == 0 ? null : _dm.Media.Get((int)m); } }
		public object PreferredMediaFileCrop => null;
		public IList<ICitation> Citations => _dm.GetCitations(OwnerType.Person, (int)ID);
		public IList<INote> Notes => _dm.GetNotes(OwnerType.Person, (int)ID);
		public IList<ITask> Tasks => _dm.GetTasks(OwnerType.Person, (int)ID);
		public IList<IWebLink> WebLinks => _dm.GetWebLinks(OwnerType.Person, (int)ID);

		/// <summary>The couples this person is a child of, preferred first.</summary>
		public IList<IRelationship> GetParents()
			=> _dm.Db.Query("SELECT RelationshipID FROM ChildRelationship WHERE PersonID = $p0 ORDER BY Preferred DESC, ID", (int)ID)
				.Select(r => _dm.Relationships.Get((RelationshipID)(int)Row.L(r, "RelationshipID"))).ToList();

		public IRelationship GetPreferredParents() => GetParents().FirstOrDefault();

		public IList<IRelationship> GetRelationships(bool includePrivate)
			=> _dm.Db.Query("SELECT ID FROM Relationship WHERE Person1ID = $p0 OR Person2ID = $p0 ORDER BY Preferred DESC, ID", (int)ID)
				.Select(r => _dm.Relationships.Get((RelationshipID)(int)Row.L(r, "ID"))).ToList();

		public IRelationship GetPreferredRelationship() => GetRelationships(false).FirstOrDefault();

		public string GetAutoReferenceNumber() => ((int)ID).ToString();

		/// <summary>"ls": "Family, Given (birth-death)"; other formats as PersonName.</summary>
		public string ToString(string format)
		{
			if (format == "ls")
			{
				string life = Birth?.Date?.Year + "-" + Death?.Date?.Year;
				return Name.ToString("L") + (life == "-" ? "" : " (" + life + ")");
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
		public IPerson Primary { get { long p = Row.L(R, "Person1ID"); return p == 0 ? null : _dm.People.Get((int)p); } }
		public IPerson Secondary { get { long p = Row.L(R, "Person2ID"); return p == 0 ? null : _dm.People.Get((int)p); } }
		public RelationshipNature Nature => (RelationshipNature)Row.L(R, "Nature");
		public RelationshipStatus Status => (RelationshipStatus)Row.L(R, "Status");
		public IFactCollection Facts => new FactCollection(_dm, "RelationshipID", (int)ID);

		public IList<IChild> GetChildren(bool includeAll)
			=> _dm.Db.Query("SELECT PersonID, Nature FROM ChildRelationship WHERE RelationshipID = $p0 ORDER BY ID", (int)ID)
				.Select(r => (IChild)new FtmChild(_dm.People.Get((int)Row.L(r, "PersonID")), (RelationshipNature)Row.L(r, "Nature")))
				.OrderBy(c => c.Person.Birth?.Date?.SortValue ?? int.MaxValue).ToList();

		public string GetAutoReferenceNumber() => ((int)ID).ToString();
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
		public string Filename => Row.S(R, "Filename");
		public string Caption => Row.S(R, "Caption");
		public string Description => Row.S(R, "Description");
		public Image Thumbnail => null;

		/// <summary>The image file, relative paths from the tree's media folder; null when it is missing.</summary>
		public Image GetMediaImage()
		{
			string path = Path.IsPathRooted(Filename) ? Filename : Path.Combine(_dm.MediaDirectory, Filename);
			return File.Exists(path) ? Image.FromFile(path) : null;
		}
	}

	public class MediaCollection : IMediaCollection
	{
		private readonly DataManager _dm;

		public MediaCollection(DataManager dm) { _dm = dm; }

		public int Count => Convert.ToInt32(_dm.Db.Scalar("SELECT COUNT(*) FROM Media"));
		public IMedia Get(MediaID id) => _dm.Db.Row("Media", (int)id) == null ? null : new FtmMedia(_dm, id);
		public IEnumerator<IMedia> GetEnumerator()
			=> _dm.Db.Query("SELECT ID FROM Media ORDER BY ID").Select(r => (IMedia)new FtmMedia(_dm, (int)Row.L(r, "ID"))).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class FtmMasterSource : IMasterSource
	{
		public FtmMasterSource(Dictionary<string, object> r)
		{
			ID = (int)Row.L(r, "ID");
			Title = Row.S(r, "Title");
			Author = Row.S(r, "Author");
			PublisherName = Row.S(r, "PublisherName");
			PublisherLocation = Row.S(r, "PublisherLocation");
			CallNumber = Row.S(r, "CallNumber");
			Comment = Row.S(r, "Comment");
		}

		public SourceID ID { get; }
		public string Title { get; }
		public string Author { get; }
		public string PublisherName { get; }
		public string PublisherLocation { get; }
		public string CallNumber { get; }
		public string Comment { get; }
	}

	public class FtmCitation : ICitation
	{
		private readonly DataManager _dm;
		private readonly Dictionary<string, object> _r;

		public FtmCitation(DataManager dm, Dictionary<string, object> r)
		{
			_dm = dm;
			_r = r;
		}

		public CitationID ID => (int)Row.L(_r, "ID");
		public IMasterSource MasterSource => _dm.MasterSources.Get((int)Row.L(_r, "MasterSourceID"));
		public string CitationText => Row.S(_r, "CitationText");
		public string Location => Row.S(_r, "Location");
		public string Footnote => Row.S(_r, "Footnote");
		public string Abbreviation => Row.S(_r, "Abbreviation");
		public string Info => MasterSource?.Title + ", " + Location;
	}

	public class FtmNote : INote
	{
		public FtmNote(Dictionary<string, object> r)
		{
			ID = (int)Row.L(r, "ID");
			Type = (NoteType)Row.L(r, "Type");
			Text = Row.S(r, "Text");
		}

		public NoteID ID { get; }
		public NoteType Type { get; }
		public string Text { get; }
	}

	public class FtmTask : ITask
	{
		public FtmTask(Dictionary<string, object> r, object owner)
		{
			ID = (int)Row.L(r, "ID");
			Text = Row.S(r, "Text");
			Priority = (int)Row.L(r, "Priority");
			CreateDate = DateTime.TryParse(Row.S(r, "CreateDate"), out var c) ? c : DateTime.MinValue;
			DueDate = DateTime.TryParse(Row.S(r, "DueDate"), out var d) ? d : (DateTime?)null;
			IsComplete = Row.L(r, "IsComplete") != 0;
			Categories = Row.S(r, "Categories");
			Owner = owner;
		}

		public TaskID ID { get; }
		public string Text { get; }
		public int Priority { get; }
		public DateTime CreateDate { get; }
		public DateTime? DueDate { get; }
		public bool IsComplete { get; }
		public string Categories { get; }
		public object Owner { get; }
	}

	public class FtmWebLink : IWebLink
	{
		public FtmWebLink(Dictionary<string, object> r, object owner)
		{
			ID = (int)Row.L(r, "ID");
			Name = Row.S(r, "Name");
			URL = Row.S(r, "URL");
			Owner = owner;
		}

		public WebLinkID ID { get; }
		public string Name { get; }
		public string URL { get; }
		public object Owner { get; }
	}
}
