/*
 * Tests of the program settings General tab, each run inside a PeopleHost that has the sample tree
 * open. The tab is built by the host's root work item and placed on a throwaway form. Each test
 * trims the tab's private language list, fills the tab with GeneralTabInit, changes one combo box,
 * checks that the tab's changed flag is now set, and saves with GeneralTabSave. The saved value is
 * then read back from Settings.Default.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FTM.Shared;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class OptionsTests
	{
		[Fact]
		public void OpeningTheGeneralTabChangesNothingAndAPickedSchemeIsSavedWithItsSystemColours()
		{
			using (PeopleHost people = new PeopleHost())
			{
				ProgramSettingsGeneralTab tab = people.Host.RootWorkItem.Items.AddNew<ProgramSettingsGeneralTab>();
				using (Form form = new Form())
				{
					form.Controls.Add(tab);
					// The settings start as the opposite of what the test picks, so the assertions
					// after the save can only pass if GeneralTabSave wrote them.
					Settings.Default.UseSystemColors = false;
					Settings.Default.ColorScheme = (int)ColorScheme.Fenbera;
					// The Starter edition offers the languages whose folders stand beside the program
					// (here the test host's); Mono has no culture 1034 (Spanish), so it is left out.
					((System.Collections.Generic.List<int>)typeof(ProgramSettingsGeneralTab).GetField("_lcids", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tab)).Remove(1034);
					// The list must be trimmed before GeneralTabInit, which fills the language
					// combo box from it.
					tab.GeneralTabInit();
					// Filling the controls during init must not count as a user change.
					Assert.False(tab._generalTabGeneralAreaChanged);
					Assert.Contains("Deutsch - German", people.Find<ComboBox>(tab, "cbLanguage").Items.Cast<string>());

					// Choosing Classic sets the changed flag, and saving it turns UseSystemColors
					// back on even though it was set to false above.
					people.Find<ComboBox>(tab, "comboBoxColorScheme").SelectedIndex = (int)ColorScheme.Classic;
					Assert.True(tab._generalTabGeneralAreaChanged);
					tab.GeneralTabSave();
					Assert.True(Settings.Default.UseSystemColors);
					Assert.Equal((int)ColorScheme.Classic, Settings.Default.ColorScheme);
				}
			}
		}

		/// <summary>Another language picked (Starter) says a restart is needed, marks the tab changed and is saved.</summary>
		[Fact]
		public void APickedLanguageIsSaved()
		{
			using (PeopleHost people = new PeopleHost())
			{
				ProgramSettingsGeneralTab tab = people.Host.RootWorkItem.Items.AddNew<ProgramSettingsGeneralTab>();
				using (Form form = new Form())
				{
					form.Controls.Add(tab);
					((System.Collections.Generic.List<int>)typeof(ProgramSettingsGeneralTab).GetField("_lcids", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tab)).Remove(1034);
					// The test starts from a stored language that differs from the one it will
					// pick.
					Settings.Default.LanguageLCID = 1031;
					tab.GeneralTabInit();
					ComboBox language = people.Find<ComboBox>(tab, "cbLanguage");
					bool told = false;
					// Changing the language shows a modal message box and blocks until it closes.
					// This Windows Forms timer ticks inside that box's message loop, so it can
					// find the box and close it; without it the test would hang.
					using (Timer message = new Timer { Interval = 50 })
					{
						message.Tick += (s, e) =>
						{
							Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
							if (box == null)
								return;
							message.Stop();
							told = true;
							box.Close();
						};
						message.Start();
						language.SelectedIndex = language.Items.IndexOf("Polski - Polish");
					}
					// Proves the message box actually appeared.
					Assert.True(told);
					Assert.True(tab._generalTabGeneralAreaChanged);
					tab.GeneralTabSave();
					// Picking "Polski - Polish" is stored as 1045.
					Assert.Equal(1045, Settings.Default.LanguageLCID);
				}
			}
		}
	}
}
