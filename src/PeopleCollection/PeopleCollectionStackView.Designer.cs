using FTM.Shared;
using FTM.Shared.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;


namespace FTM.UI.Common.PeopleCollection
{
    partial class PeopleCollectionStackView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeopleCollectionStackView));
            this.stackStrip = new FTM.Shared.Controls.ToolStripEx();
            this.index = new System.Windows.Forms.ToolStripButton();
            this.bookmarks = new System.Windows.Forms.ToolStripButton();
            this.history = new System.Windows.Forms.ToolStripButton();
            this.stackStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // stackStrip
            // 
            this.stackStrip.CanOverflow = false;
            this.stackStrip.ClickThrough = true;
            resources.ApplyResources(this.stackStrip, "stackStrip");
            this.stackStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this.stackStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.stackStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.index,
            this.bookmarks,
            this.history});
            this.stackStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.stackStrip.Name = "stackStrip";
            this.stackStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.stackStrip.SuppressHighlighting = false;
            // 
            // index
            // 
            this.index.Checked = true;
            this.index.CheckOnClick = true;
            this.index.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.index, "index");
            this.index.Margin = new System.Windows.Forms.Padding(0);
            this.index.Name = "index";
            this.index.Padding = new System.Windows.Forms.Padding(3);
            this.index.Click += new System.EventHandler(this.stackButton_Click);
            this.index.MouseEnter += new System.EventHandler(this.stackView_MouseEnter);
            this.index.MouseLeave += new System.EventHandler(this.stackView_MouseLeave);
            // 
            // bookmarks
            // 
            this.bookmarks.CheckOnClick = true;
            resources.ApplyResources(this.bookmarks, "bookmarks");
            this.bookmarks.Margin = new System.Windows.Forms.Padding(0);
            this.bookmarks.Name = "bookmarks";
            this.bookmarks.Padding = new System.Windows.Forms.Padding(3);
            this.bookmarks.Click += new System.EventHandler(this.stackButton_Click);
            this.bookmarks.MouseEnter += new System.EventHandler(this.stackView_MouseEnter);
            this.bookmarks.MouseLeave += new System.EventHandler(this.stackView_MouseLeave);
            // 
            // history
            // 
            this.history.CheckOnClick = true;
            resources.ApplyResources(this.history, "history");
            this.history.Margin = new System.Windows.Forms.Padding(0);
            this.history.Name = "history";
            this.history.Padding = new System.Windows.Forms.Padding(3);
            this.history.Click += new System.EventHandler(this.stackButton_Click);
            this.history.MouseEnter += new System.EventHandler(this.stackView_MouseEnter);
            this.history.MouseLeave += new System.EventHandler(this.stackView_MouseLeave);
            // 
            // PeopleCollectionStackView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.stackStrip);
            this.Name = "PeopleCollectionStackView";
            this.Load += new System.EventHandler(this.StackView_Load);
            this.stackStrip.ResumeLayout(false);
            this.stackStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStripButton index;
        private System.Windows.Forms.ToolStripButton bookmarks;
        private System.Windows.Forms.ToolStripButton history;
        private FTM.Shared.Controls.ToolStripEx stackStrip;

        internal class StackRenderer : ToolStripProfessionalRenderer
        {
            static Color titlebarColor = Settings.Default.ControlDarkDarkColor;

            public StackRenderer()
            {
                RoundedEdges = false;
            }

            static void DrawTitleBar(Graphics g, Rectangle rect)
            {
                g.FillRectangle(new SolidBrush(Settings.Default.ControlDarkDarkColor), rect);
            }

            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                e.Graphics.FillRectangle(new SolidBrush(Settings.Default.ControlDarkDarkColor), e.ToolStrip.ClientRectangle);
            }

            protected override void OnRenderGrip(ToolStripGripRenderEventArgs e)
            {
                DrawTitleBar(e.Graphics, new Rectangle(0, 0, e.ToolStrip.Width, 7));
            }

            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                DrawTitleBar(e.Graphics, new Rectangle(0, 0, e.ToolStrip.Width, 7));
            }


            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                ToolStripButton button = e.Item as ToolStripButton;
                if (button.Pressed || button.Checked)
                {
                    button.ForeColor = Settings.Default.ControlTextColor;
                }
                else if (button.Selected)
                {
                    button.ForeColor = Settings.Default.ControlTextColor;
                }
                else
                {
                    button.ForeColor = Settings.Default.ControlTextColor;
                }
                base.OnRenderItemText(e);
            }

            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                Graphics g = e.Graphics;
                Rectangle bounds = new Rectangle(Point.Empty, e.Item.Size);
                Color c = Settings.Default.ControlLightColor;
                Color c1 = Settings.Default.ControlColor;

                ToolStripButton b = e.Item as ToolStripButton;
                if (b.Pressed || b.Checked)
                {
                    c = Settings.Default.ButtonOrangeDarkLight;
                    c1 = Settings.Default.ButtonOrangeDarkDark;
                }
                else if (b.Selected)
                {
                    c = Settings.Default.ButtonOrangeLightLight;
                    c1 = Settings.Default.ButtonOrangeLightDark;
                }
                using (Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, c, c1, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                {

                    g.FillRectangle(brush, bounds);
                }
                e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, bounds);
                g.DrawLine(SystemPens.ControlDarkDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Y);
                g.DrawLine(SystemPens.ControlDarkDark, bounds.X, bounds.Y, bounds.X, bounds.Height - 1);
                if ((b.Owner.GetItemAt(b.Bounds.X, b.Bounds.Bottom + 1) as ToolStripButton) == null)
                    g.DrawLine(SystemPens.ControlDarkDark, bounds.X, bounds.Height - 1, bounds.X + bounds.Width - 1, bounds.Height - 1);
            }
        }

    }
}
