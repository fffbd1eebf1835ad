/*
 * Adds three people to a sample tree, which gives three change log entries, then rolls back from
 * the second one through a progress runner built on the unroll controller. It checks that the
 * second and third additions are undone, the first is kept, and updates are no longer suspended
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using FTM.UI.Common.ChangeLogControl;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>Change log rollback below its window.</summary>
	[Collection("Tree file")]
	public class HistoryAndNotesTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		/// <summary>What the change log panel does for the unroll command: runs it under the controller's progress dialog.</summary>
		private class ProgressRunner : IRunWithProgressService
		{
			private readonly DataManager _dm;

			public ProgressRunner(DataManager dm) { _dm = dm; }

			/// <summary>
			/// The alert flag is not used: the controller's own Run result is returned, with no
			/// owner window and no cancellation token.
			/// </summary>
			public bool RunWithProgress(Action<IRunWithProgressContext> actionToExecute, string actionTitle, bool showAlertOnFail)
				=> new UnrollWithProgressController(_dm, _dm.NextDB, _dm, null, CancellationToken.None).Run(actionToExecute, actionTitle);
		}

		[Fact]
		public void RollbackUndoesTheChangesFromTheChosenOneOnTheSampleTree()
		{
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				int people = dm.People.Count;
				string[] names = { "Peter", "Paul", "Mary" };
				foreach (string name in names)
					dm.People.Create(new PersonData { Name = new PersonName(name, "Smith", "") });
				Assert.Equal(people + 3, dm.People.Count);

				var log = dm.NextDB.DbChangeLogManager.ReadMacroCommandsWithoutCommands();
				long paul = log.First(m => m.Title.Contains("Paul")).Id.Value;
				int entries = log.Count;

				// Unrolling from an entry undoes that entry and every later one, so the rollback
				// depends on the log order of the three creations.
				var unroll = dm.NextDB.DbChangeLogManager.GetUnrollCommand(paul, new ProgressRunner(dm));
				unroll.Execute();

				// Worked numbers: starting from N people and E log entries, the three additions
				// give N + 3. Rolling back from the middle one leaves N + 1 people and E - 2
				// entries, and the first addition's entry stays.
				Assert.Equal(people + 1, dm.People.Count);
				Assert.Equal(entries - 2, dm.NextDB.DbChangeLogManager.MacroCommandCount);
				Assert.Contains(dm.NextDB.DbChangeLogManager.ReadMacroCommandsWithoutCommands(), m => m.Title.Contains("Peter"));
				Assert.False(dm.NextDB.UpdateOperationsSuspended);
			}
		}
	}
}
