using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FTM.Data.NextDB.Managers.Extended;
using FTM.Data.NextDB.Managers.Extended.Data;
using FTM.Data.NextDB.Sort;
using MyFamily.Shared.Interfaces;

namespace FTM.Data.NextDB.Managers
{
	/// <summary>A couple of the Relationship table: its kind (RelationshipNature) and state (RelationshipStatus).</summary>
	public interface IDbRelationship
	{
		int ID { get; }
		int Nature { get; set; }
		int Status { get; set; }
		/// <summary>Writes the kind and state to the tree.</summary>
		void Save();
	}

	/// <summary>A child of a couple: Nature1 is the child's kind of tie to Person1 of the couple, Nature2 to Person2.</summary>
	public interface IDbChildRelationship
	{
		int ID { get; }
		int Nature1 { get; set; }
		int Nature2 { get; set; }
		IDbRelationship Relationship { get; }
		void Save();
	}

	public interface IDbRelationshipManager
	{
		/// <summary>The couple with this ID; null when there is none.</summary>
		IDbRelationship Get(int id);
	}

	public interface IDbChildRelationshipManager
	{
		/// <summary>The child row with this ID; null when there is none.</summary>
		IDbChildRelationship Get(int id);
	}

	public class DbRelationshipManager : IDbRelationshipManager, IExtendedDbRelationshipManager
	{
		private readonly TreeDb _db;

		public DbRelationshipManager(TreeDb db) { _db = db; }

		public IDbRelationship Get(int id) { var r = _db.Row("Relationship", id); return r == null ? null : new DbRelationship(_db, r); }

		/// <summary>
		/// The couples of the kind and state (null: any), optionally only those with a marriage fact, a death fact of
		/// either partner or a divorce fact; sorted by the first or second partner's name ("Family, Given").
		/// </summary>
		public Task<ICustomSelectionSortedList<CoupleRelationshipInfo>> GetRelationsByNatureAndStatus(int? nature, int? status, bool sortByPerson1, bool ascending,
			bool withMarriageFact, bool withDeathFact, bool withDivorceFact)
			=> Task.Run(() =>
			{
				var rows = _db.Query("SELECT r.ID, r.Nature, r.Status, r.Person1ID, r.Person2ID, p1.FamilyName AS F1, p1.GivenName AS G1, p2.FamilyName AS F2, p2.GivenName AS G2 " +
					"FROM Relationship r LEFT JOIN Person p1 ON p1.ID = r.Person1ID LEFT JOIN Person p2 ON p2.ID = r.Person2ID " +
					"WHERE ($p0 IS NULL OR r.Nature = $p0) AND ($p1 IS NULL OR r.Status = $p1) " +
					"AND ($p2 = 0 OR EXISTS (SELECT 1 FROM Fact f WHERE f.RelationshipID = r.ID AND f.FactTypeID = $p5)) " +
					"AND ($p3 = 0 OR EXISTS (SELECT 1 FROM Fact f WHERE f.PersonID IN (r.Person1ID, r.Person2ID) AND f.FactTypeID = $p6)) " +
					"AND ($p4 = 0 OR EXISTS (SELECT 1 FROM Fact f WHERE f.RelationshipID = r.ID AND f.FactTypeID = $p7))",
					nature, status, withMarriageFact ? 1 : 0, withDeathFact ? 1 : 0, withDivorceFact ? 1 : 0, (int)FactTypeID.Marriage, (int)FactTypeID.Death, (int)FactTypeID.Divorce);
				var items = rows.Select(r => new CoupleRelationshipInfo
				{
					ID = (int)Row.L(r, "ID"),
					Nature = (int)Row.L(r, "Nature"),
					Status = (int)Row.L(r, "Status"),
					Person1FullNameReversed = NameSort.Reversed(Row.S(r, "F1"), Row.S(r, "G1")),
					Person2FullNameReversed = NameSort.Reversed(Row.S(r, "F2"), Row.S(r, "G2"))
				});
				return (ICustomSelectionSortedList<CoupleRelationshipInfo>)new CustomSelectionSortedList<CoupleRelationshipInfo>(
					NameSort.Sort(items, i => sortByPerson1 ? i.Person1FullNameReversed : i.Person2FullNameReversed, i => i.ID, ascending), i => i.ID);
			});
	}

