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
