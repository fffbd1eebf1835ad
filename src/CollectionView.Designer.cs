namespace FTM.UI.Common
{
    partial class CollectionView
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

        private enum WorkSpaceName
        {
            DeckWorkspaceCenter,
            DeckWorkspaceCenterBottom,
            DeckWorkspaceLeft,
            DeckWorkspaceRight
        }

        #region Component Designer generated code

        /// <summary> 
                /// Required method for Designer support - do not modify 
                /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() 
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollectionView));
                this.splitContainer2 = new SplitContainerEx();
                this.splitContainer3 = new SplitContainerEx();
                this.deckWorkspaceCenter = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
                this.deckWorkspaceCenterBottom = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
                this.deckWorkspaceRight = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
                this.splitContainer1 = new SplitContainerEx();
                this.deckWorkspaceLeft = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
                this.deckWorkspaceTopRight = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
                this.deckWorkspaceTopCenter = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
                this._TabButtonPrimary = new TabButton();
                this._navStackButtons = new NavStackButtons();
                this._Panel3D = new Panel3D();
                this._TabButtonSecondary = new TabButton();
                ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
                this.splitContainer2.Panel1.SuspendLayout();
                this.splitContainer2.Panel2.SuspendLayout();
                this.splitContainer2.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
                this.splitContainer3.Panel1.SuspendLayout();
                this.splitContainer3.Panel2.SuspendLayout();
                this.splitContainer3.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
                this.splitContainer1.Panel1.SuspendLayout();
                this.splitContainer1.Panel2.SuspendLayout();
                this.splitContainer1.SuspendLayout();
                this._Panel3D.SuspendLayout();
                this.SuspendLayout();
                resources.ApplyResources(this.splitContainer2, "splitContainer2");
                this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
                this.splitContainer2.Name = "splitContainer2";
                resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
                this.splitContainer2.Panel1.Controls.Add(this.splitContainer3);
                this.splitContainer2.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.SplitContainerPanel1_onPaint);
                resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
                this.splitContainer2.Panel2.Controls.Add(this.deckWorkspaceRight);
                this.splitContainer2.TabStop = false;
                // 
                // splitContainer3
                // 
                resources.ApplyResources(this.splitContainer3, "splitContainer3");
                this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
                this.splitContainer3.Name = "splitContainer3";
                // 
                // splitContainer3.Panel1
                // 
                resources.ApplyResources(this.splitContainer3.Panel1, "splitContainer3.Panel1");
                this.splitContainer3.Panel1.Controls.Add(this.deckWorkspaceCenter);
                // 
                // splitContainer3.Panel2
                // 
                resources.ApplyResources(this.splitContainer3.Panel2, "splitContainer3.Panel2");
                this.splitContainer3.Panel2.Controls.Add(this.deckWorkspaceCenterBottom);
                this.splitContainer3.TabStop = false;
                // 
                // deckWorkspaceCenter
                // 
                resources.ApplyResources(this.deckWorkspaceCenter, "deckWorkspaceCenter");
                this.deckWorkspaceCenter.Name = "deckWorkspaceCenter";
                this.deckWorkspaceCenter.TabStop = false;
                // 
                // deckWorkspaceCenterBottom
                // 
                resources.ApplyResources(this.deckWorkspaceCenterBottom, "deckWorkspaceCenterBottom");
                this.deckWorkspaceCenterBottom.Name = "deckWorkspaceCenterBottom";
                this.deckWorkspaceCenterBottom.TabStop = false;
                // 
                // deckWorkspaceRight
                // 
                resources.ApplyResources(this.deckWorkspaceRight, "deckWorkspaceRight");
                this.deckWorkspaceRight.Name = "deckWorkspaceRight";
                this.deckWorkspaceRight.TabStop = false;
                // 
                // splitContainer1
                // 
                resources.ApplyResources(this.splitContainer1, "splitContainer1");
                this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
                this.splitContainer1.Name = "splitContainer1";
                // 
                // splitContainer1.Panel1
                // 
                resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
                this.splitContainer1.Panel1.Controls.Add(this.deckWorkspaceLeft);
                // 
                // splitContainer1.Panel2
                // 
                resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
                this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
                this.splitContainer1.TabStop = false;
                // 
                // deckWorkspaceLeft
                // 
                resources.ApplyResources(this.deckWorkspaceLeft, "deckWorkspaceLeft");
                this.deckWorkspaceLeft.Name = "deckWorkspaceLeft";
                this.deckWorkspaceLeft.TabStop = false;
                // 
                // deckWorkspaceTopRight
                // 
                resources.ApplyResources(this.deckWorkspaceTopRight, "deckWorkspaceTopRight");
                this.deckWorkspaceTopRight.Name = "deckWorkspaceTopRight";
                this.deckWorkspaceTopRight.TabStop = false;
                // 
                // deckWorkspaceTopCenter
                // 
                resources.ApplyResources(this.deckWorkspaceTopCenter, "deckWorkspaceTopCenter");
                this.deckWorkspaceTopCenter.Name = "deckWorkspaceTopCenter";
                // 
                // _TabButtonPrimary
                // 
                resources.ApplyResources(this._TabButtonPrimary, "_TabButtonPrimary");
                this._TabButtonPrimary.Cursor = System.Windows.Forms.Cursors.Hand;
                this._TabButtonPrimary.Name = "_TabButtonPrimary";
                this._TabButtonPrimary.State = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
                this._TabButtonPrimary.UseVisualStyleBackColor = false;
                this._TabButtonPrimary.Click += new System.EventHandler(this._TabButtonPrimary_Click);
                this._TabButtonPrimary.MouseDown += new System.Windows.Forms.MouseEventHandler(this._TabButtonPrimary_MouseDown);
                // 
                // _navStackButtons
                // 
                resources.ApplyResources(this._navStackButtons, "_navStackButtons");
                this._navStackButtons.Cursor = System.Windows.Forms.Cursors.Hand;
                this._navStackButtons.Name = "_navStackButtons";
                // 
                // _Panel3D
                // 
                resources.ApplyResources(this._Panel3D, "_Panel3D");
                this._Panel3D.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
                this._Panel3D.Controls.Add(this.splitContainer1);
                this._Panel3D.Draw3D = false;
                this._Panel3D.GradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
                this._Panel3D.GradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(220)))), ((int)(((byte)(238)))));
                this._Panel3D.Name = "_Panel3D";
                // 
                // _TabButtonSecondary
                // 
                resources.ApplyResources(this._TabButtonSecondary, "_TabButtonSecondary");
                this._TabButtonSecondary.Cursor = System.Windows.Forms.Cursors.Hand;
                this._TabButtonSecondary.Name = "_TabButtonSecondary";
                this._TabButtonSecondary.UseVisualStyleBackColor = false;
                this._TabButtonSecondary.Click += new System.EventHandler(this._TabButtonSecondary_Click);
                // 
                // CollectionView
                // 
                resources.ApplyResources(this, "$this");
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
                this.Controls.Add(this._TabButtonPrimary);
                this.Controls.Add(this._navStackButtons);
                this.Controls.Add(this._Panel3D);
                this.Controls.Add(this._TabButtonSecondary);
                this.Controls.Add(this.deckWorkspaceTopCenter);
                this.Controls.Add(this.deckWorkspaceTopRight);
                this.Name = "CollectionView";
                this.SizeChanged += new System.EventHandler(this.CollectionSplitterPanel_onSize);
                this.Resize += new System.EventHandler(this.CollectionView_Resize);
                this.splitContainer2.Panel1.ResumeLayout(false);
                this.splitContainer2.Panel2.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
                this.splitContainer2.ResumeLayout(false);
                this.splitContainer3.Panel1.ResumeLayout(false);
                this.splitContainer3.Panel2.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
                this.splitContainer3.ResumeLayout(false);
                this.splitContainer1.Panel1.ResumeLayout(false);
                this.splitContainer1.Panel2.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
                this.splitContainer1.ResumeLayout(false);
                this._Panel3D.ResumeLayout(false);
                this.ResumeLayout(false);

            }
        #endregion

        public Panel3D _Panel3D;
        public TabButton _TabButtonSecondary;
        public TabButton _TabButtonPrimary;
        public SplitContainerEx splitContainer3;
        public Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace deckWorkspaceLeft;
        public Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace deckWorkspaceCenter;
        public Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace deckWorkspaceCenterBottom;
        public Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace deckWorkspaceRight;
        public Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace deckWorkspaceTopRight;
        public NavStackButtons _navStackButtons;
        public SplitContainerEx splitContainer1;
        public Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace deckWorkspaceTopCenter;
        public SplitContainerEx splitContainer2;

    }
}
