/*
 * Checks the collection view that holds the people panels. It tests which deck workspace each part
 * sits in, that the splitter moves, that Ctrl+PgDn turns the person tab on, and that a tab with a
 * count widens and pushes the next tab along.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FTM.Shared;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class CollectionLayoutTests
	{
		[Fact]
		public void ThePeoplePanelsSitInTheCollectionViewWhoseSplitterAndTabsWork()
		{
			using (PeopleHost people = new PeopleHost())
			{
				CollectionView frame = (CollectionView)people.Host.RootWorkItem.SmartParts.First(p => p is CollectionView);
				Assert.True(frame.deckWorkspaceCenter.Contains(people.Host.People.Tasks));
				Assert.True(frame.deckWorkspaceRight.Contains(people.Host.People.Photo));
				Assert.Same(frame.deckWorkspaceCenterBottom, people.Host.RootWorkItem.Workspaces["DeckWorkspaceCenterBottom"]);

				int distance = frame.splitContainer1.SplitterDistance;
				// Moving the splitter by 20 must add exactly 20 to its distance; a clamp or snap
				// would fail the test.
				frame.splitContainer1.MoveSplitter(20);
				Assert.Equal(distance + 20, frame.splitContainer1.SplitterDistance);

				// Ctrl+PgDn switches to the person tab: the person view runs.
				Settings.Default.ShowPersonTab = false;
				// 0x100 is the Win32 key-down message, and Keys.Next has the same value as
				// PageDown; ProcessCmdKey is protected, so reflection calls it.
				Message key = Message.Create(frame.Handle, 0x100, (System.IntPtr)(int)Keys.Next, System.IntPtr.Zero);
				typeof(CollectionView).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(frame, new object[] { key, Keys.Control | Keys.PageDown });
				Assert.True(Settings.Default.ShowPersonTab);
				Assert.Equal("View: People_ViewPerson", people.Host.StatusText);
			}
		}

		[Fact]
		public void ATabWithACountWidensByItsBadgeAndShiftsTheTabsAfterIt()
		{
			using (Form form = new Form())
			{
				TabButtonWithCount tasks = new TabButtonWithCount { Text = "Tasks", Height = 25, Left = 0, Width = 10 };
				TabButton links = new TabButton { Text = "Web links", Height = 25, Width = 60 };
				form.Controls.AddRange(new Control[] { tasks, links });
				List<TabButton> row = new List<TabButton> { tasks, links };
				tasks.UpdateTabSize(row);
				// The second tab starts flush against the first, so after the count is set the
				// test can check that UpdateTabSize shifted it by the badge's width.
				links.Left = tasks.Right;
				int plain = tasks.Width;

				tasks.Count = 12;
				tasks.UpdateTabSize(row);
				Assert.True(tasks.Width > plain);
				Assert.Equal(tasks.Right, links.Left);
			}
		}
	}
}
