using System.Collections.Generic;
using FTM.Data;
using FTM.Shared.Commands;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	/// <summary>
	/// Merges facts of one owner into one: the first fact added takes the result's date, place and
	/// text, takes over the citations, media and notes of the others, and the others are deleted,
	/// all as one change log entry.
	/// </summary>
	public class FactMergeManager
	{
		private readonly List<IFact> _facts = new List<IFact>();

		/// <summary>The values the merged fact gets.</summary>
		public FactData ResultFact { get; set; }

		/// <summary>The fact left after MergeFacts.</summary>
		public IFact MergedFact { get; private set; }

		public void AddMergeFact(IFact fact)
		{
			if (fact != null && !_facts.Contains(fact))
				_facts.Add(fact);
		}

		public void MergeFacts(bool privatize)
		{
			if (_facts.Count == 0 || ResultFact == null)
				return;
			var kept = (FtmFact)_facts[0];
			DataManager dm = kept.Manager;
			dm.RunCommand("Merge facts", () =>
			{
				IDate date = dm.ReadDate(ResultFact.Date);
				long place = dm.PlaceId(ResultFact.Place);
				dm.Db.Update("Fact", (int)kept.ID, new Dictionary<string, object>
				{
					["Date"] = date?.ToString() ?? ResultFact.Date,
					["SortDate"] = date?.SortValue ?? 0,
					["PlaceID"] = place != 0 ? (object)place : null,
					["Text"] = ResultFact.Text?.Value,
					["Private"] = privatize ? 1 : 0
				});
				for (int i = 1; i < _facts.Count; i++)
				{
					int id = (int)_facts[i].ID;
					foreach (string table in new[] { "CitationLink", "MediaLink", "Note" })
						foreach (var row in dm.Db.Query("SELECT ID FROM " + table + " WHERE OwnerType = 1 AND OwnerID = $p0", id))
							dm.Db.Update(table, (long)row["ID"], new Dictionary<string, object> { ["OwnerID"] = (int)kept.ID });
					dm.Db.Delete("Fact", id);
				}
			}, kept.Owner is IPerson ? CommandOwner.Person : CommandOwner.Relationship, kept.Owner is IPerson person ? (int)person.ID : (int)((IRelationship)kept.Owner).ID);
			MergedFact = kept;
		}
	}
}
