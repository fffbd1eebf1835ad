/*
 * Runs the "Person name entry" job and checks the status line it leaves. The first test switches
 * both name checks to AutoFix, so "Dr" and the quoted "Jack" are turned into facts. The second
 * test keeps the settings as they are. In it, the warning dialog fails, the status reads "Failed:
 * " mid-step, and OK still accepts the name unchanged.
 */
using System.Reflection;
using System.Windows.Forms;
using FTM.Host;
using FTM.Shared;
using MyFamily.Shared.DataChecker;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class PersonNameEntryTests
	{
		[Fact]
		public void ATitleAndANicknameBecomeFactsWhenTheSettingsSaySo()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				// These settings belong to the whole process, so the finally block sets them back
				// to Warn even when the step throws.
				Settings.Default.TitleInNameFact = TitleInNameFactWarning.AutoFix;
				Settings.Default.TextInQuotes = TextInQuotesWarning.AutoFix;
				try
				{
					HostJobs.Run(host, "Person name entry",
						form =>
						{
							TextBox box = HostJobs.Find<TextBox>(form, "textBox");
							box.Focus();
							box.Text = "Dr John \"Jack\" Smith";
							// Focus leaves the box before the click, as a user's would.
							HostJobs.Find<Button>(form, "ok").Focus();
							HostJobs.Find<Button>(form, "ok").PerformClick();
							return true;
						});
				}
				finally
				{
					Settings.Default.TitleInNameFact = TitleInNameFactWarning.Warn;
					Settings.Default.TextInQuotes = TextInQuotesWarning.Warn;
				}
				Assert.Equal("Name: John /Smith/; facts: 22 Jack, 21 Dr (made)", host.StatusText);
			}
		}

		[Fact]
		public void ANameWhoseWpfDialogCantLoadLeavesTheJobRunning()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				HostJobs.Run(host, "Person name entry",
					form =>
					{
						TextBox box = HostJobs.Find<TextBox>(form, "textBox");
						box.Focus();
						box.Text = "Dr. Patrick \"Paddy\" Smith";
						// Tab leaves the box: the name's warning is the WPF name dialog, which can't load here.
						typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { Keys.Tab });
						Assert.StartsWith("Failed: ", host.StatusText);
						HostJobs.Find<Button>(form, "ok").PerformClick();
						return true;
					});
				// The name is kept as typed, title and quotes included, and no facts are made.
				Assert.Equal("Name: Dr. Patrick \"Paddy\" /Smith/; facts: ", host.StatusText);
			}
		}
	}
}
