using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.UI.Common
{
  /// <summary>
  /// A tab button with count
  /// </summary>
  [ToolboxItem(true)]
  public class TabButtonWithCount : TabButton
  {
    #region Static fields

    // corner radius of the count label
    private const int CornerRadius = 4;
    // the height of label box
    private const int LabelHeight = 13;
    // text size of the label
    private const float LabelTextSize = 6.5f;

    #endregion Static fields

    #region Private fields

    private int _count;
    private int _labelWidth;

    #endregion Private fields

    #region Public properties

    /// <summary>
    /// The displayed count
    /// </summary>
    public int Count
    {
      get { return _count; }
      set
      {
        // Only a repaint happens here; the tab width follows the new count when UpdateTabSize is
        // called again.
        _count = value;

        // force to paint again
        Invalidate();
      }
    }

    #endregion Public properties

    #region Override methods

    /// <summary>
    /// Gets the rectangle for calculating background size.
    /// We need to exclude the count label width.
    /// </summary>
    protected override Rectangle TextRectangle
    {
      get
      {
        return new Rectangle(
          ClientRectangle.X,
          ClientRectangle.Y,
          ClientRectangle.Width - _labelWidth,
          ClientRectangle.Height);
      }
    }

    /// <summary>
    /// Get the label width according to a given count
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    private int GetLabelWidth(int count)
    {
      string text = count.ToString();

      var font = new Font(Font.FontFamily, LabelTextSize, FontStyle.Bold);
      // CornerRadius is added as extra room beside the digits; text measuring 14 gives a label
      // width of 18.
      return TextRenderer.MeasureText(text, font).Width + CornerRadius;
    }

    /// <summary>
    /// Update tab size according to current caption etc
    /// </summary>
    /// <param name="listButtons"></param>
    public override void UpdateTabSize(List<TabButton> listButtons)
    {
      // should not be invoked
      if (!listButtons.Contains(this))
      {
        // Buttons not in the list are left unchanged, because the neighbour shift depends on this
        // button's index in it.
        return;
      }

      // calculate the padding around the count label
      int padding = (Height - LabelHeight) / 2;
      // calculate the label box width
      int labelWidth = GetLabelWidth(Count);
      int captionWidth = TextRenderer.MeasureText(Text, Font).Width;
      // Example: Height 25 gives padding 6; a caption of 60 with a label of 18 gives 60 + 18 + 12
      // = 90. A count of zero or less uses the caption width only.
      int newWidth = Count > 0 ? captionWidth + labelWidth + padding * 2 : captionWidth;

      // Kept at zero when no badge is shown, so TextRectangle then covers the whole client area.
      _labelWidth = Count > 0 ? labelWidth : 0;

      // make sure minimum size fits.
      if (MinimumSize.Width > newWidth)
        newWidth = MinimumSize.Width;

      // With an unchanged width no neighbour needs moving.
      if (newWidth == Width)
        return;

      // Only buttons after this one are moved. Width still holds the old value inside the loop, so
      // each shift equals the width change.
      int currentIndex = listButtons.FindIndex(t => t == this) + 1;
      for (int i = currentIndex; i < listButtons.Count; i++)
      {
        TabButton tabButton = listButtons[i];
        if (tabButton != null)
        {
          // Example: a width change from 90 to 70 moves every later button 20 pixels to the left.
          var newLocation = new Point(tabButton.Location.X + newWidth - Width, tabButton.Location.Y);
          tabButton.Location = newLocation;
        }
      }
      // Assigned only after the loop, because the loop reads the old Width.
      Width = newWidth;
    }

    /// <summary>
    /// Handle the on paint event
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      var g = e.Graphics;

      // must more than zero, otherwise return;
      if (Count <= 0)
      {
        // Nothing is drawn for zero or negative counts, matching the zero label width set in
        // UpdateTabSize.
        return;
      }

      // The label sits right-aligned with the same padding from the top and right edges; Width 90,
      // label 18 and padding 6 give X = 66.
      int padding = (Height - LabelHeight) / 2;
      // calculate the label box width
      int labelWidth = GetLabelWidth(Count);

      // the rect of the label box
      var bounds = new Rectangle(
        (Width - labelWidth) - padding,
        padding,
        labelWidth,
        LabelHeight);

      // The rounded box is filled before the digits are drawn, so the text stays on top.
      PaintCountLabel(g, Enabled, bounds);
      PaintCountText(g, Count, bounds);
    }

    /// <summary>
    /// Paints the count label
    /// </summary>
    /// <param name="g"></param>
    /// <param name="enabled"></param>
    /// <param name="bounds"></param>
    internal static void PaintCountLabel(Graphics g, bool enabled, Rectangle bounds)
    {
      var brush = new SolidBrush(Color.FromArgb(141, 141, 133));
      GraphicsPath path = CreateRoundedRectPath(bounds.X, bounds.Y, bounds.Width, bounds.Height, CornerRadius);
      g.FillPath(brush, path);
    }

    /// <summary>
    /// Create a rounded rect path
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="radius"></param>
    /// <returns></returns>
    private static GraphicsPath CreateRoundedRectPath(int x, int y, int width, int height, int radius)
    {
      // A radius of zero or less gives a plain rectangle.
      if (radius <= 0)
      {
        var boxPath = new GraphicsPath();
        boxPath.AddRectangle(new Rectangle(x, y, width, height));
        return boxPath;
      }

      // Corner arcs use squares twice the radius wide; the -1 offsets keep the right and bottom
      // edges inside width and height.
      int dimen = radius * 2;
      var topLeft = new Rectangle(x, y, dimen, dimen);
      var topRight = new Rectangle((x + width) - dimen - 1, y, dimen, dimen);
      var bottomRight = new Rectangle((x + width) - dimen - 1, (y + height) - dimen - 1, dimen, dimen);
      var bottomLeft = new Rectangle(x, (y + height) - dimen - 1, dimen, dimen);
      var leftTop = new Rectangle(x, y, radius, radius);
      var rightTop = new Rectangle((x + width) - radius - 1, y, radius, radius);
      var rightBottom = new Rectangle((x + width) - radius - 1, (y + height) - radius - 1, radius, radius);
      var leftBottom = new Rectangle(x, (y + height) - radius - 1, radius, radius);

      var path = new GraphicsPath();
      path.StartFigure();
      // The outline starts halfway round the bottom-left corner and ends with the other half of
      // that arc, so the figure closes where it began.
      path.AddArc(bottomLeft, 135, 45);
      path.AddLine(leftBottom.Left, leftBottom.Top - 1, leftTop.Left, leftTop.Bottom + 1);
      path.AddArc(topLeft, 180, 90);
      path.AddLine(leftTop.Right + 1, leftTop.Top, rightTop.Left - 1, rightTop.Top);
      path.AddArc(topRight, -90, 45);
      path.AddArc(topRight, -45, 45);
      path.AddLine(rightTop.Right, rightTop.Bottom + 1, rightBottom.Right, rightBottom.Top - 1);
      path.AddArc(bottomRight, 0, 90);
      path.AddLine(rightBottom.Left - 1, rightBottom.Bottom, leftBottom.Right + 1, leftBottom.Bottom);
      path.AddArc(bottomLeft, 90, 45);

      return path;
    }

    /// <summary>
    /// Paint the label text
    /// </summary>
    /// <param name="g"></param>
    /// <param name="count"></param>
    /// <param name="bounds"></param>
    private void PaintCountText(Graphics g, int count, Rectangle bounds)
    {
      string text = count.ToString();
      var font = new Font(Font.FontFamily, LabelTextSize, FontStyle.Bold);
      TextRenderer.DrawText(g, 
        text, 
        font, 
        bounds, 
        Color.White, 
        TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
    }

    #endregion Override methods
  }
}
