using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FTM.Host;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.TreeTools
{
	[Collection("Tree file")]
	public class FindAndReplaceTests
	{
		/// <summary>Finds a wildcard pattern in the facts and replaces the match: the tree changes; Go To shows its person.</summary>
		[Fact]
		public void FindStopsAtTheMatchAndReplaceChangesTheTree()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				int state = 0;
				HostJobs.Run(host, "Find and replace",
					dialog =>
					{
						Button find = HostJobs.Find<Button>(dialog, "buttonFind");
						Button replace = HostJobs.Find<Button>(dialog, "buttonReplace");
						switch (state)
						{
							case 0:
								// Facts are ticked as the dialog starts; the names are in facts alone.
								Assert.True(HostJobs.Find<CheckBox>(dialog, "checkBoxFacts").Checked);
								HostJobs.Find<CheckBox>(dialog, "checkBoxSources").Checked = false;
								HostJobs.Find<CheckBox>(dialog, "checkBoxTasks").Checked = false;
								HostJobs.Find<CheckBox>(dialog, "checkBoxWildcards").Checked = true;
								HostJobs.Find<ComboBox>(dialog, "comboBoxFind").Text = "W?ls*";
								find.PerformClick();
								state = 1;
								return false;
							case 1:
								// The match shown: Mary Walsh's name, which can be replaced.
								if (!replace.Enabled)
									return false;
								// Where it was found: the owner's name and life span.
								object found = typeof(FindAndReplaceDialog).GetField("_currentResult", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
								Assert.EndsWith("<b>Mary Walsh</b> (1825-1900)", (string)found.GetType().GetMethod("WhereFound").Invoke(found, null));
								// "Find what" keeps the text found, and its drop-down lists it.
								ComboBox findWhat = HostJobs.Find<ComboBox>(dialog, "comboBoxFind");
								Assert.Equal("W?ls*", findWhat.Text);
								Assert.Equal(new[] { "W?ls*" }, findWhat.Items.Cast<object>().Select(i => findWhat.GetItemText(i)));
								HostJobs.Find<ComboBox>(dialog, "comboBoxReplaceWith").Text = "Brown";
								replace.PerformClick();
								state = 2;
								return false;
							default:
								// Replace goes on to the next match: there is none, and the find ends. Go To
								// then shows the person of the name found, and the dialog closes.
								if (!(bool)typeof(FindAndReplaceDialog).GetField("_findComplete", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog))
									return false;
								HostJobs.Find<Button>(dialog, "buttonGoTo").PerformClick();
								return true;
						}
					});
				IPerson mary = host.RootWorkItem.Services.Get<IDataService>().People.Get(2);
				Assert.Equal("Mary Brown", mary.Name.ToString());
				Assert.Equal(mary, host.RootWorkItem.State["SelectedPerson"]);
				ListView facts = HostJobs.Find<ListView>(host.People.Facts, "listEventGrid");
				Assert.Contains("Shared with John Smith", facts.Groups.Cast<ListViewGroup>().Select(g => g.Header));
				Assert.Equal("View: People_ViewPerson", host.StatusText);
			}
		}

		/// <summary>Replace All changes every match in the tree once, places first, as one change log entry.</summary>
		[Fact]
		public void ReplaceAllChangesEveryMatchAsOneEntry()
		{
			bool warn = FTM.Shared.Settings.Default.ShowBackupWarningDialog;
			FTM.Shared.Settings.Default.ShowBackupWarningDialog = false;
			try
			{
				using (MainForm host = HostJobs.OpenSample())
				{
					bool started = false;
					HostJobs.Run(host, "Find and replace",
						dialog =>
						{
							Button find = HostJobs.Find<Button>(dialog, "buttonFind");
							if (!started)
							{
								HostJobs.Find<CheckBox>(dialog, "checkBoxFacts").Checked = true;
								HostJobs.Find<CheckBox>(dialog, "checkBoxSources").Checked = true;
								HostJobs.Find<ComboBox>(dialog, "comboBoxFind").Text = "Boston";
								HostJobs.Find<ComboBox>(dialog, "comboBoxReplaceWith").Text = "Bostonia";
								HostJobs.Find<Button>(dialog, "buttonReplaceAll").PerformClick();
								started = true;
							}
							if (!find.Enabled)
								return false;
							dialog.Close();
							return true;
						});
					FTM.Data.DataManager tree = (FTM.Data.DataManager)host.RootWorkItem.Services.Get<IDataService>();
					Assert.Equal("Bostonia, Suffolk, Massachusetts, USA", tree.Places.Get(1).Name.ToString());
					Assert.Equal("Bostonia, Suffolk, Massachusetts, USA", tree.Places.Get(1).DisplayName);
					Assert.Equal("Bostonia Parish Registers", tree.MasterSources.Get(1).Title);
					Assert.Equal("Bostonia Parish Registers, vol. 3, p. 41.", tree.Citations.Get(1).Footnote);
					Assert.Equal(1L, tree.Db.Scalar("SELECT COUNT(*) FROM MacroCommand WHERE Description LIKE 'Replace all%'"));
				}
			}
			finally
			{
				FTM.Shared.Settings.Default.ShowBackupWarningDialog = warn;
			}
		}

		/// <summary>The pattern the options make: * and ? only with wildcards, whole words keep their separators, case only when asked.</summary>
		[Theory]
		[InlineData("Sm?th*", true, false, false, "Smithson Smyth", "Smithson Smyth")]
		[InlineData("Sm?th*", false, false, false, "Smith Sm?th*", "Sm?th*")]
		[InlineData("Ann", false, true, false, "Anna Ann-Marie", "Ann")]
		[InlineData("smith", false, false, true, "Smith smith", "smith")]
		public void TheOptionsMakeThePattern(string find, bool wildcards, bool wholeWords, bool matchCase, string text, string matched)
		{
			using (FindAndReplaceDialog dialog = new FindAndReplaceDialog(new FindAndReplaceViewModel()))
			{
				Control(dialog, "comboBoxFind").Text = find;
				((CheckBox)Control(dialog, "checkBoxWildcards")).Checked = wildcards;
				((CheckBox)Control(dialog, "checkBoxWholeWords")).Checked = wholeWords;
				((CheckBox)Control(dialog, "checkBoxMatchCase")).Checked = matchCase;
				Regex pattern = (Regex)typeof(FindAndReplaceDialog).GetMethod("createSearchCriteria", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, null);
				Assert.Equal(matched, pattern.Match(text).Value);
			}
		}

		private static Control Control(Form dialog, string name)
		{
			return (Control)typeof(FindAndReplaceDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
		}
	}
}
