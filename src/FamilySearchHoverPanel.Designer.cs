namespace FTM.UI.Common
{
	partial class FamilySearchHoverPanel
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
			this._Panel3DAutoSearchHoverPanel = new FTM.UI.Common.Panel3D();
			this._infoPanel = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.labelSourceRecords = new System.Windows.Forms.Label();
			this.labelRecordsImage = new System.Windows.Forms.Label();
			this.historicalRecordsPanel = new System.Windows.Forms.Panel();
			this.shiftOnResizeLabel = new System.Windows.Forms.Label();
			this.historicalFoundLabel = new System.Windows.Forms.Label();
			this.historicalRecondslinkLabel = new System.Windows.Forms.LinkLabel();
			this.historicalRecordCountLabel = new System.Windows.Forms.Label();
			this.labelHRecordsImage = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelGrowTree3 = new System.Windows.Forms.Label();
			this.labelGrowTree2 = new System.Windows.Forms.Label();
			this.labelGrowTree1 = new System.Windows.Forms.LinkLabel();
			this.labelGrowTree = new System.Windows.Forms.Label();
			this.fsMatchPanel = new System.Windows.Forms.Panel();
			this.labelMatchTo2 = new System.Windows.Forms.Label();
			this.labelMatchToLink = new System.Windows.Forms.LinkLabel();
			this.labelMatchedTo = new System.Windows.Forms.Label();
			this._Panel3DAutoSearchHoverPanel.SuspendLayout();
			this._infoPanel.SuspendLayout();
			this.panel2.SuspendLayout();
			this.historicalRecordsPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.fsMatchPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _Panel3DAutoSearchHoverPanel
			// 
			this._Panel3DAutoSearchHoverPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
			this._Panel3DAutoSearchHoverPanel.Controls.Add(this._infoPanel);
			this._Panel3DAutoSearchHoverPanel.Cursor = System.Windows.Forms.Cursors.Hand;
			this._Panel3DAutoSearchHoverPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._Panel3DAutoSearchHoverPanel.Draw3D = false;
			this._Panel3DAutoSearchHoverPanel.GradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
			this._Panel3DAutoSearchHoverPanel.GradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(220)))), ((int)(((byte)(238)))));
			this._Panel3DAutoSearchHoverPanel.Location = new System.Drawing.Point(0, 0);
			this._Panel3DAutoSearchHoverPanel.Margin = new System.Windows.Forms.Padding(1);
			this._Panel3DAutoSearchHoverPanel.Name = "_Panel3DAutoSearchHoverPanel";
			this._Panel3DAutoSearchHoverPanel.Padding = new System.Windows.Forms.Padding(1);
			this._Panel3DAutoSearchHoverPanel.Size = new System.Drawing.Size(309, 163);
			this._Panel3DAutoSearchHoverPanel.TabIndex = 4;
			this._Panel3DAutoSearchHoverPanel.Width3D = 3;
			// 
			// _infoPanel
			// 
			this._infoPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this._infoPanel.Controls.Add(this.panel2);
			this._infoPanel.Controls.Add(this.historicalRecordsPanel);
			this._infoPanel.Controls.Add(this.panel1);
			this._infoPanel.Controls.Add(this.fsMatchPanel);
			this._infoPanel.Cursor = System.Windows.Forms.Cursors.Default;
			this._infoPanel.Location = new System.Drawing.Point(2, 2);
			this._infoPanel.Margin = new System.Windows.Forms.Padding(1);
			this._infoPanel.Name = "_infoPanel";
			this._infoPanel.Padding = new System.Windows.Forms.Padding(1);
			this._infoPanel.Size = new System.Drawing.Size(305, 132);
			this._infoPanel.TabIndex = 1;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.labelSourceRecords);
			this.panel2.Controls.Add(this.labelRecordsImage);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(1, 61);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(303, 54);
			this.panel2.TabIndex = 6;
			// 
			// labelSourceRecords
			// 
			this.labelSourceRecords.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelSourceRecords.AutoEllipsis = true;
			this.labelSourceRecords.Cursor = System.Windows.Forms.Cursors.Default;
			this.labelSourceRecords.Font = new System.Drawing.Font("Segoe UI Symbol", 9F);
			this.labelSourceRecords.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelSourceRecords.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelSourceRecords.Location = new System.Drawing.Point(27, 5);
			this.labelSourceRecords.Name = "labelSourceRecords";
			this.labelSourceRecords.Size = new System.Drawing.Size(226, 19);
			this.labelSourceRecords.TabIndex = 0;
			this.labelSourceRecords.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelRecordsImage
			// 
			this.labelRecordsImage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelRecordsImage.Location = new System.Drawing.Point(2, 5);
			this.labelRecordsImage.Name = "labelRecordsImage";
			this.labelRecordsImage.Size = new System.Drawing.Size(22, 19);
			this.labelRecordsImage.TabIndex = 3;
			// 
			// historicalRecordsPanel
			// 
			this.historicalRecordsPanel.Controls.Add(this.shiftOnResizeLabel);
			this.historicalRecordsPanel.Controls.Add(this.historicalFoundLabel);
			this.historicalRecordsPanel.Controls.Add(this.historicalRecondslinkLabel);
			this.historicalRecordsPanel.Controls.Add(this.historicalRecordCountLabel);
			this.historicalRecordsPanel.Controls.Add(this.labelHRecordsImage);
			this.historicalRecordsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.historicalRecordsPanel.Location = new System.Drawing.Point(1, 41);
			this.historicalRecordsPanel.Name = "historicalRecordsPanel";
			this.historicalRecordsPanel.Size = new System.Drawing.Size(303, 20);
			this.historicalRecordsPanel.TabIndex = 7;
			this.historicalRecordsPanel.Visible = false;
			// 
			// shiftOnResizeLabel
			// 
			this.shiftOnResizeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.shiftOnResizeLabel.AutoEllipsis = true;
			this.shiftOnResizeLabel.Cursor = System.Windows.Forms.Cursors.Default;
			this.shiftOnResizeLabel.Font = new System.Drawing.Font("Segoe UI Symbol", 10F);
			this.shiftOnResizeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.shiftOnResizeLabel.Location = new System.Drawing.Point(0, 19);
			this.shiftOnResizeLabel.Margin = new System.Windows.Forms.Padding(0);
			this.shiftOnResizeLabel.Name = "shiftOnResizeLabel";
			this.shiftOnResizeLabel.Size = new System.Drawing.Size(253, 19);
			this.shiftOnResizeLabel.TabIndex = 7;
			this.shiftOnResizeLabel.TabStop = true;
			this.shiftOnResizeLabel.Text = "asfdsafcxz";
			// 
			// historicalFoundLabel
			// 
			this.historicalFoundLabel.AutoSize = true;
			this.historicalFoundLabel.Cursor = System.Windows.Forms.Cursors.Default;
			this.historicalFoundLabel.Font = new System.Drawing.Font("Segoe UI Symbol", 10F);
			this.historicalFoundLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.historicalFoundLabel.Location = new System.Drawing.Point(132, -1);
			this.historicalFoundLabel.Margin = new System.Windows.Forms.Padding(0);
			this.historicalFoundLabel.Name = "historicalFoundLabel";
			this.historicalFoundLabel.Size = new System.Drawing.Size(45, 19);
			this.historicalFoundLabel.TabIndex = 4;
			this.historicalFoundLabel.TabStop = true;
			this.historicalFoundLabel.Text = "found";
			this.historicalFoundLabel.Visible = false;
			// 
			// historicalRecondslinkLabel
			// 
			this.historicalRecondslinkLabel.AutoSize = true;
			this.historicalRecondslinkLabel.Font = new System.Drawing.Font("Segoe UI Symbol", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.historicalRecondslinkLabel.Location = new System.Drawing.Point(27, 0);
			this.historicalRecondslinkLabel.Name = "historicalRecondslinkLabel";
			this.historicalRecondslinkLabel.Size = new System.Drawing.Size(127, 17);
			this.historicalRecondslinkLabel.TabIndex = 5;
			this.historicalRecondslinkLabel.TabStop = true;
			this.historicalRecondslinkLabel.Text = "HistoricalRecords";
			this.historicalRecondslinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.historicalRecondslinkLabel_LinkClicked);
			// 
			// historicalRecordCountLabel
			// 
			this.historicalRecordCountLabel.AutoSize = true;
			this.historicalRecordCountLabel.Cursor = System.Windows.Forms.Cursors.Default;
			this.historicalRecordCountLabel.Dock = System.Windows.Forms.DockStyle.Left;
			this.historicalRecordCountLabel.Font = new System.Drawing.Font("Segoe UI Symbol", 10F);
			this.historicalRecordCountLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.historicalRecordCountLabel.Location = new System.Drawing.Point(0, 0);
			this.historicalRecordCountLabel.Margin = new System.Windows.Forms.Padding(0);
			this.historicalRecordCountLabel.Name = "historicalRecordCountLabel";
			this.historicalRecordCountLabel.Size = new System.Drawing.Size(44, 19);
			this.historicalRecordCountLabel.TabIndex = 2;
			this.historicalRecordCountLabel.TabStop = true;
			this.historicalRecordCountLabel.Text = "count";
			this.historicalRecordCountLabel.Visible = false;
			// 
			// labelHRecordsImage
			// 
			this.labelHRecordsImage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelHRecordsImage.Location = new System.Drawing.Point(2, 5);
			this.labelHRecordsImage.Name = "labelHRecordsImage";
			this.labelHRecordsImage.Size = new System.Drawing.Size(22, 19);
			this.labelHRecordsImage.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.labelGrowTree3);
			this.panel1.Controls.Add(this.labelGrowTree2);
			this.panel1.Controls.Add(this.labelGrowTree1);
			this.panel1.Controls.Add(this.labelGrowTree);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(1, 21);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(303, 20);
			this.panel1.TabIndex = 5;
			// 
			// labelGrowTree3
			// 
			this.labelGrowTree3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelGrowTree3.AutoEllipsis = true;
			this.labelGrowTree3.Cursor = System.Windows.Forms.Cursors.Default;
			this.labelGrowTree3.Font = new System.Drawing.Font("Segoe UI Symbol", 10F);
			this.labelGrowTree3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelGrowTree3.Location = new System.Drawing.Point(0, 19);
			this.labelGrowTree3.Margin = new System.Windows.Forms.Padding(0);
			this.labelGrowTree3.Name = "labelGrowTree3";
			this.labelGrowTree3.Size = new System.Drawing.Size(253, 19);
			this.labelGrowTree3.TabIndex = 6;
			this.labelGrowTree3.TabStop = true;
			this.labelGrowTree3.Text = "asfdsafcxz";
			// 
			// labelGrowTree2
			// 
			this.labelGrowTree2.AutoSize = true;
			this.labelGrowTree2.Cursor = System.Windows.Forms.Cursors.Default;
			this.labelGrowTree2.Font = new System.Drawing.Font("Segoe UI Symbol", 10F);
			this.labelGrowTree2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelGrowTree2.Location = new System.Drawing.Point(132, -1);
			this.labelGrowTree2.Margin = new System.Windows.Forms.Padding(0);
			this.labelGrowTree2.Name = "labelGrowTree2";
			this.labelGrowTree2.Size = new System.Drawing.Size(69, 19);
			this.labelGrowTree2.TabIndex = 4;
			this.labelGrowTree2.TabStop = true;
			this.labelGrowTree2.Text = "asfdsafcxz";
			this.labelGrowTree2.Visible = false;
			// 
			// labelGrowTree1
			// 
			this.labelGrowTree1.AutoSize = true;
			this.labelGrowTree1.Font = new System.Drawing.Font("Segoe UI Symbol", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelGrowTree1.Location = new System.Drawing.Point(0, 0);
			this.labelGrowTree1.Name = "labelGrowTree1";
			this.labelGrowTree1.Size = new System.Drawing.Size(75, 17);
			this.labelGrowTree1.TabIndex = 5;
			this.labelGrowTree1.TabStop = true;
			this.labelGrowTree1.Text = "linkLabel1";
			this.labelGrowTree1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelGrowTree1_LinkClicked);
			// 
			// labelGrowTree
			// 
			this.labelGrowTree.AutoSize = true;
			this.labelGrowTree.Cursor = System.Windows.Forms.Cursors.Default;
			this.labelGrowTree.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelGrowTree.Font = new System.Drawing.Font("Segoe UI Symbol", 10F);
			this.labelGrowTree.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelGrowTree.Location = new System.Drawing.Point(0, 0);
			this.labelGrowTree.Margin = new System.Windows.Forms.Padding(0);
			this.labelGrowTree.Name = "labelGrowTree";
			this.labelGrowTree.Size = new System.Drawing.Size(69, 19);
			this.labelGrowTree.TabIndex = 2;
			this.labelGrowTree.TabStop = true;
			this.labelGrowTree.Text = "asfdsafcxz";
			this.labelGrowTree.Visible = false;
			// 
			// fsMatchPanel
			// 
			this.fsMatchPanel.Controls.Add(this.labelMatchTo2);
			this.fsMatchPanel.Controls.Add(this.labelMatchToLink);
			this.fsMatchPanel.Controls.Add(this.labelMatchedTo);
			this.fsMatchPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.fsMatchPanel.Location = new System.Drawing.Point(1, 1);
			this.fsMatchPanel.Name = "fsMatchPanel";
			this.fsMatchPanel.Size = new System.Drawing.Size(303, 20);
			this.fsMatchPanel.TabIndex = 5;
			// 
			// labelMatchTo2
			// 
			this.labelMatchTo2.AutoSize = true;
			this.labelMatchTo2.Cursor = System.Windows.Forms.Cursors.Default;
			this.labelMatchTo2.Font = new System.Drawing.Font("Segoe UI Symbol", 10F);
			this.labelMatchTo2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelMatchTo2.Location = new System.Drawing.Point(146, -1);
			this.labelMatchTo2.Margin = new System.Windows.Forms.Padding(0);
			this.labelMatchTo2.Name = "labelMatchTo2";
			this.labelMatchTo2.Size = new System.Drawing.Size(149, 19);
			this.labelMatchTo2.TabIndex = 2;
			this.labelMatchTo2.Text = "person in FamilySearch";
			// 
			// labelMatchToLink
			// 
			this.labelMatchToLink.AutoSize = true;
			this.labelMatchToLink.Font = new System.Drawing.Font("Segoe UI Symbol", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelMatchToLink.Location = new System.Drawing.Point(74, 1);
			this.labelMatchToLink.Name = "labelMatchToLink";
			this.labelMatchToLink.Size = new System.Drawing.Size(77, 17);
			this.labelMatchToLink.TabIndex = 1;
			this.labelMatchToLink.TabStop = true;
			this.labelMatchToLink.Text = "XXXX-XXX";
			this.labelMatchToLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.labelMatchToLink_LinkClicked);
			// 
			// labelMatchedTo
			// 
			this.labelMatchedTo.AutoSize = true;
			this.labelMatchedTo.Cursor = System.Windows.Forms.Cursors.Default;
			this.labelMatchedTo.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelMatchedTo.Font = new System.Drawing.Font("Segoe UI Symbol", 10F);
			this.labelMatchedTo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelMatchedTo.Location = new System.Drawing.Point(0, 0);
			this.labelMatchedTo.Margin = new System.Windows.Forms.Padding(0);
			this.labelMatchedTo.Name = "labelMatchedTo";
			this.labelMatchedTo.Size = new System.Drawing.Size(80, 19);
			this.labelMatchedTo.TabIndex = 0;
			this.labelMatchedTo.TabStop = true;
			this.labelMatchedTo.Text = "Matched to";
			// 
			// FamilySearchHoverPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._Panel3DAutoSearchHoverPanel);
			this.Name = "FamilySearchHoverPanel";
			this.Size = new System.Drawing.Size(309, 163);
			this._Panel3DAutoSearchHoverPanel.ResumeLayout(false);
			this._infoPanel.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.historicalRecordsPanel.ResumeLayout(false);
			this.historicalRecordsPanel.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.fsMatchPanel.ResumeLayout(false);
			this.fsMatchPanel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		public Panel3D _Panel3DAutoSearchHoverPanel;
		public System.Windows.Forms.Panel _infoPanel;
		private System.Windows.Forms.Panel panel2;
		public System.Windows.Forms.Label labelSourceRecords;
		private System.Windows.Forms.Label labelRecordsImage;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelGrowTree3;
		private System.Windows.Forms.Label labelGrowTree2;
		private System.Windows.Forms.LinkLabel labelGrowTree1;
		private System.Windows.Forms.Panel historicalRecordsPanel;
		private System.Windows.Forms.Label historicalFoundLabel;
		private System.Windows.Forms.LinkLabel historicalRecondslinkLabel;
		private System.Windows.Forms.Label shiftOnResizeLabel;
		public System.Windows.Forms.Panel fsMatchPanel;
		private System.Windows.Forms.Label labelMatchedTo;
		public System.Windows.Forms.LinkLabel labelMatchToLink;
		private System.Windows.Forms.Label labelMatchTo2;
		private System.Windows.Forms.Label historicalRecordCountLabel;
		private System.Windows.Forms.Label labelGrowTree;
		private System.Windows.Forms.Label labelHRecordsImage;
	}
}
