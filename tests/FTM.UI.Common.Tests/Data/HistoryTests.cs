/*
 * Checks what the history and change-log panels read. The visited-records history is stored in the
 * tree file and returned oldest first. Changes made in a transaction scope that is never completed
 * are undone, while the command manager still raises CommandAdded for them.
 */
using System;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Commands;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	/// <summary>The history list and the change log as their panels read them.</summary>
	[Collection("Tree file")]
	public class HistoryTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		[Fact]
		public void VisitedRecordsAreKeptInTheTreeOldestFirst()
		{
			string path = NewPath();
			// One fixed time lets the stored time be compared exactly after reopening.
			var time = new DateTime(2024, 3, 1, 10, 15, 30);
			using (var dm = DataManager.CreateSample(path))
			{
				dm.AddHistoryEntry(new HistoryEntry(1, "John Smith", "1820-1890", HistoryEntryType.Person, time));
				dm.AddHistoryEntry(new HistoryEntry(3, "William Smith", "1848-1920", HistoryEntryType.Person, time.AddMinutes(1)));
			}
			using (var dm = new DataManager(path))
			{
				// The entries come back in the order they were added, after the file was closed
				// and opened again.
				Assert.Equal(new[] { 1, 3 }, dm.GetAllHistory().Select(h => h.ID));
				Assert.Equal(time, dm.GetAllHistory()[0].Time);
				// The top entry is the oldest one, John, so only William is left.
				Assert.True(dm.RemoveTopHistoryEntry());
				Assert.Equal("William Smith", dm.GetAllHistory().Single().Name);
			}
		}

		[Fact]
		public void ChangesInAnUncompletedTransactionScopeAreUndoneAndAStoredEntryIsAnnounced()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				int people = dm.People.Count;
				FTMCommand added = null;
				dm.CommandManager.CommandAdded += (s, e) => added = e.Data;
				// Complete is never called on the scope, so disposing it undoes the person created
				// inside it.
				using (new FtmTransactionScope(false))
					dm.People.Create(new PersonData { Name = new PersonName("Peter", "Smith", "") });
				Assert.Equal(people, dm.People.Count);
				// The handler ran during the creation, before the undo.
				Assert.Contains("Peter", added.Description);

				// The undone creation leaves no entry in the change log.
				var entry = dm.NextDB.DbChangeLogManager.ReadMacroCommandsWithoutCommands().FirstOrDefault(m => m.Title.Contains("Peter"));
				Assert.Null(entry);
			}
		}
	}
}
