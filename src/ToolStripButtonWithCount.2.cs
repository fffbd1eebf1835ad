using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace FTM.UI.Common
{
  /// <summary>
  /// A tool strip button with count
  /// </summary>
  [ToolboxItem(true)]
  public class ToolStripButtonWithCount : ToolStripButton
  {
    #region Static fields

    // text size of the label
    private const float LabelTextSize = 10;

    // Image left padding
    private const int ImageLeftPadding = 6;

    #endregion Static fields

    #region Private fields

    private int _defaultWidth;
    private ContentAlignment _defaultImageAlign;
    private bool _defaultAutoSize;
    private int _count;
    private ToolStripRenderer _renderer;

    #endregion

    #region Public properties

    /// <summary>
    /// The displayed count
    /// </summary>
    public int Count
    {
      get
      {
        return _count;
      }
      set
      {
        // Draw the label on the "up" state,save current button settings and adjust button settings
        if (_count == 0 && _count != value)
        {
          _defaultWidth = Width;
          _defaultImageAlign = ImageAlign;
          _defaultAutoSize = AutoSize;
          AutoSize = false;
          ImageAlign = ContentAlignment.MiddleLeft;

          RecalculateWidth(value);
        }
        // Restore the button setting when the real count becomes zero.
        else if (value == 0 && _count != value)
        {
          // The saved layout is restored only on the change back to zero.
          Width = _defaultWidth;
          ImageAlign = _defaultImageAlign;
          AutoSize = _defaultAutoSize;
        }
        // Recalculate the Width if the new count is larger than current count
        else if (value > 0 && value != _count)
        {
          // RecalculateWidth only ever widens, so a smaller nonzero count keeps the wider button.
          RecalculateWidth(value);
        }

        _count = value;
        Invalidate();
      }
    }

    #endregion

    #region Private mehtods

    /// <summary>
    /// Recalculate with button needed
    /// </summary>
    private void RecalculateWidth(int count)
    {
      var labelPadding = GetLabelMargin(count);
      var labelWidth = GetLabelSize(count).Width;
      // Example: image 16, label 20 and margins of 4 left and 5 right give 45; the button grows
      // only if it is narrower than that.
      int width = (Image?.Width ?? 0) + labelWidth + labelPadding.Horizontal;
      if (width > Width)
      {
        Width = width;
      }
    }

    /// <summary>
    /// Get the label width according to a given count
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    private Size GetLabelSize(int count)
    {
      string text = count.ToString();
      var font = new Font(Font.FontFamily, LabelTextSize, FontStyle.Bold);
      return TextRenderer.MeasureText(text, font);
    }

    private Padding GetLabelMargin(int count)
    {
      var size = GetLabelSize(count);
      const int left = 4;
      // The label is centred vertically; the right and bottom margins reuse the same value. Height
      // 25 with text 15 high gives 5.
      int vert = (Height - size.Height) / 2;
      int right = vert;
      int bottom = vert;

      return new Padding(left, vert, right, bottom);
    }
    #endregion

    #region Override methods

    /// <summary>
    /// Handle the on paint event
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPaint(PaintEventArgs e)
    {
      // Only display when 1) the count is more than zero and 2) the button has an owner
      if (_count > 0)
      {
        // While the count is positive, nothing at all is painted unless the button has an owner.
        if (Owner != null)
        {
          // Draw the background first
          InternalRenderer.DrawButtonBackground(new ToolStripItemRenderEventArgs(e.Graphics, this));

          // Draw image
          if ((this.DisplayStyle & ToolStripItemDisplayStyle.Image) == ToolStripItemDisplayStyle.Image && Image != null)
          {
            // The image is placed at a fixed left padding, centred vertically, rather than by
            // ImageAlign.
            ToolStripItemImageRenderEventArgs args = new ToolStripItemImageRenderEventArgs(e.Graphics,
             this, new Rectangle(ImageLeftPadding, (Height - Image.Height) / 2, Image.Width, Image.Height));
            InternalRenderer.DrawItemImage(args);
          }

          // Draw badge
          {
            Padding badgePadding = GetLabelMargin(Count);
            Size badgeSize = GetLabelSize(Count);
            // The badge starts after the image width plus the left margin.
            Rectangle labelRect = new Rectangle((Image?.Width ?? 0) + badgePadding.Left, 
              badgePadding.Top, 
              badgeSize.Width, 
              badgeSize.Height);
            PaintCountText(e.Graphics, Count, labelRect);
          }
        }
      }
      else
      {
        base.OnPaint(e);
      }
    }


    /// <summary>
    /// Paints the count label
    /// </summary>
    /// <param name="g"></param>
    /// <param name="count"></param>
    /// <param name="bounds"></param>
    private void PaintCountText(Graphics g, int count, Rectangle bounds)
    {
      string text = count.ToString();
      var font = new Font(Font.FontFamily, LabelTextSize, FontStyle.Bold);
      Color color = Color.FromArgb(104, 104, 104);
      TextRenderer.DrawText(g,
        text,
        font,
        bounds,
        color,
        TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
    }

    #endregion Override methods

    #region ToolStrip Renderer

    /// <summary>
    /// Not public in system
    /// </summary>
    private ToolStripRenderer InternalRenderer
    {
      get
      {
        if (_renderer == null)
        {
          // Renderer is a non-public property, read through reflection once and then cached in
          // _renderer.
          PropertyInfo fieldInfo = GetType().GetProperty("Renderer", BindingFlags.Instance | BindingFlags.NonPublic);
          _renderer = fieldInfo.GetValue(this) as ToolStripRenderer;
        }
        return _renderer;
      }
    }

    #endregion
  }
}
