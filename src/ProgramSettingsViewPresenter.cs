/*
 * Creates the options dialog's tab smart parts in the WorkItem, shows them in the named tab
 * workspace and hands them to the view. Tabs are created once and reused if AddTabs runs again.
 * The references tab is created only when an IDataService is registered. The presenter also
 * publishes two global events: one for the settings-change flags collected by the view, and a
 * refresh after the home country changes.
 */
using System;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;

using MyFamily.Shared.Interfaces;

using FTM.Shared;
using Microsoft.Practices.CompositeUI.Collections;

namespace FTM.UI.Common
{
    public class ProgramSettingsViewPresenter : Presenter<IProgramSettingsView>
    {
        ProgramSettingsGeneralTab _generalTab;
        ProgramSettingsDatesTab _dateTab;
        ProgramSettingsWarningsTab _warningsTab;
        ProgramSettingsReferencesTab _referenceTab;
        ProgramSettingsTreeVaultBackupTab _treeVaultBackupTab;

        /// <summary>
        /// Global event broker topic; subscribers receive flags that tell them what to refresh.
        /// </summary>
        [EventPublication("ProgramSettingsChanged", PublicationScope.Global)]
        public event EventHandler<Shared.EventArgs<ProgramSettingsInfoChanged.SettingsChanged>> ProgramSettingsChanged;

        /// <summary>
        /// Raised only by PlaceNameFormatChanged.
        /// </summary>
        [EventPublication("GlobalRefresh", PublicationScope.Global)]
       public event EventHandler<System.EventArgs> GlobalRefresh; 

        internal void AddTabs()
        {
            // When no data service is registered this is null and the references tab is skipped.
            IDataService dataAccess = this.WorkItem.Services.Get<IDataService>();

            // The null checks keep the tabs from being created twice, although Show is still
            // called for every tab on each call.
            if(_generalTab ==null)
            {
                _generalTab = this.WorkItem.Items.AddNew<ProgramSettingsGeneralTab>();
            }

            if (_dateTab == null)
            {
                _dateTab = this.WorkItem.Items.AddNew<ProgramSettingsDatesTab>();
            }

            if (_warningsTab == null)
            {
                _warningsTab = this.WorkItem.Items.AddNew<ProgramSettingsWarningsTab>();
            }

            if (dataAccess != null)
            {
                if(_referenceTab == null)
                {
                    _referenceTab = this.WorkItem.Items.AddNew<ProgramSettingsReferencesTab>();
                }
            }

            if (_treeVaultBackupTab == null)
            {
                _treeVaultBackupTab = this.WorkItem.Items.AddNew<ProgramSettingsTreeVaultBackupTab>();
            }

            // The order of the Show calls sets the tab order: general, date, warnings,
            // references, then the TreeVault backup tab last (ActivateTreeVault opens the last tab).
            WorkItem.Workspaces["TabWorkSpaceProgramSettings"].Show(_generalTab);
            WorkItem.Workspaces["TabWorkSpaceProgramSettings"].Show(_dateTab);
            WorkItem.Workspaces["TabWorkSpaceProgramSettings"].Show(_warningsTab);
            
            if (_referenceTab != null)
            {
                WorkItem.Workspaces["TabWorkSpaceProgramSettings"].Show(_referenceTab);
            }

            WorkItem.Workspaces["TabWorkSpaceProgramSettings"].Show(_treeVaultBackupTab);

        }

        /// <summary>
        /// Each getter returns the tab AddTabs created, or null before AddTabs has run.
        /// </summary>
        internal ProgramSettingsGeneralTab GetGeneralTab()
        {
            if (_generalTab != null)
            {
                return _generalTab;
            }

            return null;
        }

        internal ProgramSettingsDatesTab GetDateTab()
        {
            if (_dateTab != null)
            {
                return _dateTab;
            }
            return null;
        }

        internal ProgramSettingsWarningsTab GetWarningsTab()
        {
            if (_warningsTab != null)
            {
                return _warningsTab;
            }

            return null;
        }

        internal ProgramSettingsReferencesTab GetReferenceTab()
        {
            if(_referenceTab != null)
            {
                return _referenceTab;
            }

            return null;
        }

        internal ProgramSettingsTreeVaultBackupTab GetTreeVaultBackupTab()
        {
            if (_treeVaultBackupTab != null)
            {
                return _treeVaultBackupTab;
            }

            return null;
        }

        /// <summary>
        /// Entry point the view uses after saving.
        /// </summary>
        internal void ProgramSettingsChangedMessage(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            OnProgramSettingsChanged(info);
        }


        protected virtual void OnProgramSettingsChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            // Raising is skipped when there are no subscribers.
            if (this.ProgramSettingsChanged != null)
            {
                this.ProgramSettingsChanged(this, new Shared.EventArgs<ProgramSettingsInfoChanged.SettingsChanged>(info));
            }

        }


        internal void PlaceNameFormatChanged()
        {
            // a new HomeCountry has been specified
            MyFamily.Shared.PlaceAuthority.HomeCountry = MyFamily.Shared.PlaceNameFormatInfo.HomeCountry = FTM.Shared.Settings.Default.ExcludedCountry;

            if (this.GlobalRefresh != null)
            {
                this.GlobalRefresh(this, new System.EventArgs());
            }
        }

    }
}
