namespace FTM.UI.Common
{
    partial class MediaLinkToPersonPlaceDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaLinkToPersonPlaceDialog));
            this.rbtnLinkPerson = new System.Windows.Forms.RadioButton();
            this.rbtnLinkPlace = new System.Windows.Forms.RadioButton();
            this.lstPeople = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colBirthDate = new System.Windows.Forms.ColumnHeader();
            this.btnFindPrev = new System.Windows.Forms.Button();
            this.btnFindNext = new System.Windows.Forms.Button();
            this.txtFind = new System.Windows.Forms.TextBox();
            this.lblFind = new System.Windows.Forms.Label();
            this.rbtnLinkOnly = new System.Windows.Forms.RadioButton();
            this.rbtnLinkFact = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.panelPersonPlace = new System.Windows.Forms.Panel();
            this.lstPlaces = new System.Windows.Forms.ListView();
            this.colPlace = new System.Windows.Forms.ColumnHeader();
            this.panelFactSource = new System.Windows.Forms.Panel();
            this.lstPersons = new System.Windows.Forms.ListView();
            this.pcolName = new System.Windows.Forms.ColumnHeader();
            this.pcolBirthDate = new System.Windows.Forms.ColumnHeader();
            this.btn_Family = new System.Windows.Forms.Button();
            this.btn_Exclude = new System.Windows.Forms.Button();
            this.btn_Include = new System.Windows.Forms.Button();
            this.lstFacts = new System.Windows.Forms.ListView();
            this.colFact = new System.Windows.Forms.ColumnHeader();
            this.colDate = new System.Windows.Forms.ColumnHeader();
            this.panelLinktype = new System.Windows.Forms.Panel();
            this.panelDivider = new System.Windows.Forms.Panel();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.panelPersonPlace.SuspendLayout();
            this.panelFactSource.SuspendLayout();
            this.panelLinktype.SuspendLayout();
            this.SuspendLayout();
            // 
            // rbtnLinkPerson
            // 
            resources.ApplyResources(this.rbtnLinkPerson, "rbtnLinkPerson");
            this.rbtnLinkPerson.Checked = true;
            this.rbtnLinkPerson.Name = "rbtnLinkPerson";
            this.helpProvider.SetShowHelp(this.rbtnLinkPerson, ((bool)(resources.GetObject("rbtnLinkPerson.ShowHelp"))));
            this.rbtnLinkPerson.TabStop = true;
            this.rbtnLinkPerson.UseVisualStyleBackColor = true;
            this.rbtnLinkPerson.CheckedChanged += new System.EventHandler(this.rbtnLinkPerson_CheckedChanged);
            // 
            // rbtnLinkPlace
            // 
            resources.ApplyResources(this.rbtnLinkPlace, "rbtnLinkPlace");
            this.rbtnLinkPlace.Name = "rbtnLinkPlace";
            this.helpProvider.SetShowHelp(this.rbtnLinkPlace, ((bool)(resources.GetObject("rbtnLinkPlace.ShowHelp"))));
            this.rbtnLinkPlace.UseVisualStyleBackColor = true;
            this.rbtnLinkPlace.CheckedChanged += new System.EventHandler(this.rbtnLinkPlace_CheckedChanged);
            // 
            // lstPeople
            // 
            resources.ApplyResources(this.lstPeople, "lstPeople");
            this.lstPeople.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colBirthDate});
            this.lstPeople.FullRowSelect = true;
            this.lstPeople.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstPeople.HideSelection = false;
            this.lstPeople.MultiSelect = false;
            this.lstPeople.Name = "lstPeople";
            this.helpProvider.SetShowHelp(this.lstPeople, ((bool)(resources.GetObject("lstPeople.ShowHelp"))));
            this.lstPeople.UseCompatibleStateImageBehavior = false;
            this.lstPeople.View = System.Windows.Forms.View.Details;
            this.lstPeople.VirtualMode = true;
            this.lstPeople.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lstPeople_RetrieveVirtualItem);
            this.lstPeople.SelectedIndexChanged += new System.EventHandler(this.lstPeople_SelectedIndexChanged);
            this.lstPeople.DoubleClick += new System.EventHandler(this.lstPeople_DoubleClick);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            // 
            // colBirthDate
            // 
            resources.ApplyResources(this.colBirthDate, "colBirthDate");
            // 
            // btnFindPrev
            // 
            resources.ApplyResources(this.btnFindPrev, "btnFindPrev");
            this.btnFindPrev.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.btnFindPrev.Name = "btnFindPrev";
            this.helpProvider.SetShowHelp(this.btnFindPrev, ((bool)(resources.GetObject("btnFindPrev.ShowHelp"))));
            this.btnFindPrev.UseVisualStyleBackColor = true;
            this.btnFindPrev.Click += new System.EventHandler(this.btnFindPrev_Click);
            // 
            // btnFindNext
            // 
            resources.ApplyResources(this.btnFindNext, "btnFindNext");
            this.btnFindNext.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.btnFindNext.Name = "btnFindNext";
            this.helpProvider.SetShowHelp(this.btnFindNext, ((bool)(resources.GetObject("btnFindNext.ShowHelp"))));
            this.btnFindNext.UseVisualStyleBackColor = true;
            this.btnFindNext.Click += new System.EventHandler(this.btnFindNext_Click);
            // 
            // txtFind
            // 
            resources.ApplyResources(this.txtFind, "txtFind");
            this.txtFind.Name = "txtFind";
            this.helpProvider.SetShowHelp(this.txtFind, ((bool)(resources.GetObject("txtFind.ShowHelp"))));
            this.txtFind.TextChanged += new System.EventHandler(this.txtFind_TextChanged);
            this.txtFind.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFind_KeyDown);
            // 
            // lblFind
            // 
            resources.ApplyResources(this.lblFind, "lblFind");
            this.lblFind.Name = "lblFind";
            this.helpProvider.SetShowHelp(this.lblFind, ((bool)(resources.GetObject("lblFind.ShowHelp"))));
            // 
            // rbtnLinkOnly
            // 
            resources.ApplyResources(this.rbtnLinkOnly, "rbtnLinkOnly");
            this.rbtnLinkOnly.Checked = true;
            this.rbtnLinkOnly.Name = "rbtnLinkOnly";
            this.helpProvider.SetShowHelp(this.rbtnLinkOnly, ((bool)(resources.GetObject("rbtnLinkOnly.ShowHelp"))));
            this.rbtnLinkOnly.TabStop = true;
            this.rbtnLinkOnly.UseVisualStyleBackColor = true;
            this.rbtnLinkOnly.CheckedChanged += new System.EventHandler(this.rbtnLinkPersonOnly_CheckedChanged);
            // 
            // rbtnLinkFact
            // 
            resources.ApplyResources(this.rbtnLinkFact, "rbtnLinkFact");
            this.rbtnLinkFact.Name = "rbtnLinkFact";
            this.helpProvider.SetShowHelp(this.rbtnLinkFact, ((bool)(resources.GetObject("rbtnLinkFact.ShowHelp"))));
            this.rbtnLinkFact.UseVisualStyleBackColor = true;
            this.rbtnLinkFact.CheckedChanged += new System.EventHandler(this.rbtnLinkPersonFact_CheckedChanged);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.helpProvider.SetShowHelp(this.btnOK, ((bool)(resources.GetObject("btnOK.ShowHelp"))));
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.helpProvider.SetShowHelp(this.btnCancel, ((bool)(resources.GetObject("btnCancel.ShowHelp"))));
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.helpProvider.SetShowHelp(this.btnHelp, ((bool)(resources.GetObject("btnHelp.ShowHelp"))));
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // panelPersonPlace
            // 
            resources.ApplyResources(this.panelPersonPlace, "panelPersonPlace");
            this.panelPersonPlace.Controls.Add(this.lblFind);
            this.panelPersonPlace.Controls.Add(this.txtFind);
            this.panelPersonPlace.Controls.Add(this.btnFindNext);
            this.panelPersonPlace.Controls.Add(this.btnFindPrev);
            this.panelPersonPlace.Controls.Add(this.lstPlaces);
            this.panelPersonPlace.Controls.Add(this.lstPeople);
            this.panelPersonPlace.Name = "panelPersonPlace";
            this.helpProvider.SetShowHelp(this.panelPersonPlace, ((bool)(resources.GetObject("panelPersonPlace.ShowHelp"))));
            // 
            // lstPlaces
            // 
            resources.ApplyResources(this.lstPlaces, "lstPlaces");
            this.lstPlaces.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colPlace});
            this.lstPlaces.FullRowSelect = true;
            this.lstPlaces.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstPlaces.HideSelection = false;
            this.lstPlaces.MultiSelect = false;
            this.lstPlaces.Name = "lstPlaces";
            this.helpProvider.SetShowHelp(this.lstPlaces, ((bool)(resources.GetObject("lstPlaces.ShowHelp"))));
            this.lstPlaces.ShowItemToolTips = true;
            this.lstPlaces.UseCompatibleStateImageBehavior = false;
            this.lstPlaces.View = System.Windows.Forms.View.Details;
            this.lstPlaces.VirtualMode = true;
            this.lstPlaces.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lstPlaces_RetrieveVirtualItem);
            this.lstPlaces.SelectedIndexChanged += new System.EventHandler(this.lstPlaces_SelectedIndexChanged);
            // 
            // colPlace
            // 
            resources.ApplyResources(this.colPlace, "colPlace");
            // 
            // panelFactSource
            // 
            resources.ApplyResources(this.panelFactSource, "panelFactSource");
            this.panelFactSource.Controls.Add(this.lstPersons);
            this.panelFactSource.Controls.Add(this.btn_Family);
            this.panelFactSource.Controls.Add(this.btn_Exclude);
            this.panelFactSource.Controls.Add(this.btn_Include);
            this.panelFactSource.Controls.Add(this.lstFacts);
            this.panelFactSource.Controls.Add(this.rbtnLinkOnly);
            this.panelFactSource.Controls.Add(this.rbtnLinkFact);
            this.panelFactSource.Name = "panelFactSource";
            this.helpProvider.SetShowHelp(this.panelFactSource, ((bool)(resources.GetObject("panelFactSource.ShowHelp"))));
            // 
            // lstPersons
            // 
            resources.ApplyResources(this.lstPersons, "lstPersons");
            this.lstPersons.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.pcolName,
            this.pcolBirthDate});
            this.lstPersons.FullRowSelect = true;
            this.lstPersons.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstPersons.HideSelection = false;
            this.lstPersons.MultiSelect = false;
            this.lstPersons.Name = "lstPersons";
            this.helpProvider.SetShowHelp(this.lstPersons, ((bool)(resources.GetObject("lstPersons.ShowHelp"))));
            this.lstPersons.ShowItemToolTips = true;
            this.lstPersons.UseCompatibleStateImageBehavior = false;
            this.lstPersons.View = System.Windows.Forms.View.Details;
            this.lstPersons.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lstPersons_ColumnWidthChanged);
            this.lstPersons.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.lstPersons_ColumnWidthChanging);
            // 
            // pcolName
            // 
            resources.ApplyResources(this.pcolName, "pcolName");
            // 
            // pcolBirthDate
            // 
            resources.ApplyResources(this.pcolBirthDate, "pcolBirthDate");
            // 
            // btn_Family
            // 
            resources.ApplyResources(this.btn_Family, "btn_Family");
            this.btn_Family.Name = "btn_Family";
            this.btn_Family.UseVisualStyleBackColor = true;
            this.btn_Family.Click += new System.EventHandler(this.btn_Family_Click);
            // 
            // btn_Exclude
            // 
            resources.ApplyResources(this.btn_Exclude, "btn_Exclude");
            this.btn_Exclude.Name = "btn_Exclude";
            this.btn_Exclude.UseVisualStyleBackColor = true;
            this.btn_Exclude.Click += new System.EventHandler(this.btn_Exclude_Click);
            // 
            // btn_Include
            // 
            resources.ApplyResources(this.btn_Include, "btn_Include");
            this.btn_Include.Name = "btn_Include";
            this.btn_Include.UseVisualStyleBackColor = true;
            this.btn_Include.Click += new System.EventHandler(this.btn_Include_Click);
            // 
            // lstFacts
            // 
            resources.ApplyResources(this.lstFacts, "lstFacts");
            this.lstFacts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colFact,
            this.colDate});
            this.lstFacts.FullRowSelect = true;
            this.lstFacts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstFacts.HideSelection = false;
            this.lstFacts.MultiSelect = false;
            this.lstFacts.Name = "lstFacts";
            this.helpProvider.SetShowHelp(this.lstFacts, ((bool)(resources.GetObject("lstFacts.ShowHelp"))));
            this.lstFacts.ShowItemToolTips = true;
            this.lstFacts.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lstFacts.UseCompatibleStateImageBehavior = false;
            this.lstFacts.View = System.Windows.Forms.View.Details;
            this.lstFacts.SelectedIndexChanged += new System.EventHandler(this.lstFacts_SelectedIndexChanged);
            this.lstFacts.SizeChanged += new System.EventHandler(this.lstFacts_SizeChanged);
            this.lstFacts.DoubleClick += new System.EventHandler(this.lstFacts_DoubleClick);
            // 
            // colFact
            // 
            resources.ApplyResources(this.colFact, "colFact");
            // 
            // colDate
            // 
            resources.ApplyResources(this.colDate, "colDate");
            // 
            // panelLinktype
            // 
            resources.ApplyResources(this.panelLinktype, "panelLinktype");
            this.panelLinktype.Controls.Add(this.rbtnLinkPerson);
            this.panelLinktype.Controls.Add(this.rbtnLinkPlace);
            this.panelLinktype.Name = "panelLinktype";
            this.helpProvider.SetShowHelp(this.panelLinktype, ((bool)(resources.GetObject("panelLinktype.ShowHelp"))));
            // 
            // panelDivider
            // 
            resources.ApplyResources(this.panelDivider, "panelDivider");
            this.panelDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelDivider.Name = "panelDivider";
            this.helpProvider.SetShowHelp(this.panelDivider, ((bool)(resources.GetObject("panelDivider.ShowHelp"))));
            // 
            // MediaLinkToPersonPlaceDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelDivider);
            this.Controls.Add(this.panelLinktype);
            this.Controls.Add(this.panelFactSource);
            this.Controls.Add(this.panelPersonPlace);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "MediaLinkToPersonPlaceDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.MediaLinkToPersonPlaceDialog_Load);
            this.SizeChanged += new System.EventHandler(this.MediaLinkToPersonPlaceDialog_SizeChanged);
            this.panelPersonPlace.ResumeLayout(false);
            this.panelPersonPlace.PerformLayout();
            this.panelFactSource.ResumeLayout(false);
            this.panelFactSource.PerformLayout();
            this.panelLinktype.ResumeLayout(false);
            this.panelLinktype.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton rbtnLinkPerson;
        private System.Windows.Forms.RadioButton rbtnLinkPlace;
        private System.Windows.Forms.ListView lstPeople;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colBirthDate;
        private System.Windows.Forms.Button btnFindPrev;
        private System.Windows.Forms.Button btnFindNext;
        private System.Windows.Forms.TextBox txtFind;
        private System.Windows.Forms.Label lblFind;
        private System.Windows.Forms.RadioButton rbtnLinkOnly;
        private System.Windows.Forms.RadioButton rbtnLinkFact;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Panel panelPersonPlace;
        private System.Windows.Forms.Panel panelFactSource;
        private System.Windows.Forms.ListView lstPlaces;
        private System.Windows.Forms.ColumnHeader colPlace;
        private System.Windows.Forms.ListView lstFacts;
        private System.Windows.Forms.ColumnHeader colFact;
        private System.Windows.Forms.ColumnHeader colDate;
        private System.Windows.Forms.Panel panelLinktype;
        private System.Windows.Forms.Panel panelDivider;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.ListView lstPersons;
        private System.Windows.Forms.Button btn_Family;
        private System.Windows.Forms.Button btn_Exclude;
        private System.Windows.Forms.Button btn_Include;
        private System.Windows.Forms.ColumnHeader pcolName;
        private System.Windows.Forms.ColumnHeader pcolBirthDate;
    }
}
