using System.Windows.Forms;
using FTM.Host;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class SoundexTests
	{
		[Fact]
		public void TypingShowsTheCodeAndChoosePicksASurname()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Soundex",
					soundex =>
					{
						TextBox name = HostJobs.Find<TextBox>(soundex, "textBoxName");
						Label code = HostJobs.Find<Label>(soundex, "labelSoundexValueText");
						name.Text = "Tymczak";
						Assert.Equal("T522", code.Text);
						name.Text = "";
						Assert.Equal("", code.Text);
						HostJobs.Find<Button>(soundex, "buttonChoose").PerformClick();
						Assert.Equal("Walsh", name.Text);
						Assert.Equal("W420", code.Text);
						soundex.Close();
						return true;
					},
					picker =>
					{
						if (HostJobs.Find<ListView>(picker, "lstPeople").VirtualListSize == 0)
							return false;
						HostJobs.Find<TextBox>(picker, "txtFind").Text = "Wal";
						HostJobs.Find<Button>(picker, "btnOK").PerformClick();
						return true;
					});
			}
		}

		[Theory]
		[InlineData("Robert", "R163")]
		[InlineData("Pfister", "P236")] // the first letter's code seeds the repeat check: F is dropped
		[InlineData("Tymczak", "T522")] // C and Z give one 2; the vowel after Z lets K give another
		[InlineData("Ashcraft", "A226")] // H resets the repeat check like a vowel
		[InlineData("Lee", "L000")]
		[InlineData("L", "")]
		public void CodeFollowsTheRepeatAndResetRules(string surname, string code)
		{
			Assert.Equal(code, SoundexCalculatorDialog.SoundexCodeConverter(surname));
		}
	}
}
