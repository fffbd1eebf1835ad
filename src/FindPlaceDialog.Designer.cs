namespace FTM.UI.Common {
    partial class FindPlaceDialog {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindPlaceDialog));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lstPlace = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.lblCount = new System.Windows.Forms.Label();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbLabel = new System.Windows.Forms.ToolStripLabel();
            this.txtFind = new System.Windows.Forms.ToolStripTextBox();
            this.tsbFindPrev = new System.Windows.Forms.ToolStripButton();
            this.tsbFindNext = new System.Windows.Forms.ToolStripButton();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lstPlace
            // 
            resources.ApplyResources(this.lstPlace, "lstPlace");
            this.lstPlace.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName});
            this.lstPlace.FullRowSelect = true;
            this.lstPlace.HideSelection = false;
            this.lstPlace.MultiSelect = false;
            this.lstPlace.Name = "lstPlace";
            this.lstPlace.ShowItemToolTips = true;
            this.lstPlace.UseCompatibleStateImageBehavior = false;
            this.lstPlace.View = System.Windows.Forms.View.Details;
            this.lstPlace.VirtualMode = true;
            this.lstPlace.SelectedIndexChanged += new System.EventHandler(this.lstPlace_SelectedIndexChanged);
            this.lstPlace.DoubleClick += new System.EventHandler(this.lstPlace_DoubleClick);
            this.lstPlace.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lstPlace_RetrieveVirtualItem);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            // 
            // lblCount
            // 
            resources.ApplyResources(this.lblCount, "lblCount");
            this.lblCount.Name = "lblCount";
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbLabel,
            this.txtFind,
            this.tsbFindPrev,
            this.tsbFindNext});
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.TabStop = true;
            // 
            // tsbLabel
            // 
            this.tsbLabel.Margin = new System.Windows.Forms.Padding(8, 1, 0, 2);
            this.tsbLabel.Name = "tsbLabel";
            resources.ApplyResources(this.tsbLabel, "tsbLabel");
            // 
            // txtFind
            // 
            resources.ApplyResources(this.txtFind, "txtFind");
            this.txtFind.Name = "txtFind";
            this.txtFind.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tstFind_KeyDown);
            this.txtFind.TextChanged += new System.EventHandler(this.txtFind_TextChanged);
            // 
            // tsbFindPrev
            // 
            this.tsbFindPrev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbFindPrev, "tsbFindPrev");
            this.tsbFindPrev.Name = "tsbFindPrev";
            this.tsbFindPrev.Click += new System.EventHandler(this.btnFindPrev_Click);
            // 
            // tsbFindNext
            // 
            this.tsbFindNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbFindNext, "tsbFindNext");
            this.tsbFindNext.Name = "tsbFindNext";
            this.tsbFindNext.Click += new System.EventHandler(this.btnFindNext_Click);
            // 
            // FindPlaceDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.lblCount);
            this.Controls.Add(this.lstPlace);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.MinimumSize = new System.Drawing.Size(400, 250);
            this.Name = "FindPlaceDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.FindPlaceDialog_Load);
            this.SizeChanged += new System.EventHandler(this.FindPlaceDialog_SizeChanged);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ListView lstPlace;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.Label lblCount;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripLabel tsbLabel;
        private System.Windows.Forms.ToolStripTextBox txtFind;
        private System.Windows.Forms.ToolStripButton tsbFindPrev;
        private System.Windows.Forms.ToolStripButton tsbFindNext;
        private System.Windows.Forms.HelpProvider helpProvider;
    }
}
