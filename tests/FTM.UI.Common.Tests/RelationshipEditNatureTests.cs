/*
 * Tests of the relationship nature editing view model and of the schema update on open. Each test
 * uses a fresh sample tree saved to its own temp file. Results are read straight from the tree
 * database with SQL.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using FTM.Data;
using FTM.UI.Common.RelationshipEditNatureDialog;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>Manage relationships below its window, on the sample tree (two married couples).</summary>
	[Collection("Tree file")]
	public class RelationshipEditNatureTests
	{
		/// <summary>
		/// The GUID in "N" format makes the file name unique and free of hyphens.
		/// </summary>
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		/// <summary>
		/// Checks done every 10 ms for up to 20 seconds. A timeout returns without an error, so the
		/// assertion that follows reports the failure.
		/// </summary>
		private static void WaitFor(Func<bool> done)
		{
			DateTime until = DateTime.Now.AddSeconds(20);
			while (!done() && DateTime.Now < until)
				Thread.Sleep(10);
		}

		[Fact]
		public void ApplyChangesTheTickedRowsOnlyAndNoChangeIsNotWritten()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			using (var viewModel = new RelationshipEditNatureViewModel(dm))
			{
				RelationTypeDescription spouses = viewModel.RelationshipsTypes.First().NestedItems.First(t => t.RNature == RelationshipNature.Spouse);
				viewModel.SelectRelationshipTypeCommand.Execute(spouses);
				// Selecting a type loads its relationships in the background, so the test waits
				// until the type is ticked and processing has stopped.
				WaitFor(() => spouses.IsChecked && !viewModel.IsDataProcessing);
				Assert.Equal(2, viewModel.Relationships.Count);

				// Only relationship 1 is ticked, so only its row may change.
				viewModel.Relationships.First(r => r.RelationshipId == 1).IsChecked = true;
				viewModel.ApplyingRelationship = viewModel.AvailableToApplyRelationships.First(t => t.RNature == RelationshipNature.Partner);
				Assert.Equal(RelationshipStatus.NoChange, viewModel.ApplyingRelationshipStatus.Status);
				viewModel.ApplyButtonCmd.Execute(null);

				// Only the first row's Nature changes. The statuses stay as they were, because
				// NoChange writes no status.
				Assert.Equal(new long[] { 2, 1 }, dm.Db.Query("SELECT Nature FROM Relationship ORDER BY ID").Select(r => (long)r["Nature"]));
				Assert.Equal(new long[] { 1, 1 }, dm.Db.Query("SELECT Status FROM Relationship ORDER BY ID").Select(r => (long)r["Status"]));
			}
		}

		[Fact]
		public void ATreeOfAnOlderSchemaGetsTheSecondParentsTieOnOpen()
		{
			string path = NewPath();
			// The using block closes the file before it is reopened below.
			using (var dm = DataManager.CreateSample(path))
				dm.Db.Execute("ALTER TABLE ChildRelationship DROP COLUMN Nature2");
			// Opening the older file restores the Nature2 column, and existing child relationships
			// get Natural as the value.
			using (var dm = new DataManager(path))
				Assert.Equal((int)RelationshipNature.Natural, dm.NextDB.DbChildRelationshipManager.Get(1).Nature2);
		}
	}
}
