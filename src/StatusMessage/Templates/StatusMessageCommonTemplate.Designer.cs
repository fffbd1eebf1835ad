namespace FTM.UI.Common.StatusMessage.Templates
{
    partial class StatusMessageCommonTemplate
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.lblMessage = new System.Windows.Forms.Label();
            this.picMessageIcon = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.chkStopShowing = new System.Windows.Forms.CheckBox();
            this.btnOpenTree = new System.Windows.Forms.Button();
            this.pnlUpgradeTreeVaultSubscription = new System.Windows.Forms.Panel();
            this.lblRightSquare = new System.Windows.Forms.Label();
            this.linkUpgrade = new System.Windows.Forms.LinkLabel();
            this.lblLetfSquare = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picMessageIcon)).BeginInit();
            this.pnlUpgradeTreeVaultSubscription.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.AutoEllipsis = true;
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblMessage.Location = new System.Drawing.Point(26, 2);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(359, 18);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "Status message will go here. ";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblMessage.UseMnemonic = false;
            // 
            // picMessageIcon
            // 
            this.picMessageIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.picMessageIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.picMessageIcon.Location = new System.Drawing.Point(3, 1);
            this.picMessageIcon.Name = "picMessageIcon";
            this.picMessageIcon.Size = new System.Drawing.Size(22, 22);
            this.picMessageIcon.TabIndex = 14;
            this.picMessageIcon.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnClose.Location = new System.Drawing.Point(580, 3);
            this.btnClose.Margin = new System.Windows.Forms.Padding(0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(17, 17);
            this.btnClose.TabIndex = 2;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // chkStopShowing
            // 
            this.chkStopShowing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.chkStopShowing.AutoSize = true;
            this.chkStopShowing.ForeColor = System.Drawing.Color.Black;
            this.chkStopShowing.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkStopShowing.Location = new System.Drawing.Point(403, 4);
            this.chkStopShowing.Name = "chkStopShowing";
            this.chkStopShowing.Size = new System.Drawing.Size(169, 17);
            this.chkStopShowing.TabIndex = 3;
            this.chkStopShowing.Text = "Stop showing these messages";
            this.chkStopShowing.UseVisualStyleBackColor = true;
            this.chkStopShowing.Click += new System.EventHandler(this.chkStopShowing_Click);
            // 
            // btnOpenTree
            // 
            this.btnOpenTree.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenTree.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnOpenTree.Location = new System.Drawing.Point(322, 1);
            this.btnOpenTree.Name = "btnOpenTree";
            this.btnOpenTree.Size = new System.Drawing.Size(75, 21);
            this.btnOpenTree.TabIndex = 4;
            this.btnOpenTree.Text = "Open tree";
            this.btnOpenTree.UseVisualStyleBackColor = true;
            this.btnOpenTree.Click += new System.EventHandler(this.btnOpenTree_Click);
            // 
            // pnlUpgradeTreeVaultSubscription
            // 
            this.pnlUpgradeTreeVaultSubscription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlUpgradeTreeVaultSubscription.Controls.Add(this.lblRightSquare);
            this.pnlUpgradeTreeVaultSubscription.Controls.Add(this.linkUpgrade);
            this.pnlUpgradeTreeVaultSubscription.Controls.Add(this.lblLetfSquare);
            this.pnlUpgradeTreeVaultSubscription.Location = new System.Drawing.Point(272, 3);
            this.pnlUpgradeTreeVaultSubscription.Name = "pnlUpgradeTreeVaultSubscription";
            this.pnlUpgradeTreeVaultSubscription.Size = new System.Drawing.Size(125, 16);
            this.pnlUpgradeTreeVaultSubscription.TabIndex = 6;
            this.pnlUpgradeTreeVaultSubscription.Visible = false;
            // 
            // lblRightSquare
            // 
            this.lblRightSquare.AutoSize = true;
            this.lblRightSquare.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblRightSquare.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRightSquare.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblRightSquare.Location = new System.Drawing.Point(114, 0);
            this.lblRightSquare.Name = "lblRightSquare";
            this.lblRightSquare.Size = new System.Drawing.Size(13, 16);
            this.lblRightSquare.TabIndex = 1;
            this.lblRightSquare.Text = "]";
            // 
            // linkUpgrade
            // 
            this.linkUpgrade.AutoSize = true;
            this.linkUpgrade.Dock = System.Windows.Forms.DockStyle.Left;
            this.linkUpgrade.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkUpgrade.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkUpgrade.Location = new System.Drawing.Point(13, 0);
            this.linkUpgrade.Name = "linkUpgrade";
            this.linkUpgrade.Size = new System.Drawing.Size(101, 16);
            this.linkUpgrade.TabIndex = 2;
            this.linkUpgrade.TabStop = true;
            this.linkUpgrade.Text = "Upgrade Link";
            this.linkUpgrade.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkUpgrade_LinkClicked);
            // 
            // lblLetfSquare
            // 
            this.lblLetfSquare.AutoSize = true;
            this.lblLetfSquare.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblLetfSquare.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLetfSquare.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblLetfSquare.Location = new System.Drawing.Point(0, 0);
            this.lblLetfSquare.Name = "lblLetfSquare";
            this.lblLetfSquare.Size = new System.Drawing.Size(13, 16);
            this.lblLetfSquare.TabIndex = 0;
            this.lblLetfSquare.Text = "[";
            // 
            // StatusMessageCommonTemplate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pnlUpgradeTreeVaultSubscription);
            this.Controls.Add(this.btnOpenTree);
            this.Controls.Add(this.chkStopShowing);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.picMessageIcon);
            this.Controls.Add(this.lblMessage);
            this.Name = "StatusMessageCommonTemplate";
            this.Size = new System.Drawing.Size(600, 24);
            this.Load += new System.EventHandler(this.StatusMessageCommonTemplate_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picMessageIcon)).EndInit();
            this.pnlUpgradeTreeVaultSubscription.ResumeLayout(false);
            this.pnlUpgradeTreeVaultSubscription.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.PictureBox picMessageIcon;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.CheckBox chkStopShowing;
        private System.Windows.Forms.Button btnOpenTree;
        private System.Windows.Forms.Panel pnlUpgradeTreeVaultSubscription;
        private System.Windows.Forms.Label lblRightSquare;
        private System.Windows.Forms.LinkLabel linkUpgrade;
        private System.Windows.Forms.Label lblLetfSquare;
    }
}
