/*
 * Checks colour coding kept in a tree's dynamic filter groups. The first test colours a person's
 * ancestors, sets four colours and per-person colours, then reopens the file to read them back and
 * checks that a newly added ancestor joins the group. The second test runs the delete dialog's
 * worker directly: two people go in one change log entry, their colour groups go with them, and
 * undoing that entry restores both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Data.DB;
using FTM.Shared.Controls;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	/// <summary>Colour coding as the people toolbar sets it and the mini-navigator keeps it up to date.</summary>
	[Collection("Tree file")]
	public class ColorCodingTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		/// <summary>
		/// Gathers the person IDs of every colour group of this colour, sorted; with no Distinct, a
		/// person in two such groups appears twice.
		/// </summary>
		private static IEnumerable<long> People(DataManager dm, Color color)
			=> dm.GetDynamicFilters().Where(g => g.Type == GroupType.Color && g.GroupColor == color.ToArgb()).SelectMany(g => dm.GetDynamicFilterPersons((int)g.GroupID)).OrderBy(p => p);

		[Fact]
		public void ColourCodingIsStoredInTheTreeAndFollowsItsRule()
		{
			string path = NewPath();
			Color red = SingleColors.First.GetSingleColorValue();
			QuadColor quad = QuadColors.Quad2.GetQuadColorValue().Value;
			using (var dm = DataManager.CreateSample(path))
			{
				IPerson thomas = dm.People.Get(6);
				dm.DynamicFilter.ColorAllAncestors(thomas, red, false);
				dm.DynamicFilter.SetAllAncestorsFourColors(thomas, quad, false);
				dm.DynamicFilter.SetColorsForPerson(7, new List<Color?> { red, null });
				// Thomas (6) and his ancestors plus person 7 are expected here: 1, 2, 3, 5, 6 and
				// 7.
				Assert.Equal(new long[] { 1, 2, 3, 5, 6, 7 }, People(dm, red));
			}
			// A second DataManager on the same path shows that the coding was saved in the file,
			// not only held in memory.
			using (var dm = new DataManager(path))
			{
				Assert.Equal(red, dm.DynamicFilter.GetColorForAncestors(6));
				Assert.Null(dm.DynamicFilter.GetColorForDescenders(6));
				Assert.Equal(QuadColors.Quad2, ColorCodingUtil.GetQuadColorValue(dm.DynamicFilter.GetFourColorsForPerson(6, false)));
				// The null entry set for person 7 is dropped, so only red comes back.
				Assert.Equal(new Color?[] { red }, dm.DynamicFilter.GetColorsForCurrentPerson(7));
				Assert.Equal(SingleColors.First, ColorCodingUtil.GetSingleColor(dm.GetDynamicFilters().First(g => g.Type == GroupType.Color).GroupColor));

				// A new parent of Anne is one of Thomas's ancestors.
				IPerson anne = dm.People.Get(5);
				IPerson father = dm.People.Create(new PersonData { Name = new MyFamily.Shared.PersonName("Henry", "Carter", ""), Sex = Sex.Male });
				((RelationshipManager)dm.Relationships).AddChild(dm.Relationships.Create(father.ID, PersonID.None, RelationshipNature.Natural).ID, anne.ID);
				dm.DynamicFilter.AddPersonColorCoding(father, null, "P");
				// Henry is now a parent of Anne, who is one of Thomas's red ancestors, so adding
				// his colour coding should put him in the red group.
				Assert.Contains((long)(int)father.ID, People(dm, red));

				dm.DynamicFilter.ResetPersonsColor();
				Assert.False(dm.DynamicFilter.IsAnyColorGroup());
			}
		}

		/// <summary>The delete dialog's worker, run on the test thread: one change log entry, colour groups of the deleted go.</summary>
		[Fact]
		public void DeletingSelectedPeopleIsOneEntryThatIsUndone()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				Color red = SingleColors.First.GetSingleColorValue();
				dm.DynamicFilter.SetColorsForPerson(6, new List<Color?> { red });
				dm.DynamicFilter.ColorAllAncestors(dm.People.Get(7), red, false);
				var log = dm.NextDB.DbChangeLogManager;
				// Counts are taken before the delete so the test can check that one entry is added
				// and that undoing it restores the count.
				int count = dm.People.Count, entries = log.MacroCommandCount;
				var selected = new List<IPerson> { dm.People.Get(7), dm.People.Get(4) };
				using (var dialog = new DeleteSelectedPersonsProgressDialog(selected, dm, dm.People.Get(dm.HomePerson), null, null))
				{
					dialog.DeletePersons();
					Assert.Equal(System.Windows.Forms.DialogResult.OK, dialog.DialogResult);
					Assert.False(dialog.HomePersonDeleted);
					// Names come back in the order of the selection: person 7, then person 4.
					Assert.Equal(new[] { "Margaret", "Ellen" }, dialog.DeletedPersonsDatum.Select(d => d.Name.GivenName));
				}
				Assert.Equal(count - 2, dm.People.Count);
				Assert.Null(dm.DynamicFilter.GetColorForAncestors(7));
				// Person 6's own colour survives, while the ancestor colouring rooted at deleted
				// person 7 is gone.
				Assert.Equal(new Color?[] { red }, dm.DynamicFilter.GetColorsForCurrentPerson(6));
				var entry = log.ReadMacroCommandsWithoutCommands().First();
				Assert.Equal(entries + 1, log.MacroCommandCount);
				Assert.Equal("Delete 2 people", entry.Description);

				// The newest entry is the delete, and running its unroll command brings back both
				// people and person 7's ancestor colour.
				log.GetUnrollCommand(entry.Id.Value).Execute();
				Assert.Equal(count, dm.People.Count);
				Assert.Equal(red, dm.DynamicFilter.GetColorForAncestors(7));
			}
		}
	}
}
