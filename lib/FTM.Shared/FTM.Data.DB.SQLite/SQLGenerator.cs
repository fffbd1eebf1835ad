/*
 * Turns one people-filter item, read from an ExpandoObject or a parsed JObject, into a SQLite
 * statement that returns a column of person IDs, and names the tables whose changes make that
 * result stale. GenerateSQL clears the parameter list, Build dispatches on the item's Type, and
 * the fact and text criteria pass through FactCriterion, DateCriterion or TextCriterion and finish
 * in Match. Every value taken from the JSON goes through P, so the SQL text holds only $pN
 * placeholders and the list travels with it through TreeDb.WithParameters.
 * InvalidatingTablesGenerator reads the same Type field with the same helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json.Linq;

namespace FTM.Data.DB.SQLite
{
	/// <summary>
	/// Turns a people-filter item (its JSON) into the SQL that selects its people (a column named ID).
	/// The item's values are not written into the SQL text: they follow it as a parameter list
	/// (TreeDb.WithParameters) and are bound as $p0, $p1, ... when the item is run.
	/// </summary>
	public class SQLGenerator
	{
		private readonly IDataService _dataService;
		/// <summary>
		/// Values for the statement being built: entry i binds to $pi. This is per-instance state
		/// that GenerateSQL rebuilds, so one instance builds one statement at a time.
		/// </summary>
		private List<object> _args;

		public SQLGenerator(IDataService dataService)
		{
			_dataService = dataService;
		}

		/// <summary>True when the JSON (an ExpandoObject or a parsed JObject) has the member.</summary>
		public static bool IsPropertyExist(dynamic json, string name)
		{
			// A key that is present with a null value still counts. For a JObject, a JSON null is
			// a JValue token and not a C# null, so it counts as present too.
			if (json is IDictionary<string, object> d)
				return d.ContainsKey(name);
			if (json is JObject o)
				return o[name] != null;
			return false;
		}

		internal static object Get(object json, string name)
		{
			// Only scalar members are read. A nested object or array gives null, and so does a
			// JSON null, through jv.Value.
			if (json is IDictionary<string, object> d)
				return d.TryGetValue(name, out object v) ? v : null;
			if (json is JObject o && o[name] is JValue jv)
				return jv.Value;
			return null;
		}

		/// <summary>
		/// A missing member, and a string that does not parse, both give the missing default. Other
		/// values go through Convert.ToInt32, which rounds doubles to the nearest even number (2.5
		/// → 2, 3.5 → 4) and throws on overflow or on types it cannot convert.
		/// </summary>
		internal static int GetInt(object json, string name, int missing = 0)
		{
			object v = Get(json, name);
			if (v == null)
				return missing;
			if (v is string s)
				return int.TryParse(s, out int i) ? i : missing;
			if (v is PersonID p)
				return (int)p;
			return Convert.ToInt32(v);
		}

		/// <summary>
		/// A JSON true or false is used as it is. Anything else counts as true when it is a
		/// non-zero int, so "1" or 1 is true, and a missing member is false.
		/// </summary>
		internal static bool GetBool(object json, string name) => Get(json, name) is bool b ? b : GetInt(json, name) != 0;

		public string GenerateSQL(dynamic json)
		{
			object j = json;
			// A fresh list for each call makes the first placeholder of every statement $p0.
			_args = new List<object>();
			string sql = Build(j);
			return TreeDb.WithParameters(sql, _args.ToArray());
		}

		private string P(object value)
		{
			// The first call returns "$p0" and the second "$p1": the placeholder is the index the
			// value was stored at.
			_args.Add(value);
			return "$p" + (_args.Count - 1);
		}

		private string Build(object json)
		{
			// An item with no Type reads as 0, which is Person.
			var type = (FilterType)GetInt(json, "Type");
			switch (type)
			{
				case FilterType.Person:
					return "SELECT ID FROM Person WHERE ID = " + P(GetInt(json, "PersonID"));
				case FilterType.AllPersons:
					return "SELECT ID FROM Person";
				case FilterType.ManyPerson_Ancestor:
					return Ancestors(json);
				case FilterType.Person_Ancestor_AncestorCriteria_Match:
					// Descendants of the person: Gen 0 is the person, and each step adds the
					// children of any relationship in which the current person is either partner.
					// UNION drops repeated (ID, Gen) rows, and Gen < 999 caps the depth.
					return "WITH RECURSIVE d(ID, Gen) AS (SELECT " + P(GetInt(json, "PersonID")) + ", 0 UNION SELECT c.PersonID, d.Gen + 1 FROM d JOIN Relationship r ON r.Person1ID = d.ID OR r.Person2ID = d.ID JOIN ChildRelationship c ON c.RelationshipID = r.ID WHERE d.Gen < 999) SELECT DISTINCT ID FROM d";
				case FilterType.ManyPersons_IsFamily:
				case FilterType.AllFields:
					// The sex value is taken from PredefinedValue, or from Value when
					// PredefinedValue is absent. Only NotEqual gives "<>"; every other condition
					// compares with "=".
					if (GetInt(json, "FactType") == (int)FactTypeID.Sex)
						return "SELECT ID FROM Person WHERE Sex " + (Criteria(json) == FilterCriteria.Filter_NotEqual ? "<> " : "= ") + P(GetInt(json, "PredefinedValue", GetInt(json, "Value")));
					if (GetInt(json, "FactType") == (int)FactTypeID.Name)
						return TextCriterion(json, "SELECT ID FROM Person p", "SELECT ID, TRIM(GivenName || ' ' || FamilyName || ' ' || NameSuffix) AS V FROM Person");
					// FactTypeInfo defaults to AnyData, so a criterion with no part compares the
					// date, place and description together.
					return FactCriterion(json, GetInt(json, "FactType"), (FilterFactTypeInfo)GetInt(json, "FactTypeInfo", (int)FilterFactTypeInfo.AnyData));
				case FilterType.FactType:
					// Fact type 0 means facts of any type.
					return FactCriterion(json, 0, (FilterFactTypeInfo)GetInt(json, "FactTypeInfo", (int)FilterFactTypeInfo.AnyData));
				case FilterType.AllDates:
					return FactCriterion(json, 0, FilterFactTypeInfo.Date);
				case FilterType.AllPlaces:
					return FactCriterion(json, 0, FilterFactTypeInfo.Place);
				case FilterType.AllDescriptions:
					return FactCriterion(json, 0, FilterFactTypeInfo.Description);
				case FilterType.AllReasons:
					return FactCriterion(json, 0, FilterFactTypeInfo.AnyData);
				case FilterType.AllNotes:
					// Only notes whose OwnerType is 0 are read, and their OwnerID is taken as the
					// person ID.
					return TextCriterion(json, "SELECT ID FROM Person p", "SELECT n.OwnerID AS ID, n.Text AS V FROM Note n WHERE n.OwnerType = 0");
				case FilterType.AllMedia:
				case FilterType.MediaInfo:
					// AllMedia also puts the file name in front of the text it searches; MediaInfo
					// searches only the caption and the description.
					return TextCriterion(json, "SELECT ID FROM Person p", "SELECT l.OwnerID AS ID, " + (type == FilterType.AllMedia ? "m.Filename || ' ' || " : "") + "IFNULL(m.Caption, '') || ' ' || IFNULL(m.Description, '') AS V FROM MediaLink l JOIN Media m ON m.ID = l.MediaID WHERE l.OwnerType = 0");
				case FilterType.SourceInfo:
					return TextCriterion(json, "SELECT ID FROM Person p", "SELECT l.OwnerID AS ID, s.Title || ' ' || IFNULL(c.CitationText, '') || ' ' || IFNULL(c.Location, '') AS V FROM CitationLink l JOIN Citation c ON c.ID = l.CitationID JOIN MasterSource s ON s.ID = c.MasterSourceID WHERE l.OwnerType = 0");
				case FilterType.ManyPersons_SpouseCount:
					// Counts the relationships in which the person is either partner. For example,
					// Conditions Greater_Than with Value 1 gives "> $p0" with 1 bound.
					return "SELECT p.ID FROM Person p WHERE (SELECT COUNT(*) FROM Relationship r WHERE r.Person1ID = p.ID OR r.Person2ID = p.ID) " + Compare(Criteria(json)) + " " + P(GetInt(json, "Value"));
				case FilterType.ChildRelNature:
					return "SELECT DISTINCT c.PersonID AS ID FROM ChildRelationship c WHERE c.Nature " + (Criteria(json) == FilterCriteria.Filter_NotEqual ? "<> " : "= ") + P(GetInt(json, "PredefinedValue"));
				case FilterType.UnionRelNature:
				case FilterType.Family_Status:
					string column = type == FilterType.UnionRelNature ? "Nature" : "Status";
					// The column name comes from the type and not from the JSON, so only the
					// compared value needs a placeholder.
					return "SELECT p.ID FROM Person p JOIN Relationship r ON r.Person1ID = p.ID OR r.Person2ID = p.ID WHERE r." + column + (Criteria(json) == FilterCriteria.Filter_NotEqual ? " <> " : " = ") + P(GetInt(json, "PredefinedValue"));
				default:
					// Media notes, source notes, sticky notes and old-version lists: the tree file keeps no such rows.
					throw new ArgumentOutOfRangeException(nameof(json), type, "The tree file keeps no rows for this filter type.");
			}
		}

		private static FilterCriteria Criteria(object json) => (FilterCriteria)GetInt(json, "Conditions");

		/// <summary>
		/// Any criterion not listed here, Equal included, compares with "=".
		/// </summary>
		private static string Compare(FilterCriteria criteria)
		{
			switch (criteria)
			{
				case FilterCriteria.Filter_NotEqual: return "<>";
				case FilterCriteria.Filter_Before:
				case FilterCriteria.Filter_Less_Than: return "<";
				case FilterCriteria.Filter_After:
				case FilterCriteria.Filter_Greater_Than: return ">";
				default: return "=";
			}
		}

		/// <summary>
		/// Ancestors up to AncestorsGenerations (all parents, or the preferred ones only), with their
		/// spouses when IncludeAllSpouses, and their descendants up to DescendantsGenerations.
		/// </summary>
		private string Ancestors(object json)
		{
			// Generations takes precedence whenever it is present, even when it is 0. For example,
			// 2 gives parents (Gen 1) and grandparents (Gen 2), because the recursion stops once
			// a.Gen < 2 fails.
			int generations = IsPropertyExist(json, "Generations") ? GetInt(json, "Generations") : GetInt(json, "AncestorsGenerations", 999);
			string preferred = GetBool(json, "IncludeAllParents") ? "" : " AND c.Preferred = 1";
			// The x subquery splits each relationship into one row per partner, so both parents of
			// a child link are reached. PID IS NOT NULL skips the empty partner of a one-parent
			// relationship.
			string sql = "WITH RECURSIVE a(ID, Gen) AS (SELECT " + P(GetInt(json, "PersonID")) + ", 0"
				+ " UNION SELECT x.PID, a.Gen + 1 FROM a JOIN ChildRelationship c ON c.PersonID = a.ID" + preferred
				+ " JOIN (SELECT ID AS RID, Person1ID AS PID FROM Relationship UNION ALL SELECT ID, Person2ID FROM Relationship) x ON x.RID = c.RelationshipID"
				+ " WHERE x.PID IS NOT NULL AND a.Gen < " + P(generations) + ")";
			string people = "SELECT ID FROM a";
			// Adds the partners of ancestors only (Gen > 0), not those of the starting person.
			if (GetBool(json, "IncludeAllSpouses"))
				people += " UNION SELECT CASE WHEN r.Person1ID = a.ID THEN r.Person2ID ELSE r.Person1ID END FROM a JOIN Relationship r ON (r.Person1ID = a.ID OR r.Person2ID = a.ID) WHERE a.Gen > 0";
			int descendants = GetInt(json, "DescendantsGenerations");
			// Descendants start from the ancestors, not from the person, so a value of 1 adds the
			// ancestors' children, such as siblings and aunts or uncles.
			if (descendants > 0)
				return sql + ", d(ID, Gen) AS (SELECT ID, 0 FROM a WHERE Gen > 0 UNION SELECT c.PersonID, d.Gen + 1 FROM d JOIN Relationship r ON r.Person1ID = d.ID OR r.Person2ID = d.ID JOIN ChildRelationship c ON c.RelationshipID = r.ID WHERE d.Gen < " + P(descendants) + ")"
					+ " SELECT ID FROM (" + people + " UNION SELECT ID FROM d) WHERE ID IS NOT NULL";
			// This outer filter drops the null partners that the spouse step can yield.
			return sql + " SELECT ID FROM (" + people + ") WHERE ID IS NOT NULL";
		}

		/// <summary>
		/// People with facts (their own, or of their couples) of the type (0 = any type) whose part meets the
		/// criterion. Exists/NotExists ask whether there is such a fact at all; Blank/NotBlank whether the part is empty.
		/// With MatchAll, every such fact must meet it.
		/// </summary>
		private string FactCriterion(object json, int factType, FilterFactTypeInfo part)
		{
			// One row per person fact, plus each couple fact repeated once for each partner. When
			// a type is given, the type is bound twice, as two separate placeholders.
			string facts = "SELECT f.PersonID AS ID, f.Date, f.SortDate, f.Text, pl.Name AS PlaceName FROM Fact f LEFT JOIN Place pl ON pl.ID = f.PlaceID WHERE f.PersonID IS NOT NULL"
				+ " UNION ALL SELECT x.PID, f.Date, f.SortDate, f.Text, pl.Name FROM Fact f LEFT JOIN Place pl ON pl.ID = f.PlaceID"
				+ " JOIN (SELECT ID AS RID, Person1ID AS PID FROM Relationship UNION ALL SELECT ID, Person2ID FROM Relationship) x ON x.RID = f.RelationshipID";
			if (factType != 0)
				facts = "SELECT f.PersonID AS ID, f.Date, f.SortDate, f.Text, pl.Name AS PlaceName FROM Fact f LEFT JOIN Place pl ON pl.ID = f.PlaceID WHERE f.PersonID IS NOT NULL AND f.FactTypeID = " + P(factType)
					+ " UNION ALL SELECT x.PID, f.Date, f.SortDate, f.Text, pl.Name FROM Fact f LEFT JOIN Place pl ON pl.ID = f.PlaceID"
					+ " JOIN (SELECT ID AS RID, Person1ID AS PID FROM Relationship UNION ALL SELECT ID, Person2ID FROM Relationship) x ON x.RID = f.RelationshipID WHERE f.FactTypeID = " + P(factType);
			string value;
			switch (part)
			{
				// IFNULL turns missing parts into '', so Blank matches facts without that part.
				case FilterFactTypeInfo.Date: value = "IFNULL(Date, '')"; break;
				case FilterFactTypeInfo.Place: value = "IFNULL(PlaceName, '')"; break;
				case FilterFactTypeInfo.Description: value = "IFNULL(Text, '')"; break;
				default: value = "TRIM(IFNULL(Date, '') || ' ' || IFNULL(PlaceName, '') || ' ' || IFNULL(Text, ''))"; break;
			}
			var criteria = Criteria(json);
			// Only these four criteria compare day numbers. Any other criterion on a date, such as
			// Contains or Less_Than, compares the date's text.
			if (part == FilterFactTypeInfo.Date && (criteria == FilterCriteria.Filter_Before || criteria == FilterCriteria.Filter_After || criteria == FilterCriteria.Filter_Equal || criteria == FilterCriteria.Filter_NotEqual))
				return DateCriterion(json, facts, criteria);
			return TextCriterion(json, "SELECT ID FROM Person p", "SELECT ID, " + value + " AS V FROM (" + facts + ")");
		}

		/// <summary>Dates compare by their day numbers: the value's first day for Before/Equal, its last day for After.</summary>
		private string DateCriterion(object json, string facts, FilterCriteria criteria)
		{
			IDate date = new DateAuthority().ParseDate(Convert.ToString(Get(json, "Value")));
			int first = date.SortValue;
			// With a range date, the last day is the range's end; a single date has the same first
			// and last day.
			int last = date is IRange<IDate> range && range.End != null ? range.End.SortValue : first;
			string test;
			switch (criteria)
			{
				// For example, with first 100 and last 200: Before matches SortDate 1–99, After
				// matches 201 and above, NotEqual matches 1–99 or 201 and above, and Equal matches
				// 100–200. The SortDate > 0 tests keep facts whose SortDate is 0 or less out of
				// Before and NotEqual.
				case FilterCriteria.Filter_Before: test = "SortDate > 0 AND SortDate < " + P(first); break;
				case FilterCriteria.Filter_After: test = "SortDate > " + P(last); break;
				case FilterCriteria.Filter_NotEqual: test = "SortDate > 0 AND SortDate NOT BETWEEN " + P(first) + " AND " + P(last); break;
				default: test = "SortDate BETWEEN " + P(first) + " AND " + P(last); break;
			}
			return Match(json, "SELECT ID FROM Person p", "SELECT ID, CASE WHEN " + test + " THEN 1 ELSE 0 END AS M FROM (" + facts + ")");
		}

		/// <summary>A text criterion over rows (ID, V) that belong to a person.</summary>
		private string TextCriterion(object json, string people, string rows)
		{
			var criteria = Criteria(json);
			string v = Convert.ToString(Get(json, "Value")) ?? "";
			switch (criteria)
			{
				// Exists and NotExists ignore Value and MatchAll.
				case FilterCriteria.Filter_Exists:
					return "SELECT DISTINCT ID FROM (" + rows + ") WHERE ID IS NOT NULL";
				case FilterCriteria.Filter_NotExists:
					// The inner ID IS NOT NULL is needed because NOT IN against a list that holds
					// a NULL matches no rows in SQL.
					return people + " WHERE p.ID NOT IN (SELECT ID FROM (" + rows + ") WHERE ID IS NOT NULL)";
			}
			string test;
			switch (criteria)
			{
				// The collation on the right-hand operand makes the comparison case-insensitive.
				// Contains and NotContains get the same effect through LOWER on both sides.
				case FilterCriteria.Filter_NotEqual: test = "V <> " + P(v) + " COLLATE NOCASE"; break;
				case FilterCriteria.Filter_Contains: test = "INSTR(LOWER(V), LOWER(" + P(v) + ")) > 0"; break;
				case FilterCriteria.Filter_NotContains: test = "INSTR(LOWER(V), LOWER(" + P(v) + ")) = 0"; break;
				case FilterCriteria.Filter_Blank: test = "TRIM(V) = ''"; break;
				case FilterCriteria.Filter_NotBlank: test = "TRIM(V) <> ''"; break;
				case FilterCriteria.Filter_Before:
				case FilterCriteria.Filter_Less_Than: test = "V < " + P(v) + " COLLATE NOCASE"; break;
				case FilterCriteria.Filter_After:
				case FilterCriteria.Filter_Greater_Than: test = "V > " + P(v) + " COLLATE NOCASE"; break;
				// Equal, and every criterion not handled above, compares with "=".
				default: test = "V = " + P(v) + " COLLATE NOCASE"; break;
			}
			return Match(json, people, "SELECT ID, CASE WHEN " + test + " THEN 1 ELSE 0 END AS M FROM (" + rows + ")");
		}

		/// <summary>People with a matching row (M = 1); with MatchAll, people all of whose rows match.</summary>
		private static string Match(object json, string people, string marked)
		{
			// MIN(M) = 1 holds only when every row of the person matches. People with no rows at
			// all never appear.
			if (GetBool(json, "MatchAll"))
				return "SELECT ID FROM (" + marked + ") WHERE ID IS NOT NULL GROUP BY ID HAVING MIN(M) = 1";
			return "SELECT DISTINCT ID FROM (" + marked + ") WHERE M = 1 AND ID IS NOT NULL";
		}
	}

	/// <summary>The tables whose changes make a filter item's stored result stale.</summary>
	public class InvalidatingTablesGenerator
	{
		private readonly IDataService _dataService;

		public InvalidatingTablesGenerator(IDataService dataService)
		{
			_dataService = dataService;
		}

		/// <summary>
		/// Every type that is not listed, including all the fact criteria, gets the fact-based
		/// mask.
		/// </summary>
		public TableIDMask GetInvalidatingTables(dynamic json)
		{
			object j = json;
			// Reads Type in the same way Build does, so a missing Type is treated as Person here
			// too.
			switch ((FilterType)SQLGenerator.GetInt(j, "Type"))
			{
				case FilterType.Person:
				case FilterType.AllPersons:
					return TableIDMask.Person;
				case FilterType.ManyPerson_Ancestor:
				case FilterType.Person_Ancestor_AncestorCriteria_Match:
				case FilterType.ManyPersons_SpouseCount:
				case FilterType.UnionRelNature:
				case FilterType.Family_Status:
				case FilterType.ChildRelNature:
					// Types that walk or count relationships and child links.
					return TableIDMask.Person | TableIDMask.Relationship | TableIDMask.ChildRelationship;
				case FilterType.AllNotes:
					return TableIDMask.Person | TableIDMask.Note;
				case FilterType.AllMedia:
				case FilterType.MediaInfo:
					return TableIDMask.Person | TableIDMask.Media;
				case FilterType.SourceInfo:
					return TableIDMask.Person | TableIDMask.Citation;
				default:
					return TableIDMask.Person | TableIDMask.Fact | TableIDMask.Place | TableIDMask.Relationship;
			}
		}
	}
}
