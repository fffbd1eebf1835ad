namespace FTM.UI.Common.WindowForms
{
    partial class FormRestoreMediaErrorMessage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRestoreMediaErrorMessage));
            this.lblDescription = new System.Windows.Forms.Label();
            this.pbIcon = new System.Windows.Forms.PictureBox();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.pnlStopBottom = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
            this.pnlTop.SuspendLayout();
            this.pnlStopBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblDescription.Name = "lblDescription";
            // 
            // pbIcon
            // 
            resources.ApplyResources(this.pbIcon, "pbIcon");
            this.pbIcon.BackColor = System.Drawing.Color.White;
            this.pbIcon.Image = global::FTM.UI.Common.FTMCommon.DialogWarningIcon;
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.TabStop = false;
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = System.Drawing.Color.White;
            this.pnlTop.Controls.Add(this.lblDescription);
            this.pnlTop.Controls.Add(this.pbIcon);
            resources.ApplyResources(this.pnlTop, "pnlTop");
            this.pnlTop.Name = "pnlTop";
            // 
            // pnlStopBottom
            // 
            this.pnlStopBottom.Controls.Add(this.splitContainer1);
            this.pnlStopBottom.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this.pnlStopBottom, "pnlStopBottom");
            this.pnlStopBottom.Name = "pnlStopBottom";
            // 
            // toolTip
            // 
            this.toolTip.ReshowDelay = 100;
            this.toolTip.ShowAlways = true;
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.TabStop = false;
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainer1.Panel2.BackgroundImage = global::FTM.UI.Common.FTMCommon.ReturnHomepageACP;
            this.splitContainer1.Panel2.Controls.Add(this.pnlTop);
            // 
            // FormRestoreMediaErrorMessage
            // 
            resources.ApplyResources(this, "$this");
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "FormRestoreMediaErrorMessage";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
            this.pnlTop.ResumeLayout(false);
            this.pnlStopBottom.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlStopBottom;

        private System.Windows.Forms.Panel pnlTop;

        private System.Windows.Forms.Label lblDescription;

        private System.Windows.Forms.PictureBox pbIcon;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.SplitContainer splitContainer1;
    }
}
