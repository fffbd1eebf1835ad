using System.Windows.Forms;
using FTM.Host;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class PlaceEntryTests
	{
		[Fact]
		public void AnUnknownPlaceIsResolvedInTheDialogAndTheListTakesOnlyKnownPlaces()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Place entry",
					form =>
					{
						Button ok = HostJobs.Find<Button>(form, "ok");
						Control place = HostJobs.Find<Control>(form, "place");
						Type(HostJobs.Find<TextBox>(place, "textBox"), "Bostn, Massachusetts", ok);
						HostJobs.Find<Button>(place, "btnIcon").PerformClick();
						Control places = HostJobs.Find<Control>(form, "places");
						Type(HostJobs.Find<TextBox>(places, "textBox"), "cork, ireland", ok);
						Type(HostJobs.Find<TextBox>(places, "textBox"), "Nowhere", ok);
						ok.PerformClick();
						return true;
					},
					dialog =>
					{
						ListBox candidates = HostJobs.Find<ListBox>(dialog, "listBoxPlaceNames");
						candidates.SelectedItem = "Boston, Suffolk, Massachusetts, USA";
						HostJobs.Find<TextBox>(dialog, "textBoxPlaceNameDetail").Text = "St Mary's Church";
						HostJobs.Find<Button>(dialog, "buttonAccept").PerformClick();
						return true;
					},
					notAPlace =>
					{
						notAPlace.Close();
						return true;
					});
				Assert.Equal("Place: St Mary's Church, Boston, Suffolk, Massachusetts, USA (code -3); list: Cork, Ireland", host.StatusText);
			}
		}

		private static void Type(TextBox box, string text, Control next)
		{
			box.Focus();
			box.Text = text;
			next.Focus();
		}
	}
}
