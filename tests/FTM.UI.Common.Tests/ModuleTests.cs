using System.Linq;
using FTM.Host;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.WinForms;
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
				host.RootWorkItem.Commands["CategoyEditCategories"].Execute();
				Assert.True(host.RootWorkItem.State.Contains("SelectedCategories"));
			}
		}
	}
}
