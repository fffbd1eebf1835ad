/*
 * Hosts the program options dialog as a smart part whose tab pages are the settings tabs. On load
 * it asks the presenter to create and show the tabs, fetches each one and calls its init method.
 * OK calls each tab's save method and collects flags for the areas that changed. It then saves the
 * settings and hands the flags to the presenter to publish. The tab fields are filled only in
 * OnLoad, so the button, key and tab handlers rely on load having run. The TreeVault backup tab
 * also gets a close callback and the owning form handle, and is told when it becomes active or
 * when Cancel is pressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using NetSpell.SpellChecker;
using NetSpell.SpellChecker.Forms;
using FTM.Shared;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    [SmartPart]
    public partial class ProgramSettingsView : UserControl, IProgramSettingsView, ISmartPartInfoProvider
    {
        /// <summary>
        /// Tab references are filled in OnLoad from the presenter. Any of them is null if the
        /// presenter did not create it, which is why most uses below check for null first.
        /// </summary>
        ProgramSettingsGeneralTab _generalTab;
        ProgramSettingsDatesTab _datesTab;
        ProgramSettingsWarningsTab _warningsTab;
        ProgramSettingsReferencesTab _referenceTab;
        ProgramSettingsTreeVaultBackupTab _treeVaultBackupTab;
        /// <summary>
        /// Injected through the Presenter setter before load; OnLoad and buttonOK_Click call into
        /// it.
        /// </summary>
        ProgramSettingsViewPresenter _presenter;

        /// <summary>
        /// When true at load, the last tab is selected. AddTabs shows the TreeVault backup tab
        /// last, so that is the tab that opens.
        /// </summary>
        public bool ActivateTreeVault
        {
            get;
            set;
        }

        /// <summary>
        /// Handle of the hosting form, captured in OnLoad, or IntPtr.Zero when the control has no
        /// form; it is passed to the backup tab as its owner.
        /// </summary>
        private IntPtr CreateAccountWindowHandle { get; set; }

        /// <summary>
        /// Copied into WindowSmartPartInfo.Modal, so the dialog opens modally; nothing shown here
        /// changes it.
        /// </summary>
        bool _isModalWindow = true;

        public ProgramSettingsView()
        {
            InitializeComponent();

            // Matches the workspace key the presenter uses when it shows each tab.
            this.tabWorkspace1.Name = "TabWorkSpaceProgramSettings";
            helpProvider.HelpNamespace = Shared.Utils.GetHelpFilePath();

            // In the starter edition the spell-check button is both disabled and hidden.
            if (InstallerLib.RegistryManager.IsStarterEdition)
            {
                buttonSpellCheck.Enabled = false;
                buttonSpellCheck.Visible = false;
            }
        }

        /// <summary>
        /// Base processing runs first; F1 then opens help for the visible tab and the key is
        /// reported as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool ret = base.ProcessCmdKey(ref msg, keyData);

            if (keyData == Keys.F1)
            {
                buttonHelp_Click(null, null);
                ret = true;
            }
           
            return ret;
        }

        /// <summary>
        /// The place-name warning checkbox is usable only while place authority is checked. When it
        /// is re-enabled, its value is restored from the saved setting rather than from its last
        /// on-screen state.
        /// </summary>
        private void checkBoxUsePlaceAuthority_CheckedChanged(object sender, EventArgs e)
        {
            if (_datesTab.checkBoxUsePlaceAuthority.Checked)
            {
                _warningsTab.checkBoxPlaceNameWarning.Enabled = true;
                _warningsTab.checkBoxPlaceNameWarning.Checked = FTM.Shared.Settings.Default.DisplayUnrecognizedPlaceNameWarning;
            }
            else
            {
                _warningsTab.checkBoxPlaceNameWarning.Enabled = false;
            }
        }

        /// <summary>
        /// [CreateNew] makes ObjectBuilder build a fresh presenter for this view; the setter links
        /// the presenter back to this view.
        /// </summary>
        [CreateNew]
        public ProgramSettingsViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = (IProgramSettingsView)this;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            FTM.Shared.Utils.InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 7, "General.Options");

            // AddTabs must run before the getters, which return only the tabs it created.
            _presenter.AddTabs();
            _generalTab = _presenter.GetGeneralTab();
            _datesTab = _presenter.GetDateTab();
            _warningsTab = _presenter.GetWarningsTab();
            _referenceTab = _presenter.GetReferenceTab();
            _treeVaultBackupTab = _presenter.GetTreeVaultBackupTab();

            if (_generalTab != null)
            {
                _generalTab.GeneralTabInit();
            }

            if (_datesTab != null)
            {
                _datesTab.DateTabInit();
                // Subscribed after DateTabInit, so changes made while that init runs do not reach
                // the handler.
                _datesTab.checkBoxUsePlaceAuthority.CheckedChanged += new EventHandler(checkBoxUsePlaceAuthority_CheckedChanged);
            }

            if (_warningsTab != null)
            {
                _warningsTab.WarningsTabInit();
            }
            if(_referenceTab != null)
            {
                _referenceTab.ReferenceTabInit();
            }

            // Example: without a references tab there are four tabs, so SelectedIndex becomes 3,
            // the backup tab.
            if (ActivateTreeVault)
            {
                //Reset the flag to default, so that it reverts to the normal behavior for reopening.
                ActivateTreeVault = false;

                //Open the last tab if there is any tab
                if (this.tabWorkspace1.TabCount > 0)
                    this.tabWorkspace1.SelectedIndex = this.tabWorkspace1.TabCount - 1;
            }

            CreateAccountWindowHandle = this.FindForm()?.Handle ?? IntPtr.Zero;
            if (_treeVaultBackupTab != null)
            {
                // The callback lets the backup tab close the hosting form; FindForm may return
                // null, in which case the call does nothing.
                _treeVaultBackupTab.CloseParentView = () => this.FindForm()?.Close();
                _treeVaultBackupTab.TrySetOwnerHandle(CreateAccountWindowHandle);
            }
            // Runs last, so Load subscribers see tabs that are already initialized.
            base.OnLoad(e);
        }

        #region ISmartPartInfoProvider Members

        /// <summary>
        /// A request for WindowSmartPartInfo, or for a type it can be assigned to, gets a fixed,
        /// non-resizable dialog configuration. Any other type is created through Activator. Both
        /// paths receive the same title and description.
        /// </summary>
        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            ISmartPartInfo info;
            if (smartPartInfoType.IsAssignableFrom(typeof(WindowSmartPartInfo)))
            {
                WindowSmartPartInfo wspi = new WindowSmartPartInfo();
                wspi.Modal = this._isModalWindow;
                wspi.MinimizeBox = false;
                wspi.MaximizeBox = false;
                wspi.ControlBox = true;
                wspi.Keys["FormBorderStyle"] = FormBorderStyle.FixedDialog;
                // AcceptButton and CancelButton make Enter and Esc trigger OK and Cancel on the
                // hosting form.
                wspi.Keys["AcceptButton"] = this.buttonOK;
                wspi.Keys["CancelButton"] = this.buttonCancel;
                wspi.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
                wspi.Keys["ShowInTaskBar"] = false;
                info = wspi;
            }
            else
            {
                info = Activator.CreateInstance(smartPartInfoType) as ISmartPartInfo;
            }

            info.Description = Shared.GlobalStrings.ProgramOptionsDescription;
            info.Title = Shared.GlobalStrings.ProgramOptionsTitle;
            return info;
        }

        #endregion

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The flags start empty and each tab's save ORs in its own. Example: if only the
            // search area and warnings changed, info ends as SearchInformation | TooltipWarning.
            ProgramSettingsInfoChanged.SettingsChanged info = 0;

            // see what is changed to determine what has to be refreshed
            if (_generalTab != null)
            {
                _generalTab.GeneralTabSave();
                // A change in the general area sets four refresh flags at once.
                if (_generalTab._generalTabGeneralAreaChanged)
                {
                    info |= ProgramSettingsInfoChanged.SettingsChanged.ToolbarAndMenus | ProgramSettingsInfoChanged.SettingsChanged.FactList |
                        ProgramSettingsInfoChanged.SettingsChanged.Reformat | ProgramSettingsInfoChanged.SettingsChanged.DisplayFactText;
                }
                 
                if(_generalTab._generalTabFactDisplayAreaChanged)
                {
                    info |= ProgramSettingsInfoChanged.SettingsChanged.Refresh;
                }
                if (_generalTab._generalTabSearchAreaChanged)
                {
                    info |= ProgramSettingsInfoChanged.SettingsChanged.SearchInformation;
                }
                if (_generalTab._generalTabFastFieldAreaChanged)
                {
                    info |= ProgramSettingsInfoChanged.SettingsChanged.FFShortcut;
                }
            }

            if (_datesTab != null)
            {
                _datesTab.DateTabSave();
                if (_datesTab._NameOptionsAreaChanged)
                {
                    info |= ProgramSettingsInfoChanged.SettingsChanged.NameOptions;
                }
                if (_datesTab._placesAreaChanged)
                {
                    info |= ProgramSettingsInfoChanged.SettingsChanged.PlaceList;
                }
                // A home-country change adds no flag; the presenter updates place formatting and
                // raises GlobalRefresh at once.
                if (_datesTab._placeAreaHomeCountryChanged)
                {
                    _presenter.PlaceNameFormatChanged();
                }
            }

            if (_warningsTab != null)
            {
                _warningsTab.WarningsTabSave();
                if (_warningsTab._warningsAreaChanged)
                    info |= ProgramSettingsInfoChanged.SettingsChanged.TooltipWarning;
            }

            if (_referenceTab != null)
            {
                _referenceTab.ReferencesTabSave();
                if(_referenceTab._refNumberAreaChanged)
                {
                    info |= ProgramSettingsInfoChanged.SettingsChanged.ReferenceNumber;
                }
            }
            
            // don't forget to save it, not all the tabs have been saved.
            FTM.Shared.Settings.Default.Save();

            // let everyone know what changes have been done to the settings
            _presenter.ProgramSettingsChangedMessage(info);
        }

        /// <summary>
        /// The help topic follows the first visible tab, checked in the order general, dates,
        /// warnings, references. When the backup tab is showing, no help opens.
        /// </summary>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            if (_generalTab.Visible)
                FTM.Shared.HelpUtility.ShowHelp(helpProvider.HelpNamespace, HelpNavigator.Topic, @"z_CS_Help\options_general.htm");
            else if (_datesTab.Visible)
                FTM.Shared.HelpUtility.ShowHelp(helpProvider.HelpNamespace, HelpNavigator.Topic, @"z_CS_Help\options__date.htm");
            else if (_warningsTab.Visible)
               FTM.Shared.HelpUtility.ShowHelp(helpProvider.HelpNamespace, HelpNavigator.Topic, @"z_CS_Help\options__warnings.htm");
            else if (_referenceTab != null && _referenceTab.Visible)
                FTM.Shared.HelpUtility.ShowHelp(helpProvider.HelpNamespace, HelpNavigator.Topic, @"z_CS_Help\options__references.htm");
        }

        /// <summary>
        /// Opens the spell-checker options with the dictionary folder "dic" next to the executable.
        /// Any exception, such as missing dictionaries, is reported in a message box.
        /// </summary>
        private void buttonSpellCheck_Click(object sender, EventArgs e)
        {
            try
            {
                Spelling s = new Spelling();
                s.Dictionary.DictionaryFile = FTM.Shared.GlobalStrings.SpellCheckDictionaryName;
                // assumes that the executable path has at least 1 backslash
                string p = Application.ExecutablePath.Substring(0, Application.ExecutablePath.LastIndexOf('\\'));
                s.Dictionary.DictionaryFolder = p + "\\dic";
                // The form receives the speller by ref and is shown only while it reports Enabled.
                using (OptionForm f = new OptionForm(ref s))
                {
                    if (f.Enabled)
                    {
                        f.ShowDialog();
                    }
                }
                s.Dispose();
            }
            catch (Exception)
            {
                MessageBox.Show(FTM.Shared.GlobalStrings.SpellCheckDictionariesNotFound, FTM.Shared.GlobalStrings.SpellChecker);
            }

        }

        /// <summary>
        /// The backup tab is recognized when it is the first control on the selected page. Spell
        /// check is hidden there and shown on every other tab. TabActivated runs each time the
        /// backup tab is selected.
        /// </summary>
        private void tabWorkspace1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_treeVaultBackupTab == null || tabWorkspace1.SelectedTab == null) return;
            
            if(tabWorkspace1.SelectedTab.Controls?.Count > 0 && tabWorkspace1.SelectedTab.Controls[0]== _treeVaultBackupTab)
            {
                //Disable the SpellCheck button for Backups tab
                buttonSpellCheck.Enabled = false;
                buttonSpellCheck.Visible = false;
                //Activate the backup tab
                _treeVaultBackupTab.TabActivated(); 
            }
            else
            {
                buttonSpellCheck.Enabled = true;
                buttonSpellCheck.Visible = true;
            }
        }

        /// <summary>
        /// The button's DialogResult closes the form; this handler only cancels work in progress on
        /// the backup tab.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _treeVaultBackupTab?.CancelOperations();
        }

        /// <summary>
        /// Disposes the backup tab before the control itself.
        /// </summary>
        public new void Dispose()
        {
            _treeVaultBackupTab?.Dispose();
            base.Dispose();
        }
    }
}
