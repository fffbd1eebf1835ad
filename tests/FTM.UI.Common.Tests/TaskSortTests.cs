/*
 * Builds list rows shaped like the task list's rows, sorts them with
 * TaskListViewColumnSorter.Compare and reads back each row's text column, so the expected order
 * can be written as task names. The test makes a sample tree in a new temporary file, gives person
 * 1 three tasks beside their one existing task, and checks the category and due date orders. It
 * also checks that Compare gives 0 for equal rows and flips sign when its arguments swap.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>The order of the task list's columns (check, text, categories, due date, created).</summary>
	[Collection("Tree file")]
	public class TaskSortTests
	{
		private static ListViewItem Row(ITask task)
		{
			// Sub-items follow the column order: an empty check column, text, categories joined by
			// ", ", the short due date or "" when there is none, and the created date. Tag carries
			// the task itself.
			return new ListViewItem(new[] { "", task.Text, string.Join(", ", task.Categories), task.DueDate?.ToShortDateString() ?? "", task.CreateDate.ToShortDateString() }) { Tag = task };
		}

		private static string[] Sorted(TaskListViewColumnSorter sorter, params ITask[] tasks)
		{
			ListViewItem[] rows = tasks.Select(Row).ToArray();
			// The callers pass the tasks in differing orders, so a passing result comes from the
			// sorter and not from the order they went in.
			Array.Sort(rows, sorter.Compare);
			return rows.Select(r => r.SubItems[1].Text).ToArray();
		}

		[Fact]
		public void EachColumnSortsByItsOwnValueAndEmptyDueDatesComeLast()
		{
			// A random name gives each run a tree file of its own, which is deleted once the tree
			// is disposed.
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			using (DataManager tree = DataManager.CreateSample(path))
			{
				ITaskCollection tasks = ((ITaskContainer)tree.People.Get(1)).Tasks;
				// Single throws unless the sample person has exactly one task.
				ITask ship = tasks.GetAll().Single();
				// Only Census has a due date, so Will and Deed tie on that column.
				ITask census = tasks.Create(new TaskData { Text = "Census 1850", Priority = 1, DueDate = new DateTime(2025, 1, 1) });
				census.Categories.Add("Records");
				ITask will = tasks.Create(new TaskData { Text = "Will", Priority = 1 });
				will.Categories.Add("Court");
				ITask deed = tasks.Create(new TaskData { Text = "Deed", Priority = 1 });
				deed.Categories.Add("Court");

				// Categories: Court (Deed, Will by text), Immigration, Records; not by due date.
				var sorter = new TaskListViewColumnSorter { Column = 2, Order = SortOrder.Ascending };
				Assert.Equal(new[] { "Deed", "Will", ship.Text, "Census 1850" }, Sorted(sorter, census, will, ship, deed));

				// Due dates: 2024-06-30, then 2025-01-01, then the two without one (equal, so by text).
				sorter = new TaskListViewColumnSorter { Column = 3, Order = SortOrder.Ascending };
				Assert.Equal(new[] { ship.Text, "Census 1850", "Deed", "Will" }, Sorted(sorter, will, census, deed, ship));
				// Array.Sort needs a consistent comparer: a row equals itself, and swapping two
				// rows negates the result.
				Assert.Equal(0, sorter.Compare(Row(will), Row(will)));
				Assert.Equal(-sorter.Compare(Row(will), Row(census)), sorter.Compare(Row(census), Row(will)));
			}
			File.Delete(path);
		}
	}
}
