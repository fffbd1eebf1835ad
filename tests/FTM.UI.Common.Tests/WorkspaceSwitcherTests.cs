/*
 * With the start workspace set to last used, opening the same tree file again starts on the view
 * of the command run last, read from the status text. The saved setting is restored and the
 * temporary tree deleted in finally.
 */
using System.IO;
using FTM.Host;
using FTM.Shared;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>The start workspace "last used": the view last run is kept in the tree.</summary>
	public class WorkspaceSwitcherTests
	{
		[Fact]
		public void LastUsedStartsOnTheViewLastRunInThatTree()
		{
			// A fresh tree file with a random name; the first open starts on Plan_View.
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			int defaultWS = Settings.Default.DefaultWS;
			try
			{
				Settings.Default.DefaultWS = (int)DefaultWS.LastUsedWS;
				using (MainForm host = new MainForm())
				{
					host.OpenTree(path);
					Assert.Equal("View: Plan_View", host.StatusText);
					host.RootWorkItem.Commands["People_ViewPerson"].Execute();
					host.OpenTree(path);
					Assert.Equal("View: People_ViewPerson", host.StatusText);
					host.RootWorkItem.Commands["Media_View"].Execute();
					host.OpenTree(path);
					Assert.Equal("View: Media_View", host.StatusText);
					host.CloseTree();
				}
			}
			finally
			{
				Settings.Default.DefaultWS = defaultWS;
				File.Delete(path);
			}
		}
	}
}
