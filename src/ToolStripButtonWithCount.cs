/*
 * Toolbar button that draws a count after its image and takes over its own painting while the
 * count is positive. Moving from a zero count saves the width, image alignment and AutoSize, then
 * switches to a fixed width with the image on the left; returning to zero restores them. Painting
 * goes through the owner's renderer, which is read by reflection. Enlarge and Reduce scale and
 * restore sizes and must be used in pairs, because Reduce restores only what the latest Enlarge
 * saved.
 */
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using FTM.Shared.Controls;

namespace FTM.UI.Common
{
   [ToolboxItem(true)]
   public class ToolStripButtonWithCount : ToolStripButton
   {
      private float LabelTextSize = 10f;
      private const int ImageLeftPadding = 6;
      private float _scale = 1;

      private int _defaultWidth;
      private ContentAlignment _defaultImageAlign;
      private bool _defaultAutoSize;
      private int _count;
      private ToolStripRenderer _renderer;
      private bool _enlarged;
      private int _savedWidth;
      private int _savedHeight;
      private int _savedDefaultWidth;
      private float _savedLabelTextSize;

      public int Count
      {
         get { return _count; }
         set
         {
            // There are three transitions: zero to another value saves the defaults, a positive
            // value to zero restores them, and one positive value to another only widens. A
            // negative value set from zero also takes the first branch, but OnPaint treats it like
            // zero.
            if (_count == 0 && _count != value)
            {
               _defaultWidth = Width;
               _defaultImageAlign = ImageAlign;
               _defaultAutoSize = AutoSize;
               AutoSize = false;
               ImageAlign = ContentAlignment.MiddleLeft;
               RecalculateWidth(value);
            }
            else if (value == 0 && _count != value)
            {
               Width = _defaultWidth;
               ImageAlign = _defaultImageAlign;
               AutoSize = _defaultAutoSize;
            }
            else if (value > 0 && value != _count)
            {
               RecalculateWidth(value);
            }
            _count = value;
            Invalidate();
         }
      }

      public override Image Image
      {
         get { return base.Image; }
         set
         {
            base.Image = value;
         }
      }

      private void RecalculateWidth(int count)
      {
         var labelMargin = GetLabelMargin(count);
         var labelSize = GetLabelSize(count);

         // The width only ever grows here. For example, an image of 16, a label 20 wide and 17
         // high, and a height of 24 give a margin of 4 + 3, so the width is 16 + 20 + 7 = 43.
         var width = (Image?.Width ?? 0) + labelSize.Width + labelMargin.Horizontal;
         if (width > Width)
            Width = width;
      }

      private Size GetLabelSize(int count)
      {
         var s = count.ToString();
         var font = new Font(Font.FontFamily, LabelTextSize, FontStyle.Bold);
         return TextRenderer.MeasureText(s, font);
      }

      private Padding GetLabelMargin(int count)
      {
         var size = GetLabelSize(count);
         const int left = 4;
         // The top margin centres the label vertically, and the same value is used for right and
         // bottom.
         var top = (Height - size.Height) / 2;
         var right = top;
         var bottom = top;

         return new Padding(left, top, right, bottom);
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         if (_count > 0)
         {
            if (Owner != null)
            {
               // Background, image and count are drawn directly and base painting is skipped; when
               // the button has no Owner, nothing is painted at all.
               InternalRenderer.DrawButtonBackground(new ToolStripItemRenderEventArgs(e.Graphics, this));

               if ((DisplayStyle & ToolStripItemDisplayStyle.Image) == ToolStripItemDisplayStyle.Image && Image != null)
               {
                  var args = new ToolStripItemImageRenderEventArgs(e.Graphics, this,
                                                                   new Rectangle(ImageLeftPadding, (Height - Image.Height) / 2,
                                                                                 Image.Width, Image.Height));
                  InternalRenderer.DrawItemImage(args);
               }

               var margin = GetLabelMargin(Count);
               var size = GetLabelSize(Count);
               // The count starts after the image width plus the left margin of 4.
               var bounds = new Rectangle((Image?.Width ?? 0) + margin.Left, margin.Top, size.Width, size.Height);
               PaintCountText(e.Graphics, Count, bounds);
            }
         }
         else
         {
            base.OnPaint(e);
         }
      }

      private void PaintCountText(Graphics g, int count, Rectangle bounds)
      {
         var s = count.ToString();
         var font = new Font(Font.FontFamily, LabelTextSize, FontStyle.Bold);
         var color = Color.FromArgb(104, 104, 104);
         TextRenderer.DrawText(g, s, font, bounds, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
      }

      private ToolStripRenderer InternalRenderer
      {
         get
         {
            if (_renderer == null)
            {
               // The non-public Renderer property is read by reflection and cached; a null result
               // is not cached, so the lookup is repeated on the next access.
               _renderer = GetType().GetProperty("Renderer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this) as ToolStripRenderer;
               return _renderer;
            }
            else
               return _renderer;
         }
      }

      public void Enlarge(float scale)
      {
         _savedWidth = Width;
         _savedHeight = Height;
         EoteUtils.ScaleWH(this, scale, scale, false);

         // When no count has ever been set, _defaultWidth is 0, so the pre-enlarge width is what
         // Reduce will put back.
         _savedDefaultWidth = _defaultWidth != 0 ? _defaultWidth : _savedWidth;
         // Adding 0.5 before truncating rounds to the nearest pixel: 43 × 1.25 = 53.75 becomes 54.
         _defaultWidth = (int)(0.5 + _defaultWidth * scale);

         _savedLabelTextSize = LabelTextSize;
         // The font size is rounded to a whole point: 10 × 1.25 = 12.5 becomes 13.
         LabelTextSize = (int)(0.5 + _savedLabelTextSize * scale);
         // update label size
         RecalculateWidth(Count);

         Invalidate();
         _scale = scale;
         _enlarged = true;
      }

      /// <summary>
      /// Restores the values saved by the latest Enlarge, then widens again for the current count
      /// if the restored width is too narrow.
      /// </summary>
      public void Reduce()
      {
         Width = _savedWidth;
         Height = _savedHeight;
         _defaultWidth = _savedDefaultWidth;
         LabelTextSize = _savedLabelTextSize;
         // update label size
         RecalculateWidth(Count);

         Invalidate();
         _scale = 1f;
         _enlarged = false;
      }
   }
}
