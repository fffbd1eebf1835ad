/*
 * A bordered user control that shows one family (father, mother and children labels) as a
 * selectable choice. SelectPanel and DeselectPanel keep the radio button and the four
 * highlight-coloured edge labels in step. Relationship and NewRelationship are only stored here
 * for callers.
 */
using MyFamily.Shared.Interfaces;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common {
  [ToolboxItem(false)]
  public class SelectFamilyPanel : UserControl {
    /// <summary>
    /// Held for the caller; nothing in this class reads it.
    /// </summary>
    private IRelationship _relationship;
    private bool _newRelationship;

    private IContainer components;
    public Label labelLine;
    public Label labelFather;
    public Label labelMother;
    public Label labelChildren;
    public Label labelLineRight;
    public Label labelLineLeft;
    public Label labelLineTop;
    public Label labelLineBottom;
    public Label labelFamilyStatus;
    public Label labelLine2;
    public RadioButton checkBoxFamily;

    public IRelationship Relationship {
      get { return _relationship; }
      set { _relationship = value; }
    }

    public bool NewRelationship {
      get { return _newRelationship; }
      set { _newRelationship = value; }
    }

    public SelectFamilyPanel() {
      InitializeComponent();

      // Runs after InitializeComponent because the labels are created there; these placeholder
      // texts remain until a caller sets real names on the public labels.
      labelFather.Text = GlobalStrings.NoFatherLabel;
      labelMother.Text = GlobalStrings.NoMotherLabel;
      labelChildren.Text = GlobalStrings.NoChildrenLabel;
    }

    public void SelectPanel() {
      checkBoxFamily.Checked = true;
      // Checking the radio button and showing all four edge labels together draws the selection
      // frame; DeselectPanel reverses both, so the two stay consistent.
      labelLineRight.Visible = labelLineTop.Visible = 
        labelLineLeft.Visible = labelLineBottom.Visible = true;
    }

    public void DeselectPanel() {
      checkBoxFamily.Checked = false;
      labelLineRight.Visible = labelLineTop.Visible =
        labelLineLeft.Visible = labelLineBottom.Visible = false;
    }

    #region UI
    /// <summary>
    /// Wired to the panel and to every child control except labelFamilyStatus and labelLine2, so
    /// hovering over almost any part of the panel shows a hand cursor.
    /// </summary>
    private void labelLineTop_MouseEnter(object sender, EventArgs e) {
      this.Cursor = Cursors.Hand;
    }

    private void labelLineTop_MouseLeave(object sender, EventArgs e) {
      this.Cursor = Cursors.Default;
    } 
    #endregion

    protected override void Dispose(bool disposing) {
      if(disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectFamilyPanel));
      this.checkBoxFamily = new RadioButton();
      this.labelLine = new Label();
      this.labelFather = new Label();
      this.labelMother = new Label();
      this.labelChildren = new Label();
      this.labelLineRight = new Label();
      this.labelLineLeft = new Label();
      this.labelLineTop = new Label();
      this.labelLineBottom = new Label();
      this.labelFamilyStatus = new Label();
      this.labelLine2 = new Label();
      this.SuspendLayout();
      // 
      // checkBoxFamily
      // 
      resources.ApplyResources(this.checkBoxFamily, "checkBoxFamily");
      this.checkBoxFamily.Name = "checkBoxFamily";
      this.checkBoxFamily.UseVisualStyleBackColor = true;
      this.checkBoxFamily.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.checkBoxFamily.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      // 
      // labelLine
      // 
      resources.ApplyResources(this.labelLine, "labelLine");
      this.labelLine.BackColor = SystemColors.ActiveCaptionText;
      this.labelLine.Name = "labelLine";
      this.labelLine.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.labelLine.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      // 
      // labelFather
      // 
      this.labelFather.AutoEllipsis = true;
      resources.ApplyResources(this.labelFather, "labelFather");
      this.labelFather.Name = "labelFather";
      this.labelFather.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.labelFather.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      // 
      // labelMother
      // 
      this.labelMother.AutoEllipsis = true;
      resources.ApplyResources(this.labelMother, "labelMother");
      this.labelMother.Name = "labelMother";
      this.labelMother.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.labelMother.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      // 
      // labelChildren
      // 
      this.labelChildren.AutoEllipsis = true;
      resources.ApplyResources(this.labelChildren, "labelChildren");
      this.labelChildren.Name = "labelChildren";
      this.labelChildren.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.labelChildren.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      // 
      // labelLineRight
      // 
      resources.ApplyResources(this.labelLineRight, "labelLineRight");
      this.labelLineRight.BackColor = SystemColors.Highlight;
      this.labelLineRight.Name = "labelLineRight";
      this.labelLineRight.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.labelLineRight.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      // 
      // labelLineLeft
      // 
      resources.ApplyResources(this.labelLineLeft, "labelLineLeft");
      this.labelLineLeft.BackColor = SystemColors.Highlight;
      this.labelLineLeft.Name = "labelLineLeft";
      this.labelLineLeft.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.labelLineLeft.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      // 
      // labelLineTop
      // 
      resources.ApplyResources(this.labelLineTop, "labelLineTop");
      this.labelLineTop.BackColor = SystemColors.Highlight;
      this.labelLineTop.Name = "labelLineTop";
      this.labelLineTop.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.labelLineTop.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      // 
      // labelLineBottom
      // 
      resources.ApplyResources(this.labelLineBottom, "labelLineBottom");
      this.labelLineBottom.BackColor = SystemColors.Highlight;
      this.labelLineBottom.Name = "labelLineBottom";
      this.labelLineBottom.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.labelLineBottom.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      // 
      // labelFamilyStatus
      // 
      resources.ApplyResources(this.labelFamilyStatus, "labelFamilyStatus");
      this.labelFamilyStatus.ForeColor = SystemColors.ControlText;
      this.labelFamilyStatus.Name = "labelFamilyStatus";
      // 
      // labelLine2
      // 
      resources.ApplyResources(this.labelLine2, "labelLine2");
      this.labelLine2.BackColor = SystemColors.ActiveCaptionText;
      this.labelLine2.Name = "labelLine2";
      // 
      // SelectFamilyPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BorderStyle = BorderStyle.FixedSingle;
      this.Controls.Add(this.labelLine2);
      this.Controls.Add(this.labelFamilyStatus);
      this.Controls.Add(this.labelLineBottom);
      this.Controls.Add(this.labelLineTop);
      this.Controls.Add(this.labelLineLeft);
      this.Controls.Add(this.labelLineRight);
      this.Controls.Add(this.labelChildren);
      this.Controls.Add(this.labelMother);
      this.Controls.Add(this.labelFather);
      this.Controls.Add(this.labelLine);
      this.Controls.Add(this.checkBoxFamily);
      this.Name = "SelectFamilyPanel";
      this.MouseEnter += new EventHandler(this.labelLineTop_MouseEnter);
      this.MouseLeave += new EventHandler(this.labelLineTop_MouseLeave);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
