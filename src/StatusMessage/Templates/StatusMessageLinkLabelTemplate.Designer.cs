namespace FTM.UI.Common.StatusMessage.Templates
{
    partial class StatusMessageLinkLabelTemplate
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
            this.picMessageIcon = new System.Windows.Forms.PictureBox();
            this.chkStopShowing = new System.Windows.Forms.CheckBox();
            this.linkMessage = new System.Windows.Forms.LinkLabel();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picMessageIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // picMessageIcon
            // 
            this.picMessageIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.picMessageIcon.Dock = System.Windows.Forms.DockStyle.Left;
            this.picMessageIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.picMessageIcon.Location = new System.Drawing.Point(0, 0);
            this.picMessageIcon.Name = "picMessageIcon";
            this.picMessageIcon.Size = new System.Drawing.Size(22, 24);
            this.picMessageIcon.TabIndex = 14;
            this.picMessageIcon.TabStop = false;
            // 
            // chkStopShowing
            // 
            this.chkStopShowing.AutoSize = true;
            this.chkStopShowing.Dock = System.Windows.Forms.DockStyle.Right;
            this.chkStopShowing.ForeColor = System.Drawing.Color.Black;
            this.chkStopShowing.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkStopShowing.Location = new System.Drawing.Point(414, 0);
            this.chkStopShowing.Name = "chkStopShowing";
            this.chkStopShowing.Size = new System.Drawing.Size(169, 24);
            this.chkStopShowing.TabIndex = 2;
            this.chkStopShowing.Text = "Stop showing these messages";
            this.chkStopShowing.UseVisualStyleBackColor = true;
            this.chkStopShowing.Click += new System.EventHandler(this.chkStopShowing_Click);
            // 
            // linkMessage
            // 
            this.linkMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.linkMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkMessage.LinkArea = new System.Windows.Forms.LinkArea(7, 4);
            this.linkMessage.Location = new System.Drawing.Point(22, 0);
            this.linkMessage.Name = "linkMessage";
            this.linkMessage.Size = new System.Drawing.Size(578, 24);
            this.linkMessage.TabIndex = 1;
            this.linkMessage.TabStop = true;
            this.linkMessage.Text = "Sample Link Message";
            this.linkMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkMessage.UseCompatibleTextRendering = true;
            this.linkMessage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMessage_LinkClicked);
            // 
            // btnClose
            // 
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnClose.Location = new System.Drawing.Point(583, 0);
            this.btnClose.Margin = new System.Windows.Forms.Padding(0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(17, 24);
            this.btnClose.TabIndex = 3;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // StatusMessageLinkLabelTemplate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.chkStopShowing);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.linkMessage);
            this.Controls.Add(this.picMessageIcon);
            this.Name = "StatusMessageLinkLabelTemplate";
            this.Size = new System.Drawing.Size(600, 24);
            this.Load += new System.EventHandler(this.StatusMessageLinkLabelTemplate_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picMessageIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox picMessageIcon;
        private System.Windows.Forms.CheckBox chkStopShowing;
        private System.Windows.Forms.LinkLabel linkMessage;
        private System.Windows.Forms.Button btnClose;
    }
}
