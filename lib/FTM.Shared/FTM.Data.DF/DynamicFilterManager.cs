using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FTM.Data.DB;
using FTM.Data.DB.SQLite;
using FTM.Shared.Commands;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json.Linq;

namespace FTM.Data
{
	/// <summary>The saved lists of the open tree as the people views use them, and the colour coding of its people.</summary>
	public interface IDynamicFilterManager
	{
		/// <summary>Stores a list of exactly these people (it is not worked out again) and returns its ID.</summary>
		long SaveCustomGroup(List<long> personIds, int? color, string title);

		/// <summary>The person's own colours; empty when none.</summary>
		IList<Color?> GetColorsForCurrentPerson(long personId);
		Color? GetColorForAncestors(long personId);
		Color? GetColorForDescenders(long personId);
		Color? GetColorForAncestorsDescendants(long personId);
		QuadColor? GetFourColorsForPerson(long personId, bool includeDescendants);
		QuadColor? GetFourColorsForAncestorsDescendants(long personId, bool includeDescendants);
		bool IsAnyColorGroup();

		/// <summary>Gives the person these colours (null or none: no colour of their own).</summary>
		void SetColorsForPerson(int personId, IList<Color?> colors);
		void ColorAllDescendants(IPerson person, Color? color);
		void ColorAllAncestors(IPerson person, Color? color, bool includeDescendants);
		/// <summary>One colour a grandparent line: the ancestors of each of the person's four grandparents.</summary>
		void SetAllAncestorsFourColors(IPerson person, QuadColor? colors, bool includeDescendants);
		/// <summary>Removes all colour coding.</summary>
		void ResetPersonsColor();

		/// <summary>A person was added as the role (P parent, E spouse, C child) of the family: the colour groups take them in where their rules say.</summary>
		void AddPersonColorCoding(IPerson person, FamilyInfo familyInfo, string role);
		/// <summary>The people were changed or deleted: groups of a deleted person go, the others are worked out again.</summary>
		void CheckPersonsColorCoding(IEnumerable<IPerson> persons);
	}
}

namespace FTM.Data.DF
{
	/// <summary>
	/// Colour coding is kept as saved lists of the type GroupType.Color: each has one item whose JSON is a
	/// filter rule (a person, their ancestors or descendants) with the coding's kind and root person, its SQL
	/// selects the people, and the list's colour is theirs.
	/// </summary>
	public class DynamicFilterManager : IDynamicFilterManager
	{
		private const string Person = "Person", Ancestors = "Ancestors", AncestorsDescendants = "AncestorsDescendants",
			Descendants = "Descendants", Quad = "Quad", QuadDescendants = "QuadDescendants";

		private readonly DataManager _dm;

		public DynamicFilterManager(DataManager dm) { _dm = dm; }

		public long SaveCustomGroup(List<long> personIds, int? color, string title)
			=> _dm.NextDB.DbDynamicFilterManager.AddDynamicFilter(personIds, title, DynamicFilterType.Individual, (int)GroupType.Filter, color, isFrozen: true, resultSetIsReady: true).ID;

		private class ColorGroup
		{
			public int ID;
			public string Kind;
			public int Root;
			public int Line;
			public Color Color;
		}

		private List<ColorGroup> ColorGroups()
			=> _dm.Db.Query("SELECT f.ID, f.Color, i.Json FROM DynamicFilter f JOIN DynamicFilterItem i ON i.FilterID = f.ID WHERE f.Type = $p0 ORDER BY f.ID", (int)GroupType.Color)
				.Select(r =>
				{
					var rule = JObject.Parse(Row.S(r, "Json"));
					return new ColorGroup
					{
						ID = (int)Row.L(r, "ID"), Kind = (string)rule["ColorCoding"], Root = (int)rule["Root"], Line = (int?)rule["Line"] ?? 0,
						Color = Color.FromArgb((int)Row.L(r, "Color"))
					};
				}).ToList();

		private IEnumerable<ColorGroup> Groups(string kind, long root) => ColorGroups().Where(g => g.Kind == kind && g.Root == root);

		private Color? One(string kind, long root) => Groups(kind, root).Select(g => (Color?)g.Color).FirstOrDefault();

		private QuadColor? Four(string kind, long root)
		{
			var lines = Groups(kind, root).OrderBy(g => g.Line).Select(g => g.Color).ToList();
			return lines.Count == 4 ? new QuadColor(lines) : (QuadColor?)null;
		}

		public IList<Color?> GetColorsForCurrentPerson(long personId) => Groups(Person, personId).Select(g => (Color?)g.Color).ToList();
		public Color? GetColorForAncestors(long personId) => One(Ancestors, personId);
		public Color? GetColorForDescenders(long personId) => One(Descendants, personId);
		public Color? GetColorForAncestorsDescendants(long personId) => One(AncestorsDescendants, personId);
		public QuadColor? GetFourColorsForPerson(long personId, bool includeDescendants) => Four(includeDescendants ? QuadDescendants : Quad, personId);
		public QuadColor? GetFourColorsForAncestorsDescendants(long personId, bool includeDescendants) => Four(includeDescendants ? QuadDescendants : Quad, personId);

