using System.Windows.Forms;
using FTM.Host;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class PlaceEntryTests
	{
		/// <summary>
		/// The Starter edition (no installer record here) has no place editor: the icon stays under
		/// the box, an unknown place is kept as typed, and the list takes only known places.
		/// </summary>
		[Fact]
		public void StarterEditionKeepsAnUnknownPlaceAsTypedAndTheListTakesOnlyKnownPlaces()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Place entry",
					form =>
					{
						Button ok = HostJobs.Find<Button>(form, "ok");
						Control place = HostJobs.Find<Control>(form, "place");
						TextBox box = HostJobs.Find<TextBox>(place, "textBox");
						Type(box, "Bostn, Massachusetts", ok);
						Assert.Equal(HostJobs.Find<Button>(place, "btnIcon").Right, box.Right);
						Control places = HostJobs.Find<Control>(form, "places");
						Type(HostJobs.Find<TextBox>(places, "textBox"), "cork, ireland", ok);
						Type(HostJobs.Find<TextBox>(places, "textBox"), "Nowhere", ok);
						ok.PerformClick();
						return true;
					},
					notAPlace =>
					{
						notAPlace.Close();
						return true;
					});
				Assert.Equal("Place: Bostn, Massachusetts (code ); list: Cork, Ireland", host.StatusText);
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
