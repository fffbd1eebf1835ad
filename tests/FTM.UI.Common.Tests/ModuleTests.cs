/*
 * Checks host start-up and the tree life cycle. The main deck workspace holds the hidden browser
 * view, kept invisible. Opening a new tree file raises the database-opened event, creates the file
 * and registers a data service with that file name; closing the tree removes the service.
 */
using System.IO;
using System.Linq;
using FTM.Host;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.WinForms;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class ModuleTests
	{
		[Fact]
		public void HostLoadsModuleAndItsControllerRuns()
		{
			using (MainForm host = new MainForm())
			{
				DeckWorkspace main = (DeckWorkspace)host.RootWorkItem.Workspaces["MainWorkspace"];
				Assert.Contains(HiddenBrowserView.Instance, main.Controls.Cast<System.Windows.Forms.Control>());
				Assert.False(HiddenBrowserView.Instance.Visible);
			}
		}
	
		[Fact]
		public void HostOpensANewTreeAndClosesIt()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			using (MainForm host = new MainForm())
			{
				bool opened = false;
				// Handle is subscribed by name with the publisher thread option, so the flag is
				// set inside OpenTree before the assertion reads it.
				host.RootWorkItem.EventTopics["FtmDatabaseOpened"].AddSubscription(new Subscriber(() => opened = true), "Handle", host.RootWorkItem, Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.Publisher);
				host.OpenTree(path);
				Assert.True(opened);
				Assert.True(File.Exists(path));
				Assert.Equal(path, host.RootWorkItem.Services.Get<IDataService>().FileName);
				host.CloseTree();
				Assert.Null(host.RootWorkItem.Services.Get<IDataService>());
			}
			File.Delete(path);
		}

		/// <summary>
		/// Wraps an action in a Handle(sender, args) method so the event broker can call it by
		/// name.
		/// </summary>
		private class Subscriber
		{
			private readonly System.Action _action;

			public Subscriber(System.Action action)
			{
				_action = action;
			}

			public void Handle(object sender, System.EventArgs e)
			{
				_action();
			}
		}
	}
}
