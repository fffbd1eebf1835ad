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
					Settings.Default.UseSystemColors = false;
					Settings.Default.ColorScheme = (int)ColorScheme.Fenbera;
					tab.GeneralTabInit();
					Assert.False(tab._generalTabGeneralAreaChanged);

					people.Find<ComboBox>(tab, "comboBoxColorScheme").SelectedIndex = (int)ColorScheme.Classic;
					Assert.True(tab._generalTabGeneralAreaChanged);
					tab.GeneralTabSave();
					Assert.True(Settings.Default.UseSystemColors);
					Assert.Equal((int)ColorScheme.Classic, Settings.Default.ColorScheme);
				}
			}
		}
	}
}
