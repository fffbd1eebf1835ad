/*
 * Changes saved lists through their commands. A custom group saved inside a
 * DynamicFilterCommandCreator block becomes one change-log entry, and unrolling that entry deletes
 * the list. A list made after a CreateDynamicFiltersCommand disappears when that command is
 * cancelled, leaving the log as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.DynamicFilters;
using FTM.Data.DB;
using FTM.Data.NextDB.Commands;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	/// <summary>Saved lists changed through their commands, as the saved-lists view and the filter dialog change them.</summary>
	[Collection("Tree file")]
	public class SavedListCommandTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		/// <summary>
		/// This is the least the save command is given to describe a list: its group ID and the
		/// title that appears in the entry's description.
		/// </summary>
		private class List : IFilterItem
		{
			public long FilterGroupId { get; set; }
			public string FilterTitle { get; set; }
		}

		[Fact]
		public void ACustomGroupSavedThroughItsCommandKeepsItsPeopleAndIsUndoneAsOneEntry()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				var log = dm.NextDB.DbChangeLogManager;
				int entries = log.MacroCommandCount;
				long id;
				// The creator's block gathers the save and the invalidation below into one entry,
				// named from the title given here.
				using (DynamicFilterCommandCreator.Create<CommandSaveDynamicFilter>(new List<IFilterItem> { new List { FilterGroupId = -1, FilterTitle = "Cousins" } }))
				{
					// Saves people 2 and 5 with group colour 3 under the title "Cousins".
					id = dm.DynamicFilter.SaveCustomGroup(new List<long> { 2, 5 }, 3, "Cousins");
					// Marks the new list stale; its stored people are still read back below.
					CommandInvalidateDynamicFilter.RegisterCommand(dm.NextDB.DbDynamicFilterManager, (int)id);
				}
				// A frozen list is its people, even once marked stale.
				Assert.Equal(new long[] { 2, 5 }, dm.GetDynamicFilterPersons((int)id).OrderBy(p => p));
				Assert.Equal(3, dm.NextDB.DbDynamicFilterManager.Get((int)id).GroupColor);
				var entry = log.ReadMacroCommandsWithoutCommands().First();
				Assert.Equal(entries + 1, log.MacroCommandCount);
				Assert.Equal("Save saved list Cousins", entry.Description);

				// Undoing the single entry deletes the list.
				log.GetUnrollCommand(entry.Id.Value).Execute();
				Assert.Null(dm.NextDB.DbDynamicFilterManager.Get((int)id));
				// The ID given again starts with no people.
				Assert.Empty(dm.GetDynamicFilterPersons((int)dm.DynamicFilter.SaveCustomGroup(new List<long>(), null, "Empty")));
			}
		}

		[Fact]
		public void ACancelledFilterDialogLeavesNoListAndNoEntry()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				int entries = dm.NextDB.DbChangeLogManager.MacroCommandCount;
				int lists = dm.GetDynamicFilters().Count;
				// The command exists before the list is added, and cancelling it removes that
				// list.
				var command = new CreateDynamicFiltersCommand();
				var filter = dm.NextDB.DbDynamicFilterManager.AddDynamicFilter(Enumerable.Empty<long>(), "Work", DynamicFilterType.Individual);
				// The item's SQL picks person 5, which the list then yields.
				dm.AddDynamicFilterItem(filter.ID, "{}", "SELECT 5 AS ID", 0, 0, 1, 0, 0);
				Assert.Equal(new long[] { 5 }, dm.GetDynamicFilterPersons((int)filter.ID));
				// Cancelling removes the list and writes no change-log entry.
				command.CancelCommand();
				Assert.Equal(lists, dm.GetDynamicFilters().Count);
				Assert.Equal(entries, dm.NextDB.DbChangeLogManager.MacroCommandCount);
			}
		}
	}
}
