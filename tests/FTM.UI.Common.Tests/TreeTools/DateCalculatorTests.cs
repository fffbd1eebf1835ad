/*
 * Drives DateCalculatorDlg two ways. It opens the tool from the sample tree, where the dialog
 * starts on the selected person's birth date. It also constructs the dialog directly to test
 * month-end arithmetic and ages. Each calculation goes through Calculate, which raises a key-up on
 * the form before clicking the button. The tool test's second callback closes the message box that
 * the invalid date brings up.
 */
using System.Windows.Forms;
using FTM.Host;
using FTM.Shared;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class DateCalculatorTests
	{
		[Fact]
		public void EventAndAgeFromTheSelectedPersonsBirthWithWeekdaysAndCopy()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Date calculator",
					calculator =>
					{
						// Opened on a birth date, it adds an age to it.
						TextBox top = HostJobs.Find<TextBox>(calculator, "topDate");
						Assert.True(HostJobs.Find<RadioButton>(calculator, "otherEventRadioBtn").Checked);
						Assert.Equal(GlobalStrings.DateCalcKnownBirthDate, HostJobs.Find<GroupBox>(calculator, "groupBoxTop").Text);
						// The tool opens on the selected person's birth date.
						Assert.Equal("12 Mar 1820", top.Text);
						HostJobs.Find<TextBox>(calculator, "years").Text = "49";
						HostJobs.Find<TextBox>(calculator, "months").Text = "9";
						HostJobs.Find<TextBox>(calculator, "days").Text = "20";
						Calculate(calculator);
						// 12 Mar 1820 plus 49 years is 12 Mar 1869; nine more months gives 12 Dec
						// 1869, and 20 days more gives 1 Jan 1870.
						Assert.Equal("1 Jan 1870", HostJobs.Find<TextBox>(calculator, "bottomDate").Text);

						// Age mode keeps both dates and gives the age back.
						HostJobs.Find<RadioButton>(calculator, "ageRadioBtn").Checked = true;
						Calculate(calculator);
						// Age mode works back from the two dates to the same 49 years, 9 months
						// and 20 days.
						Assert.Equal(new[] { "49", "9", "20" }, new[] { HostJobs.Find<TextBox>(calculator, "years").Text, HostJobs.Find<TextBox>(calculator, "months").Text, HostJobs.Find<TextBox>(calculator, "days").Text });
						Assert.Equal("Sunday", HostJobs.Find<Label>(calculator, "topDayOfWeek").Text);
						Assert.Equal("Saturday", HostJobs.Find<Label>(calculator, "bottomDayOfWeek").Text);
						HostJobs.Find<Button>(calculator, "copyAgeBtn").PerformClick();
						// Copy puts the age on the clipboard, formatted by the YearsMonthsDays
						// resource string.
						Assert.Equal(string.Format(GlobalStrings.YearsMonthsDays, 49, 9, 20), Clipboard.GetText());

						// Text that isn't a date puts the invalid-date message in the error label.
						// It also brings up a message box, which the second callback closes.
						top.Text = "abc";
						Calculate(calculator);
						Assert.Equal(GlobalStrings.DateCalcInvalidDate, HostJobs.Find<Label>(calculator, "topDateError").Text);
						calculator.Close();
						return true;
					},
					invalidDateMessage =>
					{
						invalidDateMessage.Close();
						return true;
					});
			}
		}

		/// <summary>
		/// The other-event mode adds the amount to the known date, and the birth mode counts back.
		/// A month on from 31 Jan lands on 28 Feb because February has no 31st.
		/// </summary>
		[Theory]
		[InlineData("otherEventRadioBtn", "31 Jan 1900", "", "1", "", "28 Feb 1900")] // a month on from the 31st ends on the last day of February
		[InlineData("birthRadioBtn", "1 Mar 1900", "", "", "1", "28 Feb 1900")] // a day back from 1 March (1900 is no leap year)
		[InlineData("birthRadioBtn", "1 Mar 1904", "", "", "1", "29 Feb 1904")]
		public void DateArithmeticAcrossMonthEnds(string mode, string known, string years, string months, string days, string calculated)
		{
			using (DateCalculatorDlg calculator = new DateCalculatorDlg())
			{
				// Showing the dialog creates its window and controls, so they work as they do in
				// the running program.
				calculator.Show();
				HostJobs.Find<RadioButton>(calculator, mode).Checked = true;
				HostJobs.Find<TextBox>(calculator, "topDate").Text = known;
				HostJobs.Find<TextBox>(calculator, "years").Text = years;
				HostJobs.Find<TextBox>(calculator, "months").Text = months;
				HostJobs.Find<TextBox>(calculator, "days").Text = days;
				Calculate(calculator);
				Assert.Equal(calculated, HostJobs.Find<TextBox>(calculator, "bottomDate").Text);
			}
		}

		/// <summary>
		/// From 29 Jan, 28 Feb falls before the 29th, so no whole month has passed: 2 days left in
		/// January plus 28 in February is 30.
		/// </summary>
		[Theory]
		[InlineData("31 Jan 1900", "1 Mar 1900", "0 1 1")] // as 31 Jan plus a month (28 Feb) plus a day
		[InlineData("12 Mar 1850", "1 Jan 1900", "49 9 20")]
		[InlineData("29 Jan 1900", "28 Feb 1900", "0 0 30")]
		public void AgeAcrossMonthEnds(string start, string end, string age)
		{
			using (DateCalculatorDlg calculator = new DateCalculatorDlg())
			{
				calculator.Show();
				HostJobs.Find<RadioButton>(calculator, "ageRadioBtn").Checked = true;
				HostJobs.Find<TextBox>(calculator, "topDate").Text = start;
				HostJobs.Find<TextBox>(calculator, "bottomDate").Text = end;
				Calculate(calculator);
				Assert.Equal(age, HostJobs.Find<TextBox>(calculator, "years").Text + " " + HostJobs.Find<TextBox>(calculator, "months").Text + " " + HostJobs.Find<TextBox>(calculator, "days").Text);
			}
		}

		/// <summary>A key let go after typing (the form previews keys) sets Calculate's state; then Calculate is clicked.</summary>
		private static void Calculate(Form calculator)
		{
			// The form previews keys, so a key-up on the form sets the state that Calculate needs.
			typeof(Control).GetMethod("OnKeyUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(calculator, new object[] { new KeyEventArgs(Keys.D0) });
			HostJobs.Find<Button>(calculator, "calculateBtn").PerformClick();
		}
	}
}