		public bool IsAnyColorGroup() => _dm.GetDynamicFilters().Any(g => g.GroupColor.HasValue);

		public void SetColorsForPerson(int personId, IList<Color?> colors)
			=> Change(() =>
			{
				Remove(Person, personId);
				foreach (var color in (colors ?? new List<Color?>()).Where(c => c.HasValue))
					Add(Person, personId, 0, color.Value, Rule(FilterType.Person, personId));
			});

		public void ColorAllDescendants(IPerson person, Color? color)
			=> Change(() =>
			{
				Remove(Descendants, (int)person.ID);
				if (color.HasValue)
					Add(Descendants, (int)person.ID, 0, color.Value, Rule(FilterType.Person_Ancestor_AncestorCriteria_Match, (int)person.ID));
			});

		public void ColorAllAncestors(IPerson person, Color? color, bool includeDescendants)
			=> Change(() =>
			{
				string kind = includeDescendants ? AncestorsDescendants : Ancestors;
				Remove(kind, (int)person.ID);
				if (color.HasValue)
					Add(kind, (int)person.ID, 0, color.Value, AncestorsRule((int)person.ID, includeDescendants));
			});

		public void SetAllAncestorsFourColors(IPerson person, QuadColor? colors, bool includeDescendants)
			=> Change(() =>
			{
				string kind = includeDescendants ? QuadDescendants : Quad;
				Remove(kind, (int)person.ID);
				if (colors == null)
					return;
				var parents = Parents(person);
				var grandparents = new[] { parents[0], parents[0], parents[1], parents[1] }.Select((p, i) => p == null ? null : Parents(p)[i % 2]).ToList();
				var quad = colors.Value.ToEnumerable().ToList();
				for (int line = 0; line < 4; line++)
					Add(kind, (int)person.ID, line, quad[line], AncestorsRule(grandparents[line] == null ? 0 : (int)grandparents[line].ID, includeDescendants));
			});

		public void ResetPersonsColor()
			=> Change(() =>
			{
				foreach (var g in ColorGroups())
					_dm.NextDB.DbDynamicFilterManager.RemoveObject(_dm.NextDB.DbDynamicFilterManager.Get(g.ID));
			});

		public void AddPersonColorCoding(IPerson person, FamilyInfo familyInfo, string role) => Refresh();

		public void CheckPersonsColorCoding(IEnumerable<IPerson> persons)
		{
			var deleted = new HashSet<int>(persons.Where(p => p != null && _dm.People.Get(p.ID) == null).Select(p => (int)p.ID));
			if (deleted.Count > 0)
				Change(() =>
				{
					foreach (var g in ColorGroups().Where(g => deleted.Contains(g.Root)))
						_dm.NextDB.DbDynamicFilterManager.RemoveObject(_dm.NextDB.DbDynamicFilterManager.Get(g.ID));
				});
			Refresh();
		}

		private void Refresh()
		{
			foreach (var g in ColorGroups())
				_dm.RefreshDynamicFilter(g.ID);
		}

		/// <summary>The preferred parents, first partner first; null where there is none.</summary>
		private static IPerson[] Parents(IPerson person)
		{
			var parents = person.GetPreferredParents();
			return new[] { parents?.Primary, parents?.Secondary };
		}

		private void Change(System.Action edit) => _dm.RunCommand("Change colour coding", edit, CommandOwner.DynamicFilter, 0, CommandOperationType.Modify);

		private void Remove(string kind, int root)
		{
			foreach (var g in Groups(kind, root).ToList())
				_dm.NextDB.DbDynamicFilterManager.RemoveObject(_dm.NextDB.DbDynamicFilterManager.Get(g.ID));
		}

		private static JObject Rule(FilterType type, int personId) => new JObject { ["Type"] = (int)type, ["PersonID"] = personId };

		private static JObject AncestorsRule(int personId, bool includeDescendants)
		{
			var rule = Rule(FilterType.ManyPerson_Ancestor, personId);
			rule["IncludeAllParents"] = false;
			rule["IncludeAllSpouses"] = false;
			rule["AncestorsGenerations"] = 999;
			rule["DescendantsGenerations"] = includeDescendants ? 999 : 0;
			return rule;
		}

		private void Add(string kind, int root, int line, Color color, JObject rule)
		{
			rule["ColorCoding"] = kind;
			rule["Root"] = root;
			rule["Line"] = line;
			var filter = _dm.NextDB.DbDynamicFilterManager.AddDynamicFilter(Enumerable.Empty<long>(), kind + " " + _dm.People.Get(root), DynamicFilterType.System, (int)GroupType.Color, color.ToArgb());
			_dm.AddDynamicFilterItem(filter.ID, rule.ToString(Newtonsoft.Json.Formatting.None), new SQLGenerator(_dm).GenerateSQL(rule), 0, 0, 1, 0, 0);
			_dm.RefreshDynamicFilter((int)filter.ID);
		}
	}
}
