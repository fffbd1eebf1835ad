using System;
using System.Reflection;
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

		[Fact]
		public void UpAndDownMovePartsBetweenPlaceAndDetailAndAcceptKeepsTheDetail()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Place entry",
					form =>
					{
						Button ok = HostJobs.Find<Button>(form, "ok");
						Control place = HostJobs.Find<Control>(form, "place");
						Type(HostJobs.Find<TextBox>(place, "textBox"), "St Mary's Church, Boston, Massachusetts", ok);
						HostJobs.Find<Button>(place, "btnIcon").PerformClick();
						ok.PerformClick();
						return true;
					},
					dialog =>
					{
						TextBox placeName = HostJobs.Find<TextBox>(dialog, "textBoxPlaceName");
						TextBox detail = HostJobs.Find<TextBox>(dialog, "textBoxPlaceNameDetail");
						Button up = HostJobs.Find<Button>(dialog, "buttonUp");
						up.PerformClick();
						up.PerformClick();
						Assert.Equal("St Mary's Church, Boston", detail.Text);
						Assert.Equal("Massachusetts", placeName.Text);
						HostJobs.Find<Button>(dialog, "buttonDown").PerformClick();
						Assert.Equal("St Mary's Church", detail.Text);
						Assert.Equal("Boston, Massachusetts", placeName.Text);
						HostJobs.Find<ListBox>(dialog, "listBoxPlaceNames").SelectedItem = "Boston, Suffolk, Massachusetts, USA";
						HostJobs.Find<Button>(dialog, "buttonAccept").PerformClick();
						return true;
					});
				Assert.Equal("Place: St Mary's Church, Boston, Suffolk, Massachusetts, USA (code -3); list: ", host.StatusText);
			}
		}

		[Fact]
		public void EnterTakesTheHighlightedSuggestionBeforeLeavingTheBox()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Place entry",
					form =>
					{
						TextBox box = HostJobs.Find<TextBox>(HostJobs.Find<Control>(form, "places"), "textBox");
						box.Focus();
						box.Text = "Sal";
						Press(box, Keys.Down);
						Press(box, Keys.Return);
						Assert.Equal("Salem, Essex, Massachusetts, USA", box.Text);
						HostJobs.Find<Button>(form, "ok").Focus(); // the Tab the box sends
						HostJobs.Find<Button>(form, "ok").PerformClick();
						return true;
					});
				Assert.EndsWith("list: Salem, Essex, Massachusetts, USA", host.StatusText);
			}
		}

		/// <summary>A key pressed in the box, delivered as the message loop delivers it.</summary>
		private static void Press(Control box, Keys key)
		{
			Message down = Message.Create(box.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
			if (box.PreProcessControlMessage(ref down) != PreProcessControlState.MessageProcessed)
				typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { down });
		}

		private static void Type(TextBox box, string text, Control next)
		{
			box.Focus();
			box.Text = text;
			next.Focus();
		}
	}
}
