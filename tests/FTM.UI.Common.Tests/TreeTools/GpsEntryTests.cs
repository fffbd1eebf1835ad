using System;
using System.Linq;
using System.Windows.Forms;
using FTM.Host;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class GpsEntryTests
	{
		[Fact]
		public void TypedCoordinatesAreReadAndUnreadableTextOpensTheCalculator()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "GPS entry",
					form =>
					{
						TextBox box = HostJobs.Find<TextBox>(form, "textBox");
						box.Focus();
						box.Text = "51 30 0 N 0 7 30 W";
						HostJobs.Find<Button>(form, "ok").Focus();
						Assert.Equal("51° 30' 0\" N, 0° 7' 30\" W", box.Text);
						box.Focus();
						box.Text = "near the church";
						HostJobs.Find<Button>(form, "ok").Focus();
						HostJobs.Find<Button>(form, "ok").PerformClick();
						return true;
					},
					calculator =>
					{
						Assert.Equal("near the church", HostJobs.Find<Label>(calculator, "lblInvalid").Text);
						Type(HostJobs.Find<NumericUpDown>(calculator, "latDeg"), "33");
						Type(HostJobs.Find<NumericUpDown>(calculator, "latMin"), "52");
						HostJobs.Find<ComboBox>(calculator, "latDir").Focus(); // leaving the box commits what was typed
						HostJobs.Find<ComboBox>(calculator, "latDir").SelectedIndex = 1;
						HostJobs.Find<NumericUpDown>(calculator, "lonDeg").Value = 151;
						HostJobs.Find<NumericUpDown>(calculator, "lonMin").Value = 12;
						Assert.Equal("33° 52' 0\" S, 151° 12' 0\" E", HostJobs.Find<Label>(calculator, "lblResult").Text);
						HostJobs.Find<Button>(calculator, "btnOK").PerformClick();
						return true;
					});
				Assert.Equal("GPS: -33.8667, 151.2 (33° 52' 0\" S, 151° 12' 0\" E)", host.StatusText);
			}
		}

		/// <summary>Types into the spinner's box as a user does, a key (WM_CHAR) at a time: Backspace clears it, then the text.</summary>
		private static void Type(NumericUpDown spinner, string text)
		{
			TextBox box = spinner.Controls.OfType<TextBox>().Single();
			box.Focus();
			box.SelectAll();
			foreach (char key in "\b" + text)
			{
				Message typed = Message.Create(box.Handle, 0x0102, (IntPtr)key, IntPtr.Zero);
				box.WindowTarget.OnMessage(ref typed);
			}
		}

		[Theory]
		[InlineData("51 30 0 N 0 7 30 W", 51.5, -0.125)] // degrees, minutes, seconds
		[InlineData("51°30'0\"N, 0°7'30\"E", 51.5, 0.125)] // symbols dropped, letters split from numbers
		[InlineData("33 52 s 151 12 e", -33.8667, 151.2)] // degrees and minutes, lower case
		[InlineData("40.5 S 74.25 W", -40.5, -74.25)] // decimal degrees with letters
		[InlineData("-12.5 45", -12.5, 45)] // signed decimal degrees
		[InlineData("95 N 200 E", 89.9999, 179.9999)] // out of range is clamped
		public void DirectionsSignsAndNotations(string text, double latitude, double longitude)
		{
			using (GPSTextInputControl gps = new GPSTextInputControl())
			{
				gps.Text = text;
				Assert.Equal(latitude, (double)gps.Latitude, 3);
				Assert.Equal(longitude, (double)gps.Longitude, 3);
			}
		}
	}
}
