/*
 * Checks two helpers the task tab relies on. Edits made inside a task command creator's using
 * block are logged as one change-log entry owned by the edited person, and unrolling that entry
 * reverts them together. RtfUtils turns RTF, or plain text, into plain text.
 */
using System;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Tasks;
using FTM.Shared.Commands;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.Data
{
	/// <summary>Edits made through the command creators, as the task tab makes them.</summary>
	// One collection for the tree tests: opening a tree sets the static CommandManager.Current.
	[Collection("Tree file")]
	public class CommandTests
	{
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		[Fact]
		public void CommandCreatorEditsAreOneChangeLogEntryAndAreUndoneTogether()
		{
			using (var dm = DataManager.CreateSample(NewPath()))
			{
				IPerson john = dm.People.Get(dm.HomePerson);
				int tasksBefore = john.Tasks.Count;
				int entriesBefore = dm.NextDB.DbChangeLogManager.MacroCommandCount;
				// Everything done before this block is disposed goes into the one entry counted
				// below: the new task, its category and its completion flag.
				using (ITaskCreateCommand cmd = TaskCommandCreator.Create<CommandCreateTask>(CommandOwner.TaskView))
				{
					ITask task = john.Tasks.Create(new TaskData { Text = "Find the ship list", Priority = 2 });
					task.Categories.Add("Census");
					task.IsComplete = true;
					// Update ties the entry to John, so the entry's owner is Person with John's
					// ID, not the task view the creator was made with.
					cmd.Update(john);
				}
				ITask stored = john.Tasks.GetAll().Last();
				Assert.Equal("Find the ship list", stored.Text);
				Assert.Equal(new[] { "Census" }, stored.Categories);
				Assert.True(stored.IsComplete);

				var entry = dm.NextDB.DbChangeLogManager.ReadMacroCommandsWithoutCommands().First();
				Assert.Equal(entriesBefore + 1, dm.NextDB.DbChangeLogManager.MacroCommandCount);
				Assert.Equal(CommandOwner.Person, entry.Owner);
				Assert.Equal((int)john.ID, entry.OwnerId);
				Assert.Equal(CommandOperationType.Add, entry.Type);

				// Unrolling the entry removes the task together with its category and flag, and
				// removes the entry itself, so both counts return to their starting values.
				dm.NextDB.DbChangeLogManager.GetUnrollCommand(entry.Id.Value).Execute();
				Assert.Equal(tasksBefore, john.Tasks.Count);
				Assert.Equal(entriesBefore, dm.NextDB.DbChangeLogManager.MacroCommandCount);
			}
		}

		[Fact]
		public void RtfGivesItsPlainText()
		{
			// Formatting words such as \b and \b0 drop out, \par becomes a newline between
			// paragraphs, and the closing \par adds nothing.
			Assert.Equal("Born in Cork.\nSailed 1848.", RtfUtils.RtfToText(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Born in \b Cork\b0 .\par Sailed 1848.\par}"));
			Assert.Equal("plain text", RtfUtils.RtfToText("plain text"));
			// prependRTF lets a bare fragment be read as RTF; the \'e9 hex escape gives é.
			Assert.Equal("caf\u00e9 Bar", RtfUtils.RtfToText(@"caf\'e9\line Bar", prependRTF: true, stripSubText: true));
		}
	}
}
