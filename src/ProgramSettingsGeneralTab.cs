/*
 * A settings tab that loads program options from Settings.Default into its controls, tracks which
 * groups of options the user edits, and writes back only those groups. A presenter is injected and
 * calls GeneralTabInit to fill the controls and GeneralTabSave to commit them. While
 * GeneralTabInit runs, the _UISetup flag stops the change handlers from marking anything, because
 * setting Checked or SelectedIndex in code raises the same events a user edit does. Each handler
 * then sets one of five per-area flags, and GeneralTabSave copies each flagged group back to
 * Settings.Default. The printer driver and the project folder are the exceptions: their handlers
 * write to Settings.Default at once.
 */
namespace FTM.UI.Common
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;
    using FTM.Shared;
    using FTM.Shared.Controls;
    using FTM.Shared.FileDownloader;
    using Microsoft.Practices.CompositeUI.SmartParts;
    using Microsoft.Practices.CompositeUI.WinForms;
    using Microsoft.Practices.ObjectBuilder;
    using InstallerLib;

    [SmartPart, ToolboxItem(false)]
    public class ProgramSettingsGeneralTab : UserControl, IProgramSettingsGeneralTab, ISmartPartInfoProvider
    {
        #region Members
        /// <summary>
        /// Set by the change handlers, and by GeneralAreaSetup when it forces the Chromium box off.
        /// GeneralTabSave writes the general group only when this is true.
        /// </summary>
        public bool _generalTabGeneralAreaChanged;
        /// <summary>
        /// Marks the four fast-field check boxes as edited, so GeneralTabSave writes them back.
        /// </summary>
        public bool _generalTabFastFieldAreaChanged;
        /// <summary>
        /// Marks the search group as edited: search online, exclude member trees, show help and
        /// family search hints.
        /// </summary>
        public bool _generalTabSearchAreaChanged;
        /// <summary>
        /// Marks the fact notes and fact media check boxes as edited.
        /// </summary>
        public bool _generalTabFactDisplayAreaChanged;
        /// <summary>
        /// Marks the merge default combo as edited, so its index is saved to MergeDefault.
        /// </summary>
        public bool _generalTabMergeDefaultChanged;
        /// <summary>
        /// Holds LCIDs in the same order as the items in cbLanguage, so a combo index maps straight
        /// to an LCID. It is created only in the starter edition and stays null otherwise.
        /// </summary>
        private readonly List<int> _lcids;
        /// <summary>
        /// The LCID read from settings in LanguageSetup. cbLanguage_SelectedIndexChanged compares
        /// against it to tell whether the user picked a different language.
        /// </summary>
        private int _lcid;
        /// <summary>
        /// True only while GeneralTabInit fills the controls. Handlers test it so that loading
        /// values is not mistaken for a user edit.
        /// </summary>
        private bool _UISetup;
        /// <summary>
        /// Makes sure the language-change message is shown at most once for each instance of the
        /// tab.
        /// </summary>
        private bool _langMessageShown;
        /// <summary>
        /// Keeps the merge combo's tooltip text so it can be put back when index 0 is selected
        /// again; the tooltip is blanked for any other index.
        /// </summary>
        private string _tooltipText = "";
        private ProgramSettingsGeneralTabPresenter _presenter;
        /// <summary>
        /// The array order is the order shown in the default workspace combo. InitWorkspaceList
        /// binds this array as the DataSource, matching on Index and showing Caption.
        /// </summary>
        private readonly ComboBoxWorkspaceItem[] _supportedDefaultWorkspaces =
            {
                new ComboBoxWorkspaceItem(DefaultWS.PlanWS, Properties.Resources.WorkspacePlan),
                new ComboBoxWorkspaceItem(DefaultWS.PeopleWS, Properties.Resources.WorkspacePeople),
                new ComboBoxWorkspaceItem(DefaultWS.PlacesWS, Properties.Resources.WorkspacePlaces),
                new ComboBoxWorkspaceItem(DefaultWS.MediaWS, Properties.Resources.WorkspaceMedia),
                new ComboBoxWorkspaceItem(DefaultWS.SourcesWS, Properties.Resources.WorkspaceSources),
                new ComboBoxWorkspaceItem(DefaultWS.PublishWS, Properties.Resources.WorkspacePublish),
                new ComboBoxWorkspaceItem(DefaultWS.WebSearchWS, Properties.Resources.WorkspaceWebSearch),
                new ComboBoxWorkspaceItem(DefaultWS.ConnectWS, Properties.Resources.WorkspaceConnect),
                new ComboBoxWorkspaceItem(DefaultWS.LastUsedWS, Properties.Resources.WorkspaceLastUsed)                
            };
        #endregion
        #region Constructors
        public ProgramSettingsGeneralTab()
        {
            // Designer setup must run first, because every line below uses controls it creates.
            this.InitializeComponent();
            // The language picker is shown and filled only in the starter edition. Each language
            // is offered only when AddLanguage finds its folder.
            if (RegistryManager.IsStarterEdition)
            {
                lblLanguage.Visible = true;
                cbLanguage.Visible = true;
                _lcids = new List<int>();
                AddLanguage("de", 1031);
                AddLanguage("sv", 1053);
                AddLanguage("es", 1034);
                AddLanguage("nl", 1043);
                AddLanguage("pl", 1045);
            }
            BackColor = SystemColors.Window;
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();

            // The internet connection label and combo are hidden, but GeneralAreaSetup still loads
            // the combo and GeneralTabSave still writes its index to DownloadConnectionSpeed.
            label1.Visible = false;
            comboBoxInternetConnection.Visible = false;
        }

        /// <summary>
        /// Adds lcid to _lcids only if a subfolder named langCode exists next to the executable,
        /// for example the executable's folder followed by \de. Languages without that folder never
        /// appear in the combo.
        /// </summary>
        private void AddLanguage(string langCode, int lcid)
        {
            if (Directory.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\" + langCode))
            {
                _lcids.Add(lcid);
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// The CreateNew attribute has the ObjectBuilder container build and inject a new
        /// presenter. The setter links the presenter back to this view, and the property has no
        /// getter.
        /// </summary>
        [CreateNew]
        public ProgramSettingsGeneralTabPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// The argument is ignored. The result gives the tab its title and description and asks for
        /// the tab to be activated.
        /// </summary>
        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            var tpi = new TabSmartPartInfo
                          {
                              Description = GlobalStrings.ProgramOptionsGeneralTabDescription,
                              Title = GlobalStrings.ProgramOptionsGeneralTabTitle,
                              ActivateTab = true
                          };

            return tpi;
        }

        /// <summary>
        /// Must be called before the tab is shown. The setup steps assign control values, which
        /// raise change events; the _UISetup flag around them keeps those events from marking areas
        /// as changed.
        /// </summary>
        public void GeneralTabInit()
        {
            _UISetup = true;

            GeneralAreaSetup();
            FastFillAreaSetup();
            SearchAreaSetup();
            PrinterDriverSetup();

            if (RegistryManager.IsStarterEdition)
            {
                LanguageSetup();
            }

            _UISetup = false;
        }

        /// <summary>
        /// Fills cbLanguage in _lcids order and selects the item whose LCID matches the stored
        /// LanguageLCID. If none matches, index 0 is selected.
        /// </summary>
        private void LanguageSetup()
        {
            _lcid = Shared.Settings.Default.LanguageLCID;
            var index = 0;
            foreach (var lcid in _lcids)
            {
                // The two-letter ISO name of the specific culture is looked up again as a neutral
                // culture, so each item shows the language name only. The native name comes first
                // and the English name second, each with its first letter uppercased.
                var ci = System.Globalization.CultureInfo.GetCultureInfo(lcid);
                var ci2 = System.Globalization.CultureInfo.GetCultureInfo(ci.TwoLetterISOLanguageName);
                var langName = ci2.EnglishName[0].ToString().ToUpper() + ci2.EnglishName.Substring(1);
                var langName2 = ci2.NativeName[0].ToString().ToUpper() + ci2.NativeName.Substring(1);
                var i = cbLanguage.Items.Add(string.Format("{1} - {0}", langName, langName2));
                if (lcid == _lcid)
                {
                    index = i;
                }
            }

            cbLanguage.SelectedIndex = index;
        }

        /// <summary>
        /// Index 0 is always the None entry, followed by the installed printers in the order the
        /// system returns them. Any printer that equals the stored PublishPrinterDriver is
        /// selected.
        /// </summary>
        private void PrinterDriverSetup()
        {
            comboPrinterDriver.Items.Clear();
            comboPrinterDriver.Items.Add(GlobalStrings.None);
            // An exception while listing printers is swallowed. The combo keeps whatever entries
            // were added before it, and the fallback below still selects a valid index.
            try
            {
                int index;
                foreach (string fName in PrinterSettings.InstalledPrinters)
                {
                    index = comboPrinterDriver.Items.Add(fName);
                    if (Settings.Default.PublishPrinterDriver.Equals(fName))
                    {
                        comboPrinterDriver.SelectedIndex = index;
                    }
                }
            }
            catch (Exception)
            {
            }
            // If no printer matched, None is selected. Because _UISetup is true here, this does
            // not overwrite the stored printer.
            if (comboPrinterDriver.SelectedIndex == -1)
                comboPrinterDriver.SelectedIndex = 0;
        }

        private void SearchAreaSetup()
        {
            // The exclude member trees box is usable only when online search is on.
            // checkBoxSearchOnline_CheckedChanged keeps the same rule for later edits.
            checkBoxSearchOnline.Checked = Settings.Default.AutoSearch;
            if (checkBoxSearchOnline.Checked)
            {
                checkBoxExcludeMemberTrees.Enabled = true;
            }
            else
            {
                checkBoxExcludeMemberTrees.Enabled = false;
            }
            checkBoxExcludeMemberTrees.Checked = Settings.Default.AutoSearchExcludeMemberTrees;
            checkBoxShowHelp.Checked = Settings.Default.ShowSearchHelp;
            checkBoxFamilySearchHints.Checked = Settings.Default.ShowFamilySearchPossibleMatches;
        }

        private void FastFillAreaSetup()
        {
            checkBoxMasterSource.Checked = Settings.Default.DisplayFastFieldsForMasterSources;
            checkBoxNameFields.Checked = Settings.Default.DisplayFastFieldsForNames;
            checkBoxPlaceFields.Checked = Settings.Default.DisplayFastFieldsForPlaces;
            checkBoxDescriptions.Checked = Settings.Default.DisplayFastFieldsForDescriptions;
        }

        private void GeneralAreaSetup()
        {
            textBoxProjectDirectory.Text = Settings.Default.ProjectFolder;
            checkBoxAutoCheckForUpdates.Checked = Settings.Default.AutoCheckForUpdates;
            checkBoxLDSSupport.Checked = Settings.Default.LDSSupport;
            checkBoxChangeSpousalRelationshipStatus.Checked = Settings.Default.ChangeSpousalRelationshipStatus;

            // This value is read but not used by the code below.
            var isRegistryOnStartup = RegistryManager.RegistryOnStartup;

            ColorScheme cs = (ColorScheme) Settings.Default.ColorScheme;

            // Index 2 means system colors whenever UseSystemColors is set, whatever ColorScheme
            // holds. Otherwise the index is 0 for Fenbera, 1 for Windows and 2 for Classic. Any
            // other value leaves the combo at its current index.
            if (Settings.Default.UseSystemColors)
            { 
                comboBoxColorScheme.SelectedIndex = 2;
            }
            else
           { 
                switch (cs)
                {
                    case ColorScheme.Fenbera:
                        comboBoxColorScheme.SelectedIndex = 0;
                        break;
                    case ColorScheme.Windows:
                        comboBoxColorScheme.SelectedIndex = 1;
                        break;
                    case ColorScheme.Classic:
                        comboBoxColorScheme.SelectedIndex = 2;
                        break;
                }
            }
            // The enum value is used directly as the combo index, so the enum order must match the
            // order of the combo items.
            comboBoxInternetConnection.SelectedIndex = (int)Settings.Default.DownloadConnectionSpeed;
            checkBoxShowFactMedia.Checked = Settings.Default.DisplayFactMedia;
            checkBoxShowFactNotes.Checked = Settings.Default.DisplayFactNotes;
            checkBoxLargeFonts.Checked = Settings.Default.LargeFonts;
            checkBoxAutoBackup.Checked = Settings.Default.AutoBackup;
            checkBoxUseCaptions.Checked = Settings.Default.UseMediaCaptionInsteadOfFilename;
            checkBoxCropImages.Checked = Settings.Default.CropImages;
            checkBoxSyncWeatherBadge.Checked = Settings.Default.ShowSyncWeatherBadge;
            // If the setting asks for Chromium but neither Chromium component is installed, the
            // box is forced off. The general area is marked changed so that GeneralTabSave stores
            // false.
            if (Settings.Default.UseChromium && !(Utils.IsCEFInstalled() || Utils.IsCefWinFormInstalled()))
            {
                checkBoxUseChromium.Checked = false;
                _generalTabGeneralAreaChanged = true;
            }
            else
            {
                checkBoxUseChromium.Checked = Settings.Default.UseChromium;
            }
            // The tooltip is read before SelectedIndex is assigned, while it still holds the text
            // set in the designer.
            _tooltipText = toolTip1.GetToolTip(cbMergeDefault);
            cbMergeDefault.SelectedIndex = Settings.Default.MergeDefault;
            if (cbMergeDefault.SelectedIndex != 0)
            {
                toolTip1.SetToolTip(cbMergeDefault, string.Empty);
            }

            InitWorkspaceList((DefaultWS)Settings.Default.DefaultWS);            
        }

        
        /// <summary>
        /// Writes back only the groups whose flag is set, so an untouched group keeps its stored
        /// values. The printer driver and project folder are not written here, because their
        /// handlers store them as soon as they change.
        /// </summary>
        public void GeneralTabSave()
        {
            if (_generalTabGeneralAreaChanged)
            {
                Settings.Default.AutoCheckForUpdates = checkBoxAutoCheckForUpdates.Checked;
                Settings.Default.LDSSupport = checkBoxLDSSupport.Checked;
                Settings.Default.ChangeSpousalRelationshipStatus = checkBoxChangeSpousalRelationshipStatus.Checked;

                Settings.Default.LargeFonts = checkBoxLargeFonts.Checked;
                Settings.Default.AutoBackup = checkBoxAutoBackup.Checked;
                Settings.Default.UseMediaCaptionInsteadOfFilename = checkBoxUseCaptions.Checked;
                Settings.Default.CropImages = checkBoxCropImages.Checked;
                Settings.Default.ShowSyncWeatherBadge = checkBoxSyncWeatherBadge.Checked;
                Settings.Default.UseChromium = checkBoxUseChromium.Checked;
                // Index 2 is saved both as UseSystemColors = true and as ColorScheme = 2. When
                // loading, GeneralAreaSetup maps either one back to index 2.
                if (comboBoxColorScheme.SelectedIndex == 2)
                {
                    Settings.Default.UseSystemColors = true;
                }
                else
                {
                    Settings.Default.UseSystemColors = false;
                }
                Settings.Default.ColorScheme = (int) comboBoxColorScheme.SelectedIndex;
                Settings.Default.DownloadConnectionSpeed = (DownloadConnectionSpeed) comboBoxInternetConnection.SelectedIndex;
                if (RegistryManager.IsStarterEdition)
                {
                    // Relies on _lcids and cbLanguage having the same order, as LanguageSetup
                    // builds them.
                    Settings.Default.LanguageLCID = _lcids[cbLanguage.SelectedIndex];
                }

                // The type check skips the write when the bound combo has no DefaultWS selected.
                if (comboBoxDefaultWorkspace.SelectedValue is DefaultWS)
                {
                    Settings.Default.DefaultWS = (int)((DefaultWS)comboBoxDefaultWorkspace.SelectedValue);
                }
            }
            if (_generalTabFastFieldAreaChanged)
            {
                Settings.Default.DisplayFastFieldsForMasterSources = checkBoxMasterSource.Checked;
                Settings.Default.DisplayFastFieldsForNames = checkBoxNameFields.Checked;
                Settings.Default.DisplayFastFieldsForPlaces = checkBoxPlaceFields.Checked;
                Settings.Default.DisplayFastFieldsForDescriptions = checkBoxDescriptions.Checked;
            }
            if (_generalTabSearchAreaChanged)
            {
                Settings.Default.AutoSearchExcludeMemberTrees = checkBoxExcludeMemberTrees.Checked;
                Settings.Default.AutoSearch = checkBoxSearchOnline.Checked;
                Settings.Default.ShowFamilySearchPossibleMatches = checkBoxFamilySearchHints.Checked;
                Settings.Default.ShowSearchHelp = checkBoxShowHelp.Checked;
            }
            if (_generalTabFactDisplayAreaChanged)
            {
                Settings.Default.DisplayFactNotes = checkBoxShowFactNotes.Checked;
                Settings.Default.DisplayFactMedia = checkBoxShowFactMedia.Checked;
            }
            if (_generalTabMergeDefaultChanged)
            {
                Settings.Default.MergeDefault = cbMergeDefault.SelectedIndex;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Like most handlers below, it only marks its area as changed, and only for user edits
        /// made after setup.
        /// </summary>
        private void checkboxAutoUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

	    private void checkBoxLDSSupport_CheckedChanged(object sender, EventArgs e)
	    {
			if (!_UISetup)
		    {
			    _generalTabGeneralAreaChanged = true;
		    }
	    }

        private void checkBoxChangeSpousalRelationshipStatus_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        private void checkBoxCheckForUpdates_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        private void checkBoxWindowsSystemsColors_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        private void checkBoxSecondaryAssertions_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabFactDisplayAreaChanged = true;
            }

        }

        private void checkBoxShowFactMedia_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabFactDisplayAreaChanged = true;
            }
        }

        private void checkBoxShowFactNotes_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabFactDisplayAreaChanged = true;
            }
        }

        private void checkBoxNameFields_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabFastFieldAreaChanged = true;
            }
        }

        private void checkBoxPlaceFields_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabFastFieldAreaChanged = true;
            }
        }

        private void checkBoxDescriptions_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabFastFieldAreaChanged = true;
            }
        }

        private void checkBoxMasterSource_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabFastFieldAreaChanged = true;
            }
        }

        /// <summary>
        /// Turning online search off also disables the exclude member trees box. The box keeps its
        /// checked state, and that state is still saved.
        /// </summary>
        private void checkBoxSearchOnline_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabSearchAreaChanged = true;

                if (checkBoxSearchOnline.Checked)
                {
                    checkBoxExcludeMemberTrees.Enabled = true;
                }
                else
                {
                    checkBoxExcludeMemberTrees.Enabled = false;
                }
            }

        }

        /// <summary>
        /// Opens the folder dialog at the stored project folder when no path is set. The dialog is
        /// shown again until the user picks a folder where Utils.TestFileCreation succeeds, or
        /// cancels.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(dialogFolderBrowse.SelectedPath))
                dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;

            while (dialogFolderBrowse.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    if (Utils.TestFileCreation(dialogFolderBrowse.SelectedPath))
                    {
                        // The choice is stored in Settings.Default and shown in the text box right
                        // away, without waiting for GeneralTabSave.
                        Shared.Settings.Default.ProjectFolder = textBoxProjectDirectory.Text = dialogFolderBrowse.SelectedPath;
                        return; //the return here allows the folder brower to stay open until a valid folder is selected
                    }
                }
                catch (NotSupportedException)
                {
                    // A NotSupportedException from the creation test is reported to the user, and
                    // the loop then offers the dialog again.
                    MessageBox.Show(GlobalStrings.SelectValidDirectory, GlobalStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // After a rejected folder, the dialog reopens at the stored project folder instead
                // of the failed choice.
                dialogFolderBrowse.SelectedPath = Settings.Default.ProjectFolder;

            }
        }

        private void checkBoxLargeFonts_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        private void checkBoxShowHelp_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabSearchAreaChanged = true;
            }
        }

        private void checkBoxAutoBackup_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        private void checkBoxUseCaptions_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        private void checkBoxCropImages_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }        

        private void checkBoxExcludeMemberTrees_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabSearchAreaChanged = true;
            }
        }

        private void checkBoxFamilySearchHints_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabSearchAreaChanged = true;
            }
        }

        private void comboBoxColorScheme_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        private void comboBoxInternetConnection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        /// <summary>
        /// Unlike the other handlers, this writes the selected printer name straight to
        /// Settings.Default. For example, choosing None stores that entry's text.
        /// </summary>
        private void comboPrinterDriver_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                Settings.Default.PublishPrinterDriver = comboPrinterDriver.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Index 0 restores the saved tooltip text and any other index clears it, so the tooltip
        /// appears only for the first choice.
        /// </summary>
        private void cbMergeDefault_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabMergeDefaultChanged = true;
                if (cbMergeDefault.SelectedIndex == 0)
                {
                    toolTip1.SetToolTip(cbMergeDefault, _tooltipText);
                }
                else
                {
                    _tooltipText = toolTip1.GetToolTip(cbMergeDefault);
                    toolTip1.SetToolTip(cbMergeDefault, string.Empty);
                }
            }
        }

        /// <summary>
        /// The restart notice appears only the first time the user picks an LCID that differs from
        /// the one loaded. Going back to the original LCID shows nothing.
        /// </summary>
        private void cbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
                if (!_langMessageShown && _lcid != _lcids[cbLanguage.SelectedIndex])
                {
                    MessageBox.Show(GlobalStrings.ProgramOptionsLanguageChanged, GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    _langMessageShown = true;
                }
            }
        }

        private void checkBoxSyncWeatherBadge_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        /// <summary>
        /// Checking the box while neither Chromium component is installed shows a message and
        /// unchecks it again. That unchecking raises this handler again with Checked false, which
        /// takes the else branch and marks the general area as changed.
        /// </summary>
        private void checkBoxUseChromium_CheckedChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                if (checkBoxUseChromium.Checked && !((Utils.IsCEFInstalled() || Utils.IsCefWinFormInstalled())))
                {
                    MessageBox.Show("Chromium is not installed. FTM should be re-installed with selected Chromium to be able to turn Chromium option ON in preferences.", 
                        GlobalStrings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    checkBoxUseChromium.Checked = false;
                }
                else
                {
                    _generalTabGeneralAreaChanged = true;
                }
            }
        }

        private void comboBoxDefaultWorkspace_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_UISetup)
            {
                _generalTabGeneralAreaChanged = true;
            }
        }

        /// <summary>
        /// Designer-time items are cleared before binding the array, because the DataSource then
        /// supplies the items. The stored value is matched against each entry's Index.
        /// </summary>
        private void InitWorkspaceList(DefaultWS value)
        {
            comboBoxDefaultWorkspace.Items.Clear();
            comboBoxDefaultWorkspace.DataSource = _supportedDefaultWorkspaces;
            comboBoxDefaultWorkspace.ValueMember = "Index";
            comboBoxDefaultWorkspace.DisplayMember = "Caption";
            comboBoxDefaultWorkspace.SelectedValue = value;
            // If no entry matches the stored value, SelectedItem stays null and the People
            // workspace is selected.
            if (comboBoxDefaultWorkspace.SelectedItem == null)
            {
                comboBoxDefaultWorkspace.SelectedValue = DefaultWS.PeopleWS;
            }
        }

        #endregion

        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The presenter is disposed together with the designer components, because it was
            // created for this view through the CreateNew attribute.
            if (disposing)
            {
                if (_presenter != null)
                    _presenter.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(ProgramSettingsGeneralTab));
            groupBox3 = new GroupBox();
            checkBoxFamilySearchHints = new CheckBox();
            checkBoxExcludeMemberTrees = new CheckBox();
            checkBoxShowHelp = new CheckBox();
            checkBoxSearchOnline = new CheckBox();
            groupBox2 = new GroupBox();
            checkBoxDescriptions = new CheckBox();
            checkBoxPlaceFields = new CheckBox();
            checkBoxMasterSource = new CheckBox();
            checkBoxNameFields = new CheckBox();
            groupBox1 = new GroupBox();
            checkBoxUseCaptions = new CheckBox();
            checkBoxChangeSpousalRelationshipStatus = new CheckBox();
            comboBoxDefaultWorkspace = new ComboBox();
            lblDefaultWS = new Label();
            checkBoxUseChromium = new CheckBox();
            checkBoxSyncWeatherBadge = new CheckBox();
            checkBoxAutoCheckForUpdates = new CheckBox();
            label2 = new Label();
            label1 = new Label();
            comboBoxInternetConnection = new ComboBox();
            comboBoxColorScheme = new ComboBox();
            checkBoxCropImages = new CheckBox();
            checkBoxAutoBackup = new CheckBox();
            checkBoxLargeFonts = new CheckBox();
            checkBoxLDSSupport = new CheckBox();
            buttonBrowse = new Button();
            textBoxProjectDirectory = new TextBox();
            labelDefaultProjectDirectory = new Label();
            groupBoxSecondaryAssertions = new GroupBox();
            checkBoxShowFactNotes = new CheckBox();
            checkBoxShowFactMedia = new CheckBox();
            dialogFolderBrowse = new FolderBrowserDialog();
            helpProvider = new HelpProvider();
            lblLanguage = new Label();
            cbLanguage = new ComboBox();
            label3 = new Label();
            comboPrinterDriver = new ComboBox();
            label4 = new Label();
            cbMergeDefault = new ComboBox();
            toolTip1 = new ToolTip(components);
            groupBox3.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox1.SuspendLayout();
            groupBoxSecondaryAssertions.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(checkBoxFamilySearchHints);
            groupBox3.Controls.Add(checkBoxExcludeMemberTrees);
            groupBox3.Controls.Add(checkBoxShowHelp);
            groupBox3.Controls.Add(checkBoxSearchOnline);
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Name = "groupBox3";
            helpProvider.SetShowHelp(groupBox3, (bool)resources.GetObject("groupBox3.ShowHelp"));
            groupBox3.TabStop = false;
            // 
            // checkBoxFamilySearchHints
            // 
            resources.ApplyResources(checkBoxFamilySearchHints, "checkBoxFamilySearchHints");
            checkBoxFamilySearchHints.Name = "checkBoxFamilySearchHints";
            checkBoxFamilySearchHints.UseVisualStyleBackColor = true;
            checkBoxFamilySearchHints.CheckedChanged += new EventHandler(checkBoxFamilySearchHints_CheckedChanged);
            // 
            // checkBoxExcludeMemberTrees
            // 
            resources.ApplyResources(checkBoxExcludeMemberTrees, "checkBoxExcludeMemberTrees");
            checkBoxExcludeMemberTrees.Name = "checkBoxExcludeMemberTrees";
            helpProvider.SetShowHelp(checkBoxExcludeMemberTrees, (bool)resources.GetObject("checkBoxExcludeMemberTrees.ShowHelp"));
            checkBoxExcludeMemberTrees.UseVisualStyleBackColor = true;
            checkBoxExcludeMemberTrees.CheckedChanged += new EventHandler(checkBoxExcludeMemberTrees_CheckedChanged);
            // 
            // checkBoxShowHelp
            // 
            resources.ApplyResources(checkBoxShowHelp, "checkBoxShowHelp");
            checkBoxShowHelp.Name = "checkBoxShowHelp";
            helpProvider.SetShowHelp(checkBoxShowHelp, (bool)resources.GetObject("checkBoxShowHelp.ShowHelp"));
            checkBoxShowHelp.UseVisualStyleBackColor = true;
            checkBoxShowHelp.CheckedChanged += new EventHandler(checkBoxShowHelp_CheckedChanged);
            // 
            // checkBoxSearchOnline
            // 
            resources.ApplyResources(checkBoxSearchOnline, "checkBoxSearchOnline");
            checkBoxSearchOnline.Name = "checkBoxSearchOnline";
            helpProvider.SetShowHelp(checkBoxSearchOnline, (bool)resources.GetObject("checkBoxSearchOnline.ShowHelp"));
            checkBoxSearchOnline.UseVisualStyleBackColor = true;
            checkBoxSearchOnline.CheckedChanged += new EventHandler(checkBoxSearchOnline_CheckedChanged);
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(checkBoxDescriptions);
            groupBox2.Controls.Add(checkBoxPlaceFields);
            groupBox2.Controls.Add(checkBoxMasterSource);
            groupBox2.Controls.Add(checkBoxNameFields);
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Name = "groupBox2";
            helpProvider.SetShowHelp(groupBox2, (bool)resources.GetObject("groupBox2.ShowHelp"));
            groupBox2.TabStop = false;
            // 
            // checkBoxDescriptions
            // 
            resources.ApplyResources(checkBoxDescriptions, "checkBoxDescriptions");
            checkBoxDescriptions.Name = "checkBoxDescriptions";
            helpProvider.SetShowHelp(checkBoxDescriptions, (bool)resources.GetObject("checkBoxDescriptions.ShowHelp"));
            checkBoxDescriptions.UseVisualStyleBackColor = true;
            checkBoxDescriptions.CheckedChanged += new EventHandler(checkBoxDescriptions_CheckedChanged);
            // 
            // checkBoxPlaceFields
            // 
            resources.ApplyResources(checkBoxPlaceFields, "checkBoxPlaceFields");
            checkBoxPlaceFields.Name = "checkBoxPlaceFields";
            helpProvider.SetShowHelp(checkBoxPlaceFields, (bool)resources.GetObject("checkBoxPlaceFields.ShowHelp"));
            checkBoxPlaceFields.UseVisualStyleBackColor = true;
            checkBoxPlaceFields.CheckedChanged += new EventHandler(checkBoxPlaceFields_CheckedChanged);
            // 
            // checkBoxMasterSource
            // 
            resources.ApplyResources(checkBoxMasterSource, "checkBoxMasterSource");
            checkBoxMasterSource.Name = "checkBoxMasterSource";
            helpProvider.SetShowHelp(checkBoxMasterSource, (bool)resources.GetObject("checkBoxMasterSource.ShowHelp"));
            checkBoxMasterSource.UseVisualStyleBackColor = true;
            checkBoxMasterSource.CheckedChanged += new EventHandler(checkBoxMasterSource_CheckedChanged);
            // 
            // checkBoxNameFields
            // 
            resources.ApplyResources(checkBoxNameFields, "checkBoxNameFields");
            checkBoxNameFields.Name = "checkBoxNameFields";
            helpProvider.SetShowHelp(checkBoxNameFields, (bool)resources.GetObject("checkBoxNameFields.ShowHelp"));
            checkBoxNameFields.UseVisualStyleBackColor = true;
            checkBoxNameFields.CheckedChanged += new EventHandler(checkBoxNameFields_CheckedChanged);
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(comboBoxDefaultWorkspace);
            groupBox1.Controls.Add(checkBoxUseCaptions);
            groupBox1.Controls.Add(checkBoxChangeSpousalRelationshipStatus);
            groupBox1.Controls.Add(lblDefaultWS);
            groupBox1.Controls.Add(checkBoxUseChromium);
            groupBox1.Controls.Add(checkBoxSyncWeatherBadge);
            groupBox1.Controls.Add(checkBoxAutoCheckForUpdates);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(comboBoxInternetConnection);
            groupBox1.Controls.Add(comboBoxColorScheme);
            groupBox1.Controls.Add(checkBoxCropImages);
            groupBox1.Controls.Add(checkBoxAutoBackup);
            groupBox1.Controls.Add(checkBoxLargeFonts);
            groupBox1.Controls.Add(checkBoxLDSSupport);
            groupBox1.Controls.Add(buttonBrowse);
            groupBox1.Controls.Add(textBoxProjectDirectory);
            groupBox1.Controls.Add(labelDefaultProjectDirectory);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            helpProvider.SetShowHelp(groupBox1, (bool)resources.GetObject("groupBox1.ShowHelp"));
            groupBox1.TabStop = false;
            // 
            // checkBoxUseCaptions
            // 
            resources.ApplyResources(checkBoxUseCaptions, "checkBoxUseCaptions");
            checkBoxUseCaptions.Name = "checkBoxUseCaptions";
            helpProvider.SetShowHelp(checkBoxUseCaptions, (bool)resources.GetObject("checkBoxUseCaptions.ShowHelp"));
            checkBoxUseCaptions.UseVisualStyleBackColor = true;
            checkBoxUseCaptions.CheckedChanged += new EventHandler(checkBoxUseCaptions_CheckedChanged);
            // 
            // checkBoxChangeSpousalRelationshipStatus
            // 
            resources.ApplyResources(checkBoxChangeSpousalRelationshipStatus, "checkBoxChangeSpousalRelationshipStatus");
            checkBoxChangeSpousalRelationshipStatus.Name = "checkBoxChangeSpousalRelationshipStatus";
            helpProvider.SetShowHelp(checkBoxChangeSpousalRelationshipStatus, (bool)resources.GetObject("checkBoxChangeSpousalRelationshipStatus.ShowHelp"));
            checkBoxChangeSpousalRelationshipStatus.UseVisualStyleBackColor = true;
            checkBoxChangeSpousalRelationshipStatus.CheckedChanged += new EventHandler(checkBoxChangeSpousalRelationshipStatus_CheckedChanged);
            // 
            // comboBoxDefaultWorkspace
            // 
            comboBoxDefaultWorkspace.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxDefaultWorkspace.Items.AddRange(new object[] {
            resources.GetString("comboBoxDefaultWorkspace.Items"),
            resources.GetString("comboBoxDefaultWorkspace.Items1"),
            resources.GetString("comboBoxDefaultWorkspace.Items2"),
            resources.GetString("comboBoxDefaultWorkspace.Items3"),
            resources.GetString("comboBoxDefaultWorkspace.Items4"),
            resources.GetString("comboBoxDefaultWorkspace.Items5"),
            resources.GetString("comboBoxDefaultWorkspace.Items6")});
            resources.ApplyResources(comboBoxDefaultWorkspace, "comboBoxDefaultWorkspace");
            comboBoxDefaultWorkspace.Name = "comboBoxDefaultWorkspace";
            helpProvider.SetShowHelp(comboBoxDefaultWorkspace, (bool)resources.GetObject("comboBoxDefaultWorkspace.ShowHelp"));
            comboBoxDefaultWorkspace.SelectedIndexChanged += new EventHandler(comboBoxDefaultWorkspace_SelectedIndexChanged);
            // 
            // lblDefaultWS
            // 
            resources.ApplyResources(lblDefaultWS, "lblDefaultWS");
            lblDefaultWS.Name = "lblDefaultWS";
            helpProvider.SetShowHelp(lblDefaultWS, (bool)resources.GetObject("lblDefaultWS.ShowHelp"));
            // 
            // checkBoxUseChromium
            // 
            resources.ApplyResources(checkBoxUseChromium, "checkBoxUseChromium");
            checkBoxUseChromium.Name = "checkBoxUseChromium";
            helpProvider.SetShowHelp(checkBoxUseChromium, (bool)resources.GetObject("checkBoxUseChromium.ShowHelp"));
            checkBoxUseChromium.UseVisualStyleBackColor = true;
            checkBoxUseChromium.CheckedChanged += new EventHandler(checkBoxUseChromium_CheckedChanged);
            // 
            // checkBoxSyncWeatherBadge
            // 
            resources.ApplyResources(checkBoxSyncWeatherBadge, "checkBoxSyncWeatherBadge");
            checkBoxSyncWeatherBadge.Name = "checkBoxSyncWeatherBadge";
            checkBoxSyncWeatherBadge.UseVisualStyleBackColor = true;
            checkBoxSyncWeatherBadge.CheckedChanged += new EventHandler(checkBoxSyncWeatherBadge_CheckedChanged);
            // 
            // checkBoxAutoCheckForUpdates
            // 
            resources.ApplyResources(checkBoxAutoCheckForUpdates, "checkBoxAutoCheckForUpdates");
            checkBoxAutoCheckForUpdates.Name = "checkBoxAutoCheckForUpdates";
            helpProvider.SetShowHelp(checkBoxAutoCheckForUpdates, (bool)resources.GetObject("checkBoxAutoCheckForUpdates.ShowHelp"));
            checkBoxAutoCheckForUpdates.UseVisualStyleBackColor = true;
            checkBoxAutoCheckForUpdates.CheckedChanged += new EventHandler(checkboxAutoUpdate_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            helpProvider.SetShowHelp(label2, (bool)resources.GetObject("label2.ShowHelp"));
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            helpProvider.SetShowHelp(label1, (bool)resources.GetObject("label1.ShowHelp"));
            // 
            // comboBoxInternetConnection
            // 
            comboBoxInternetConnection.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxInternetConnection.FormattingEnabled = true;
            comboBoxInternetConnection.Items.AddRange(new object[] {
            resources.GetString("comboBoxInternetConnection.Items"),
            resources.GetString("comboBoxInternetConnection.Items1"),
            resources.GetString("comboBoxInternetConnection.Items2"),
            resources.GetString("comboBoxInternetConnection.Items3"),
            resources.GetString("comboBoxInternetConnection.Items4")});
            resources.ApplyResources(comboBoxInternetConnection, "comboBoxInternetConnection");
            comboBoxInternetConnection.Name = "comboBoxInternetConnection";
            helpProvider.SetShowHelp(comboBoxInternetConnection, (bool)resources.GetObject("comboBoxInternetConnection.ShowHelp"));
            comboBoxInternetConnection.SelectedIndexChanged += new EventHandler(comboBoxInternetConnection_SelectedIndexChanged);
            // 
            // comboBoxColorScheme
            // 
            comboBoxColorScheme.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxColorScheme.FormattingEnabled = true;
            comboBoxColorScheme.Items.AddRange(new object[] {
            resources.GetString("comboBoxColorScheme.Items"),
            resources.GetString("comboBoxColorScheme.Items1"),
            resources.GetString("comboBoxColorScheme.Items2")});
            resources.ApplyResources(comboBoxColorScheme, "comboBoxColorScheme");
            comboBoxColorScheme.Name = "comboBoxColorScheme";
            helpProvider.SetShowHelp(comboBoxColorScheme, (bool)resources.GetObject("comboBoxColorScheme.ShowHelp"));
            comboBoxColorScheme.SelectedIndexChanged += new EventHandler(comboBoxColorScheme_SelectedIndexChanged);
            // 
            // checkBoxCropImages
            // 
            resources.ApplyResources(checkBoxCropImages, "checkBoxCropImages");
            checkBoxCropImages.Name = "checkBoxCropImages";
            helpProvider.SetShowHelp(checkBoxCropImages, (bool)resources.GetObject("checkBoxCropImages.ShowHelp"));
            checkBoxCropImages.UseVisualStyleBackColor = true;
            checkBoxCropImages.CheckedChanged += new EventHandler(checkBoxCropImages_CheckedChanged);
            // 
            // checkBoxAutoBackup
            // 
            resources.ApplyResources(checkBoxAutoBackup, "checkBoxAutoBackup");
            checkBoxAutoBackup.Name = "checkBoxAutoBackup";
            helpProvider.SetShowHelp(checkBoxAutoBackup, (bool)resources.GetObject("checkBoxAutoBackup.ShowHelp"));
            checkBoxAutoBackup.UseVisualStyleBackColor = true;
            checkBoxAutoBackup.CheckedChanged += new EventHandler(checkBoxAutoBackup_CheckedChanged);
            // 
            // checkBoxLargeFonts
            // 
            resources.ApplyResources(checkBoxLargeFonts, "checkBoxLargeFonts");
            checkBoxLargeFonts.Name = "checkBoxLargeFonts";
            helpProvider.SetShowHelp(checkBoxLargeFonts, (bool)resources.GetObject("checkBoxLargeFonts.ShowHelp"));
            checkBoxLargeFonts.UseVisualStyleBackColor = true;
            checkBoxLargeFonts.CheckedChanged += new EventHandler(checkBoxLargeFonts_CheckedChanged);
            // 
            // checkBoxLDSSupport
            // 
            resources.ApplyResources(checkBoxLDSSupport, "checkBoxLDSSupport");
            checkBoxLDSSupport.Name = "checkBoxLDSSupport";
            helpProvider.SetShowHelp(checkBoxLDSSupport, (bool)resources.GetObject("checkBoxLDSSupport.ShowHelp"));
            checkBoxLDSSupport.UseVisualStyleBackColor = true;
            checkBoxLDSSupport.CheckedChanged += new EventHandler(checkBoxLDSSupport_CheckedChanged);
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(buttonBrowse, "buttonBrowse");
            buttonBrowse.Name = "buttonBrowse";
            helpProvider.SetShowHelp(buttonBrowse, (bool)resources.GetObject("buttonBrowse.ShowHelp"));
            buttonBrowse.UseVisualStyleBackColor = true;
            buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
            // 
            // textBoxProjectDirectory
            // 
            resources.ApplyResources(textBoxProjectDirectory, "textBoxProjectDirectory");
            textBoxProjectDirectory.Name = "textBoxProjectDirectory";
            textBoxProjectDirectory.ReadOnly = true;
            helpProvider.SetShowHelp(textBoxProjectDirectory, (bool)resources.GetObject("textBoxProjectDirectory.ShowHelp"));
            // 
            // labelDefaultProjectDirectory
            // 
            resources.ApplyResources(labelDefaultProjectDirectory, "labelDefaultProjectDirectory");
            labelDefaultProjectDirectory.Name = "labelDefaultProjectDirectory";
            helpProvider.SetShowHelp(labelDefaultProjectDirectory, (bool)resources.GetObject("labelDefaultProjectDirectory.ShowHelp"));
            // 
            // groupBoxSecondaryAssertions
            // 
            groupBoxSecondaryAssertions.Controls.Add(checkBoxShowFactNotes);
            groupBoxSecondaryAssertions.Controls.Add(checkBoxShowFactMedia);
            resources.ApplyResources(groupBoxSecondaryAssertions, "groupBoxSecondaryAssertions");
            groupBoxSecondaryAssertions.Name = "groupBoxSecondaryAssertions";
            helpProvider.SetShowHelp(groupBoxSecondaryAssertions, (bool)resources.GetObject("groupBoxSecondaryAssertions.ShowHelp"));
            groupBoxSecondaryAssertions.TabStop = false;
            // 
            // checkBoxShowFactNotes
            // 
            resources.ApplyResources(checkBoxShowFactNotes, "checkBoxShowFactNotes");
            checkBoxShowFactNotes.Name = "checkBoxShowFactNotes";
            helpProvider.SetShowHelp(checkBoxShowFactNotes, (bool)resources.GetObject("checkBoxShowFactNotes.ShowHelp"));
            checkBoxShowFactNotes.UseVisualStyleBackColor = true;
            checkBoxShowFactNotes.CheckedChanged += new EventHandler(checkBoxShowFactNotes_CheckedChanged);
            // 
            // checkBoxShowFactMedia
            // 
            resources.ApplyResources(checkBoxShowFactMedia, "checkBoxShowFactMedia");
            checkBoxShowFactMedia.Name = "checkBoxShowFactMedia";
            helpProvider.SetShowHelp(checkBoxShowFactMedia, (bool)resources.GetObject("checkBoxShowFactMedia.ShowHelp"));
            checkBoxShowFactMedia.UseVisualStyleBackColor = true;
            checkBoxShowFactMedia.CheckedChanged += new EventHandler(checkBoxShowFactMedia_CheckedChanged);
            // 
            // lblLanguage
            // 
            resources.ApplyResources(lblLanguage, "lblLanguage");
            lblLanguage.Name = "lblLanguage";
            helpProvider.SetShowHelp(lblLanguage, (bool)resources.GetObject("lblLanguage.ShowHelp"));
            // 
            // cbLanguage
            // 
            resources.ApplyResources(cbLanguage, "cbLanguage");
            cbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            cbLanguage.FormattingEnabled = true;
            cbLanguage.Name = "cbLanguage";
            helpProvider.SetShowHelp(cbLanguage, (bool)resources.GetObject("cbLanguage.ShowHelp"));
            cbLanguage.SelectedIndexChanged += new EventHandler(cbLanguage_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            helpProvider.SetShowHelp(label3, (bool)resources.GetObject("label3.ShowHelp"));
            // 
            // comboPrinterDriver
            // 
            comboPrinterDriver.DropDownStyle = ComboBoxStyle.DropDownList;
            comboPrinterDriver.FormattingEnabled = true;
            resources.ApplyResources(comboPrinterDriver, "comboPrinterDriver");
            comboPrinterDriver.Name = "comboPrinterDriver";
            helpProvider.SetShowHelp(comboPrinterDriver, (bool)resources.GetObject("comboPrinterDriver.ShowHelp"));
            comboPrinterDriver.SelectedIndexChanged += new EventHandler(comboPrinterDriver_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            helpProvider.SetShowHelp(label4, (bool)resources.GetObject("label4.ShowHelp"));
            // 
            // cbMergeDefault
            // 
            cbMergeDefault.DropDownStyle = ComboBoxStyle.DropDownList;
            cbMergeDefault.FormattingEnabled = true;
            cbMergeDefault.Items.AddRange(new object[] {
            resources.GetString("cbMergeDefault.Items"),
            resources.GetString("cbMergeDefault.Items1")});
            resources.ApplyResources(cbMergeDefault, "cbMergeDefault");
            cbMergeDefault.Name = "cbMergeDefault";
            helpProvider.SetShowHelp(cbMergeDefault, (bool)resources.GetObject("cbMergeDefault.ShowHelp"));
            toolTip1.SetToolTip(cbMergeDefault, resources.GetString("cbMergeDefault.ToolTip"));
            cbMergeDefault.SelectedIndexChanged += new EventHandler(cbMergeDefault_SelectedIndexChanged);
            // 
            // ProgramSettingsGeneralTab
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label4);
            Controls.Add(cbMergeDefault);
            Controls.Add(lblLanguage);
            Controls.Add(comboPrinterDriver);
            Controls.Add(label3);
            Controls.Add(groupBoxSecondaryAssertions);
            Controls.Add(groupBox3);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Controls.Add(cbLanguage);
            helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            helpProvider.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
            Name = "ProgramSettingsGeneralTab";
            helpProvider.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBoxSecondaryAssertions.ResumeLayout(false);
            groupBoxSecondaryAssertions.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        #region Designer fields
        /// <summary>
        /// Control fields created and laid out by InitializeComponent. The setup, save and handler
        /// methods above read and write them directly.
        /// </summary>
        private IContainer components;
        private GroupBox groupBox3;
        private CheckBox checkBoxSearchOnline;
        private GroupBox groupBox2;
        private CheckBox checkBoxPlaceFields;
        private CheckBox checkBoxMasterSource;
        private CheckBox checkBoxNameFields;
        private GroupBox groupBox1;
        private CheckBox checkBoxLDSSupport;
        private Button buttonBrowse;
        private TextBox textBoxProjectDirectory;
        private Label labelDefaultProjectDirectory;
        private GroupBox groupBoxSecondaryAssertions;
        private FolderBrowserDialog dialogFolderBrowse;
        private CheckBox checkBoxShowFactNotes;
        private CheckBox checkBoxShowFactMedia;
        private CheckBox checkBoxLargeFonts;
        private HelpProvider helpProvider;
        private CheckBox checkBoxShowHelp;
        private CheckBox checkBoxAutoBackup;
        private CheckBox checkBoxUseCaptions;
        private CheckBox checkBoxCropImages;
        private CheckBox checkBoxExcludeMemberTrees;
        private ComboBox comboBoxColorScheme;
        private ComboBox comboBoxInternetConnection;
        private Label label1;
        private Label label2;
        private CheckBox checkBoxDescriptions;
        private Label label3;
        private ComboBox comboPrinterDriver;
        private CheckBox checkBoxAutoCheckForUpdates;
        private Label lblLanguage;
        private ComboBox cbLanguage;
        private Label label4;
        private ComboBox cbMergeDefault;
        private ToolTip toolTip1;
        private CheckBox checkBoxFamilySearchHints;
        private CheckBox checkBoxSyncWeatherBadge;
        private CheckBox checkBoxUseChromium;
        private Label lblDefaultWS;
        private ComboBox comboBoxDefaultWorkspace;
        private CheckBox checkBoxChangeSpousalRelationshipStatus;
        #endregion

        /// <summary>
        /// A combo entry that pairs a workspace value with its display text. InitWorkspaceList
        /// names Index and Caption as strings, so renaming either property would silently break the
        /// binding.
        /// </summary>
        private class ComboBoxWorkspaceItem
        {
            public ComboBoxWorkspaceItem(DefaultWS defaultWS, string caption)
            {
                Index = defaultWS;
                Caption = caption;
            }

            /// <summary>
            /// Exposed as SelectedValue once bound, which GeneralTabSave casts back to DefaultWS.
            /// </summary>
            public DefaultWS Index { get; }

            public String Caption { get; }
        }
    }
}