	public class DbChildRelationshipManager : IDbChildRelationshipManager, IExtendedDbChildRelationshipManager
	{
		private readonly TreeDb _db;
		private readonly DbRelationshipManager _relationships;

		public DbChildRelationshipManager(TreeDb db, DbRelationshipManager relationships)
		{
			_db = db;
			_relationships = relationships;
		}

		public IDbChildRelationship Get(int id) { var r = _db.Row("ChildRelationship", id); return r == null ? null : new DbChildRelationship(_db, r, _relationships); }

		/// <summary>
		/// The parent-child ties of the kind, one a parent: a child of a couple of two is tied to each; sorted by the
		/// child's or the parent's name. A tie's ID is its child row's ID times 2, plus 1 for Person2 of the couple.
		/// </summary>
		public Task<ICustomSelectionSortedList<ChildParentRelationshipInfo>> GetRelationshipsByNature(int nature, bool sortByChild, bool ascending)
			=> Task.Run(() =>
			{
				var rows = _db.Query("SELECT c.ID, c.Nature, c.Nature2, r.Person1ID, r.Person2ID, p1.FamilyName AS F1, p1.GivenName AS G1, p2.FamilyName AS F2, p2.GivenName AS G2, " +
					"ch.FamilyName AS FC, ch.GivenName AS GC FROM ChildRelationship c JOIN Relationship r ON r.ID = c.RelationshipID " +
					"LEFT JOIN Person p1 ON p1.ID = r.Person1ID LEFT JOIN Person p2 ON p2.ID = r.Person2ID LEFT JOIN Person ch ON ch.ID = c.PersonID " +
					"WHERE (r.Person1ID IS NOT NULL AND c.Nature = $p0) OR (r.Person2ID IS NOT NULL AND c.Nature2 = $p0)", nature);
				var items = new List<ChildParentRelationshipInfo>();
				foreach (var r in rows)
				{
					for (int natureId = 1; natureId <= 2; natureId++)
					{
						if (r["Person" + natureId + "ID"] == null || Row.L(r, natureId == 1 ? "Nature" : "Nature2") != nature)
							continue;
						items.Add(new ChildParentRelationshipInfo
						{
							ID = (int)Row.L(r, "ID") * 2 + natureId - 1,
							ChildRelId = Row.L(r, "ID"),
							NatureId = natureId,
							ParentFullNameReversed = NameSort.Reversed(Row.S(r, "F" + natureId), Row.S(r, "G" + natureId)),
							ChildFullNameReversed = NameSort.Reversed(Row.S(r, "FC"), Row.S(r, "GC"))
						});
					}
				}
				return (ICustomSelectionSortedList<ChildParentRelationshipInfo>)new CustomSelectionSortedList<ChildParentRelationshipInfo>(
					NameSort.Sort(items, i => sortByChild ? i.ChildFullNameReversed : i.ParentFullNameReversed, i => i.ID, ascending), i => i.ID);
			});
	}

	internal class DbRelationship : IDbRelationship
	{
		private readonly TreeDb _db;

		public DbRelationship(TreeDb db, Dictionary<string, object> r)
		{
			_db = db;
			ID = (int)Row.L(r, "ID");
			Nature = (int)Row.L(r, "Nature");
			Status = (int)Row.L(r, "Status");
		}

		public int ID { get; }
		public int Nature { get; set; }
		public int Status { get; set; }

		public void Save() => _db.Update("Relationship", ID, new Dictionary<string, object> { ["Nature"] = Nature, ["Status"] = Status });
	}

	internal class DbChildRelationship : IDbChildRelationship
	{
		private readonly TreeDb _db;
		private readonly long _relationshipId;
		private readonly DbRelationshipManager _relationships;

