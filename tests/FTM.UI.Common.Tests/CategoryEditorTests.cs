/*
 * Drives the category editor through the host's command and checks what it leaves in the tree and
 * in the root work item's State. RunCommand starts a polling timer and then runs the command;
 * while the command runs, the timer finds the editor's window and hands its CategorizeView to the
 * test's action, which clicks as a user would. Each of the first three tests opens a fresh tree,
 * seeds Media and Task categories and sets CategoryType to Media. They then read State's
 * SelectedCategories, CategoryApplyActions and GetSelectedCategoriesFunc keys, the last two only
 * in the alternate flow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Host;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>The category editor as the host's menu item runs it: ModuleController's CategoyEditCategories command.</summary>
	public class CategoryEditorTests
	{
		/// <summary>
		/// A new GUID per call gives each test its own tree file, which the test deletes once the
		/// host is disposed.
		/// </summary>
		private static string NewPath() => Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");

		/// <summary>Runs the command (or the job that runs it); the editor's window, once open, is worked by the given action.</summary>
		internal static void RunCommand(MainForm host, Action<Control> user, Action job = null)
		{
			// This is the WinForms timer, so its ticks run on the UI thread only while a message
			// loop pumps; the action therefore runs only if the command shows a window that pumps
			// messages.
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				// Ticks before the editor's window is visible find nothing and return, so the
				// timer simply polls again 50 ms later.
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Controls.OfType<CategorizeView>().Any());
				if (form == null)
					return;
				// Stopping before calling the action keeps later ticks from handing the same view
				// to it again while it is still running.
				timer.Stop();
				user(form.Controls.OfType<CategorizeView>().Single());
			};
			timer.Start();
			// The finally block disposes the timer even when the command throws or the window
			// never appears, so no timer keeps ticking into the next test.
			try
			{
				(job ?? host.RootWorkItem.Commands["CategoyEditCategories"].Execute)();
			}
			finally
			{
				timer.Dispose();
			}
		}

		/// <summary>
		/// The search covers all nested controls, and Single throws unless exactly one control has
		/// the name, so a renamed or duplicated control fails the test.
		/// </summary>
		private static T Find<T>(Control view, string name) where T : Control => (T)view.Controls.Find(name, true).Single();

		/// <summary>The user ticks Letters, deletes Census, adds Wills and clicks OK.</summary>
		private static void TickLettersDeleteCensusAddWills(Control view)
		{
			CheckedListBox list = Find<CheckedListBox>(view, "lstCategories");
			list.SetItemChecked(list.Items.IndexOf("Letters"), true);
			// Census is selected first because Delete is expected to remove the selected item;
			// after these steps the Media list should be Letters and Wills, both ticked.
			list.SelectedIndex = list.Items.IndexOf("Census");
			Find<Button>(view, "btnDelete").PerformClick();
			Find<TextBox>(view, "txtName").Text = "Wills";
			Find<Button>(view, "btnAdd").PerformClick();
			Find<Button>(view, "btnOK").PerformClick();
		}

		/// <summary>
		/// The list is read live from the data service, so Add here writes into the open tree, and
		/// later reads show what the editor changed.
		/// </summary>
		private static ICollection<string> Categories(MainForm host, string type)
			=> ((ICategoryContainer)host.RootWorkItem.Services.Get<IDataService>()).GetCategories(type);

		private static void OpenTreeWithCategories(MainForm host, string path)
		{
			host.OpenTree(path);
			Categories(host, "Media").Add("Census");
			Categories(host, "Media").Add("Letters");
			Categories(host, "Task").Add("Research");
			// CategoryType picks which type's categories the command edits; the Task category is
			// seeded so tests can check that it is left alone.
			host.RootWorkItem.State["CategoryType"] = "Media";
		}

		[Fact]
		public void EditorListsTheTypesCategoriesAndReturnsTheTickedOnesToTheCaller()
		{
			string path = NewPath();
			using (MainForm host = new MainForm())
			{
				OpenTreeWithCategories(host, path);
				IList<string> listed = null;
				RunCommand(host, view =>
				{
					listed = Find<CheckedListBox>(view, "lstCategories").Items.Cast<string>().ToList();
					TickLettersDeleteCensusAddWills(view);
				});
				// Only the Media categories are listed; Research belongs to Task and must not
				// appear.
				Assert.Equal(new[] { "Census", "Letters" }, listed);
				Assert.Equal(new[] { "Letters", "Wills" }, (IList<string>)host.RootWorkItem.State["SelectedCategories"]);
				Assert.Equal(new[] { "Letters", "Wills" }, Categories(host, "Media"));
				Assert.Equal(new[] { "Research" }, Categories(host, "Task"));
				// After OK in the normal flow, the editor's work item is expected to be gone from
				// the root.
				Assert.Empty(host.RootWorkItem.WorkItems.OfType<ControlledWorkItem<CategorizeViewController>>());
				host.CloseTree();
			}
			File.Delete(path);
		}

		[Fact]
		public void CancelReturnsNoCategoriesAndLeavesTheTreeAlone()
		{
			string path = NewPath();
			using (MainForm host = new MainForm())
			{
				OpenTreeWithCategories(host, path);
				RunCommand(host, view =>
				{
					Find<TextBox>(view, "txtName").Text = "Wills";
					Find<Button>(view, "btnAdd").PerformClick();
					Find<Button>(view, "btnCancel").PerformClick();
				});
				// Cancel still writes the key, but with a null value, which tells a caller that
				// the editor ran and was cancelled.
				Assert.True(host.RootWorkItem.State.Contains("SelectedCategories"));
				Assert.Null(host.RootWorkItem.State["SelectedCategories"]);
				Assert.Equal(new[] { "Census", "Letters" }, Categories(host, "Media"));
				host.CloseTree();
			}
			File.Delete(path);
		}

		[Fact]
		public void AlternateFlowKeepsTheEditorAliveUntilTheCallerAsksForTheCategories()
		{
			string path = NewPath();
			using (MainForm host = new MainForm())
			{
				OpenTreeWithCategories(host, path);
				// With this flag set, OK leaves the changes pending and the editor alive; the
				// caller applies them and collects the result later.
				host.RootWorkItem.State["UseAlternateFlowForEditCategoryDialog"] = true;
				RunCommand(host, TickLettersDeleteCensusAddWills);

				ControlledWorkItem<CategorizeViewController> editor = host.RootWorkItem.WorkItems.OfType<ControlledWorkItem<CategorizeViewController>>().Single();
				// Right after OK the tree still has the old categories; they change only when
				// CategoryApplyActions is invoked.
				Assert.Equal(new[] { "Census", "Letters" }, Categories(host, "Media"));
				((Action)host.RootWorkItem.State["CategoryApplyActions"])();
				Assert.Equal(new[] { "Letters", "Wills" }, Categories(host, "Media"));

				Assert.NotEqual(WorkItemStatus.Terminated, editor.Status);
				Func<IList<string>> getCategories = (Func<IList<string>>)host.RootWorkItem.State["GetSelectedCategoriesFunc"];
				// The first call returns the ticked list, stores it in SelectedCategories and
				// terminates the editor; a second call after termination must still return the
				// same list.
				Assert.Equal(new[] { "Letters", "Wills" }, getCategories());
				Assert.Equal(new[] { "Letters", "Wills" }, (IList<string>)host.RootWorkItem.State["SelectedCategories"]);
				Assert.Equal(WorkItemStatus.Terminated, editor.Status);
				Assert.Equal(new[] { "Letters", "Wills" }, getCategories());
				host.CloseTree();
			}
			File.Delete(path);
		}

		[Fact]
		public void HostMenuItemEditsTheMediaCategoriesWhileThePeopleWorkspaceIsActive()
		{
			using (MainForm host = TreeTools.HostJobs.OpenSample())
			{
				IList<string> listed = null;
				TreeTools.HostJobs.Run(host, "Edit categories", form =>
				{
					CheckedListBox list = TreeTools.HostJobs.Find<CheckedListBox>(form, "lstCategories");
					listed = list.Items.Cast<string>().ToList();
					list.SetItemChecked(1, true);
					TreeTools.HostJobs.Find<Button>(form, "btnOK").PerformClick();
					return true;
				});
				Assert.Equal(new[] { "Portraits", "Records" }, listed);
				Assert.Equal("Categories: Records", host.StatusText);
				// The menu item is expected to choose Media on its own, leaving no CategoryType in
				// the active work item's State.
				Assert.Null(((WorkItemActivationService)host.RootWorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem.State["CategoryType"]);
				host.CloseTree();
			}
		}
	}
}
