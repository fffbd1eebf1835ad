/*
 * Lets the user build a list of persons, shows their names in a list box and hands that list back
 * through SelectedPersons. The constructor can seed the list. The Select button opens a
 * PeopleFilterDialog, which is created through the WorkItem when first needed and pre-loaded with
 * the current person IDs; on OK the chosen IDs are looked up and replace the list.
 * PopulatePersonList always rebuilds filterList and the list box together, so both keep the same
 * order. Cancel empties filterList, and closing the form removes the filter dialog from the
 * WorkItem and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data;
using FTM.Shared;
using FTM.UI.Common.PeopleCollection.Views;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Collections;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using TableIDMask = FTM.Data.DB.TableIDMask;

namespace FTM.UI.Common {
    [System.ComponentModel.ToolboxItem(false)]
    public class DeleteSelectedPersonsDialog : System.Windows.Forms.Form {

        IDataService dataService;
        WorkItem workItem;
        /// <summary>
        /// Created by SetToThesePersons or lazily by OpenSelectPeople, and registered in workItem
        /// until OnClosed removes and disposes it.
        /// </summary>
        PeopleFilterDialog peopleFilterDialog;
        /// <summary>
        /// Persons currently listed, in list box order; null when the list is empty, and emptied
        /// but not nulled by Cancel.
        /// </summary>
        List<IPerson> filterList;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Label labelIncludedIndividuals;
        private System.Windows.Forms.ListBox listSelected;
        private System.Windows.Forms.HelpProvider helpProvider;

        /// <summary>
        /// Parameterless constructor used by the public constructor; it does not call
        /// InitializeComponent itself.
        /// </summary>
        protected DeleteSelectedPersonsDialog() {
        }

        public DeleteSelectedPersonsDialog(IDataService dataService, WorkItem workItem, IList<IPerson> selectedPersons)
            : this() {
            this.dataService = dataService;
            this.workItem = workItem;
            // Must run before helpProvider is used on the next line, since InitializeComponent
            // creates it.
            InitializeComponent();
            this.helpProvider.HelpNamespace = Utils.GetHelpFilePath();
            if (selectedPersons != null) {
                SetToThesePersons(selectedPersons);
            }
        }

        /// <summary>
        /// Clears both the list box and filterList first, so a null or empty argument leaves
        /// filterList null and the box empty.
        /// </summary>
        public void PopulatePersonList(IList<IPerson> persons) {
            listSelected.Items.Clear();
            filterList = null;
            if (persons != null && persons.Count > 0) {
                filterList = new List<IPerson>(persons.Count);
                foreach (IPerson person in persons) {
                    filterList.Add(person);
                    listSelected.Items.Add(person.Name.ToString());
                }
            }
        }

        /// <summary>
        /// A null or empty argument changes nothing, keeping any list and filter dialog already
        /// built.
        /// </summary>
        public void SetToThesePersons(IList<IPerson> persons) {
            if (persons != null && persons.Count > 0) {
                PopulatePersonList(persons);
                this.peopleFilterDialog = InitializePeopleFilterDialog(persons);
            }
        }

        /// <summary>
        /// Adds one dynamic filter item whose JSON definition and SQL text are built around the
        /// single person ID.
        /// </summary>
        private void AddFilterForPersonID(FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem filter, PersonID iD) {
            filter.AddItem(new FTM.UI.Common.PeopleCollection.DynamicFilterItemVM(
              this.dataService,
              -1,
              "{\"SchemaVersion\": \"1.0\", " +
                "\"Platform\": \"Win\"," +
                "\"PersonID\":" + iD.ToString() + "," +
                "\"Type\": 1}",
              "SELECT " + iD.ToString() + " AS ID",
              0,
              0,
              1 == 1,
              0,
              (TableIDMask)0,  // Mask
              -1
          ));
        }

        PeopleFilterDialog InitializePeopleFilterDialog(IList<IPerson> initialPersons) {
            // AddNew registers the dialog in the WorkItem's items, which is why OnClosed must
            // remove it.
            PeopleFilterDialog pfd = this.workItem.Items.AddNew<PeopleFilterDialog>();
            List<int> selectedItemIds = new List<int>();
            FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem viewModel = new FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem("Untitled", new List<int>(), 0);

            if (initialPersons != null) {
                foreach (IPerson person in initialPersons) {
                    selectedItemIds.Add((int)person.ID);
                    AddFilterForPersonID(viewModel, person.ID);
                }
            }

            // Uses LastNameFirstH when any of the AKA, title or married-name options is on,
            // otherwise LastNameFirst.
            var sortOption = Settings.Default.NameOptionsUseAKA || Settings.Default.NameOptionsUseTitle || Settings.Default.NameOptionsUseMarriedName
                                 ? FtmPersonSortOrder.LastNameFirstH
                                 : FtmPersonSortOrder.LastNameFirst;

            var sortMgr = (FtmPersonManager)this.dataService.People;
            var sortAliveTask = sortMgr.GetSortedBySortOrder(sortOption, FtmSortDirection.Ascending, PersonFormatInfo.Default);
            var sortNotLivingTask = sortMgr.GetSortedBySortOrder(sortOption, FtmSortDirection.Ascending, PersonFormatInfo.Default);

            pfd.SetPersonListTask(sortAliveTask, sortNotLivingTask);
            // The same list object becomes both the dialog's FilterList and the view model's
            // FilteredList.
            pfd.FilterList = selectedItemIds;
            viewModel.FilteredList = selectedItemIds;
            pfd.ViewModel = viewModel;
            pfd.DataManager = this.dataService;
            return pfd;
        }

        void btnSelect_Click(object sender, System.EventArgs e) {
            OpenSelectPeople();
        }

        void OpenSelectPeople() {
            // Without a seeded dialog, one is built with no preselected persons.
            if (this.peopleFilterDialog == null) {
                this.peopleFilterDialog = InitializePeopleFilterDialog(null);
            }
            else {
                if (this.filterList != null && filterList.Count > 0) {
                    // The dialog's IDs are rebuilt from filterList only when the dialog has no
                    // list or its count differs from filterList's.
                    if (this.peopleFilterDialog.FilterList == null || this.peopleFilterDialog.FilterList.Count != filterList.Count) {
                        this.peopleFilterDialog.FilterList = filterList.ConvertAll(iPers => (int)iPers.ID);
                    }
                }
            }

            if (this.peopleFilterDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
                var presMgr = (FtmPersonManager)this.dataService.People;
                // Each chosen ID is looked up through the person manager, and the results replace
                // the list and filterList.
                PopulatePersonList(
                    this.peopleFilterDialog.FilterList.ToList().ConvertAll(id => presMgr.Get(id)));
            }
        }

        public IList<IPerson> SelectedPersons() {
            // Returns the live list, not a copy: null if nothing was chosen, empty after Cancel.
            return filterList;
        }

        void buttonOK_Click(object sender, System.EventArgs e) {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        void buttonCancel_Click(object sender, System.EventArgs e) {
            if (filterList != null) {
                // Emptying the list means a caller reading SelectedPersons after Cancel finds no
                // persons.
                filterList.Clear();
            }
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        protected override void OnClosed(System.EventArgs e) {
            if (this.workItem != null) {
                // Nulling the field after disposal keeps a later OpenSelectPeople from reusing the
                // disposed dialog.
                if (this.peopleFilterDialog != null) {
                    this.workItem.Items.Remove(this.peopleFilterDialog);
                    this.peopleFilterDialog.Dispose();
                    this.peopleFilterDialog = null;
                }
            }
            base.OnClosed(e);
        }

        void buttonHelp_Click(object sender, System.EventArgs e) {
            HelpUtility.ShowHelp(this.helpProvider.HelpNamespace, this.helpProvider.GetHelpNavigator(this), this.helpProvider.GetHelpKeyword(this));
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteSelectedPersonsDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.btnSelect = new System.Windows.Forms.Button();
            this.labelIncludedIndividuals = new System.Windows.Forms.Label();
            this.listSelected = new System.Windows.Forms.ListBox();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.helpProvider.SetHelpKeyword(this.buttonOK, resources.GetString("buttonOK.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonOK, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonOK.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonOK, resources.GetString("buttonOK.HelpString"));
            this.buttonOK.Name = "buttonOK";
            this.helpProvider.SetShowHelp(this.buttonOK, ((bool)(resources.GetObject("buttonOK.ShowHelp"))));
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpProvider.SetHelpKeyword(this.buttonCancel, resources.GetString("buttonCancel.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonCancel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonCancel.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonCancel, resources.GetString("buttonCancel.HelpString"));
            this.buttonCancel.Name = "buttonCancel";
            this.helpProvider.SetShowHelp(this.buttonCancel, ((bool)(resources.GetObject("buttonCancel.ShowHelp"))));
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.helpProvider.SetHelpKeyword(this.buttonHelp, resources.GetString("buttonHelp.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonHelp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonHelp.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonHelp, resources.GetString("buttonHelp.HelpString"));
            this.buttonHelp.Name = "buttonHelp";
            this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // btnSelect
            // 
            resources.ApplyResources(this.btnSelect, "btnSelect");
            this.helpProvider.SetHelpKeyword(this.btnSelect, resources.GetString("btnSelect.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.btnSelect, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnSelect.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.btnSelect, resources.GetString("btnSelect.HelpString"));
            this.btnSelect.Name = "btnSelect";
            this.helpProvider.SetShowHelp(this.btnSelect, ((bool)(resources.GetObject("btnSelect.ShowHelp"))));
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // labelIncludedIndividuals
            // 
            resources.ApplyResources(this.labelIncludedIndividuals, "labelIncludedIndividuals");
            this.helpProvider.SetHelpKeyword(this.labelIncludedIndividuals, resources.GetString("labelIncludedIndividuals.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelIncludedIndividuals, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelIncludedIndividuals.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelIncludedIndividuals, resources.GetString("labelIncludedIndividuals.HelpString"));
            this.labelIncludedIndividuals.Name = "labelIncludedIndividuals";
            this.helpProvider.SetShowHelp(this.labelIncludedIndividuals, ((bool)(resources.GetObject("labelIncludedIndividuals.ShowHelp"))));
            // 
            // listSelected
            // 
            resources.ApplyResources(this.listSelected, "listSelected");
            this.listSelected.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.listSelected, resources.GetString("listSelected.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.listSelected, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("listSelected.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.listSelected, resources.GetString("listSelected.HelpString"));
            this.listSelected.Name = "listSelected";
            this.helpProvider.SetShowHelp(this.listSelected, ((bool)(resources.GetObject("listSelected.ShowHelp"))));
            // 
            // helpProvider
            // 
            resources.ApplyResources(this.helpProvider, "helpProvider");
            // 
            // DeleteSelectedPersonsDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.labelIncludedIndividuals);
            this.Controls.Add(this.listSelected);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteSelectedPersonsDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
