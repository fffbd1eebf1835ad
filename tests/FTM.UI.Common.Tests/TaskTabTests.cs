using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class TaskTabTests
	{
		[Fact]
		public void AddCompleteAndSortTasksOfTheSelectedPerson()
		{
			using (PeopleHost people = new PeopleHost(tree => tree.GetCategories("Task").Add("Court")))
			{
				TaskTabView view = people.Host.People.Tasks;
				ListView list = people.Find<ListView>(view, "lstTasks");
				ToolStrip strip = people.Find<ToolStrip>(view, "toolStrip");
				Assert.Equal(new[] { "Find the ship John Smith arrived on" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

				List<string> listed = null, ticked = null;
				PeopleHost.Answer<AddEditTaskDialog>(() => PeopleHost.Item<ToolStripButton>(strip, "tsbAdd").PerformClick(), dialog =>
				{
					people.Find<TextBox>(dialog, "txtText").Text = "Find his naturalization papers";
					people.Find<ComboBox>(dialog, "cbPriority").SelectedIndex = 0;
					people.Find<TextBox>(dialog, "txtCategories").Text = "Census";
					// Edit... lists the tree's task categories and the task's own, those ticked; the user adds Immigration.
					CategoryEditorTests.RunCommand(people.Host, editor =>
					{
						listed = people.Find<CheckedListBox>(editor, "lstCategories").Items.Cast<string>().ToList();
						ticked = people.Find<CheckedListBox>(editor, "lstCategories").CheckedItems.Cast<string>().ToList();
						people.Find<TextBox>(editor, "txtName").Text = "Immigration";
						people.Find<Button>(editor, "btnAdd").PerformClick();
						people.Find<Button>(editor, "btnOK").PerformClick();
					}, people.Find<Button>(dialog, "btnCategories").PerformClick);
					dialog.DialogResult = DialogResult.OK;
				});
				Assert.Equal(new[] { "Court", "Census" }, listed);
				Assert.Equal(new[] { "Census" }, ticked);
				Assert.Null(people.Host.People.WorkItem.State["CategoryType"] ?? people.Host.People.WorkItem.State["SelectedCategories"]); // nothing left for the next editor run
				ITask added = ((ITaskContainer)people.Host.RootWorkItem.State["SelectedPerson"]).Tasks.GetAll().Last();
				Assert.Equal("Find his naturalization papers", added.Text);
				Assert.Equal(new[] { "Census", "Immigration" }, added.Categories);
				Assert.Equal(2, list.Items.Count);

				// A click on the check box of the new task completes it: the pointer on the box, pressed and
				// released in Mono's list of items, which ticks the box and raises no MouseClick.
				ListViewItem row = list.Items.Cast<ListViewItem>().Single(i => i.Tag is ITask t && t.ID == added.ID);
				Control items = (Control)typeof(ListView).GetField("item_control", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
				Cursor.Position = list.PointToScreen(new Point(row.Bounds.X + 6, row.Bounds.Y + row.Bounds.Height / 2));
				Point box = items.PointToClient(Cursor.Position);
				foreach (int message in new[] { 0x0201, 0x0202 }) // WM_LBUTTONDOWN, WM_LBUTTONUP
					typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
						.Invoke(items, new object[] { Message.Create(items.Handle, message, (IntPtr)(message == 0x0201 ? 1 : 0), (IntPtr)((box.Y << 16) | box.X)) });
				Assert.True(((ITaskContainer)people.Host.RootWorkItem.State["SelectedPerson"]).Tasks.GetAll().Last().IsComplete);

				// By text, and a new view of the reopened tree sorts by the same column.
				typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(list, new object[] { new ColumnClickEventArgs(1) });
				string[] byText = { "Find his naturalization papers", "Find the ship John Smith arrived on" };
				Assert.Equal(byText, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
				string path = people.Host.RootWorkItem.Services.Get<IDataService>().FileName;
				people.Host.OpenTree(path);
				list = people.Find<ListView>(people.Host.People.Tasks, "lstTasks");
				Assert.Equal(byText, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
			}
		}

		/// <summary>The short list shows completed tasks too, and so does its printout.</summary>
		[Fact]
		public void TheShortListPrintsTheCompletedTasksItShows()
		{
			using (PeopleHost people = new PeopleHost())
			{
				TaskTabView view = people.Host.People.Tasks;
				view.IsDetailed = false;
				people.Find<ListView>(view, "lstTasks").Items[0].Selected = true;
				PeopleHost.Item<ToolStripButton>(people.Find<ToolStrip>(view, "toolStrip"), "tsbPrint").PerformClick();
				Assert.EndsWith(", with completed tasks", people.Host.StatusText);
			}
		}
	}
}