		public DbChildRelationship(TreeDb db, Dictionary<string, object> r, DbRelationshipManager relationships)
		{
			_db = db;
			_relationships = relationships;
			ID = (int)Row.L(r, "ID");
			Nature1 = (int)Row.L(r, "Nature");
			Nature2 = (int)Row.L(r, "Nature2");
			_relationshipId = Row.L(r, "RelationshipID");
		}

		public int ID { get; }
		public int Nature1 { get; set; }
		public int Nature2 { get; set; }
		public IDbRelationship Relationship => _relationships.Get((int)_relationshipId);

		public void Save() => _db.Update("ChildRelationship", ID, new Dictionary<string, object> { ["Nature"] = Nature1, ["Nature2"] = Nature2 });
	}

	internal static class NameSort
	{
		/// <summary>"Family, Given"; the one of them there is when the other is empty.</summary>
		public static string Reversed(string family, string given)
			=> string.IsNullOrWhiteSpace(family) || string.IsNullOrWhiteSpace(given) ? (family + given).Trim() : family.Trim() + ", " + given.Trim();

		/// <summary>By name, ignoring case, then by ID; both reversed when descending.</summary>
		public static List<T> Sort<T>(IEnumerable<T> items, Func<T, string> name, Func<T, int> id, bool ascending)
		{
			var sorted = items.OrderBy(name, StringComparer.CurrentCultureIgnoreCase).ThenBy(id).ToList();
			if (!ascending)
				sorted.Reverse();
			return sorted;
		}
	}
}

namespace FTM.Data.NextDB.Managers.Extended
{
	public interface IExtendedDbRelationshipManager
	{
		Task<ICustomSelectionSortedList<CoupleRelationshipInfo>> GetRelationsByNatureAndStatus(int? nature, int? status, bool sortByPerson1, bool ascending,
			bool withMarriageFact, bool withDeathFact, bool withDivorceFact);
	}

	public interface IExtendedDbChildRelationshipManager
	{
		Task<ICustomSelectionSortedList<ChildParentRelationshipInfo>> GetRelationshipsByNature(int nature, bool sortByChild, bool ascending);
	}
}

namespace FTM.Data.NextDB.Managers.Extended.Data
{
	/// <summary>A row of the couples list.</summary>
	public class CoupleRelationshipInfo
	{
		public int ID { get; set; }
		public int Nature { get; set; }
		public int Status { get; set; }
		public string Person1FullNameReversed { get; set; }
		public string Person2FullNameReversed { get; set; }
	}

	/// <summary>A row of the parent-child list: the child row and which parent of its couple (NatureId 1 or 2).</summary>
	public class ChildParentRelationshipInfo
	{
		public int ID { get; set; }
		public long ChildRelId { get; set; }
		public int NatureId { get; set; }
		public string ParentFullNameReversed { get; set; }
		public string ChildFullNameReversed { get; set; }
	}
}

namespace FTM.Data.NextDB.Sort
{
	/// <summary>Rows in a chosen order, each known by its ID.</summary>
	public interface ICustomSelectionSortedList<T>
	{
		int Count { get; }
		T this[int index] { get; }
		int GetObjectIdByIndex(int index);
		/// <summary>The rows' IDs in the list's order.</summary>
		IList<int> GetOrderedIDs();
	}

	public class CustomSelectionSortedList<T> : ICustomSelectionSortedList<T>
	{
		private readonly IList<T> _items;
		private readonly Func<T, int> _id;

		public CustomSelectionSortedList(IList<T> items, Func<T, int> id)
		{
			_items = items;
			_id = id;
		}

		public int Count => _items.Count;
		public T this[int index] => index >= 0 && index < _items.Count ? _items[index] : default(T);
		public int GetObjectIdByIndex(int index) => _id(_items[index]);
		public IList<int> GetOrderedIDs() => _items.Select(_id).ToList();
	}
}
