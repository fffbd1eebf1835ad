/*
 * Tab button that draws a rounded grey badge with a count near its right edge and widens itself to
 * fit the badge. UpdateTabSize measures the caption and the badge, stores the badge width that
 * TextRectangle subtracts, and shifts every later button in the list by the change in width.
 * OnPaint draws the badge only when Count is positive. Count itself only repaints, so callers must
 * call UpdateTabSize to resize the tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FTM.UI.Common;

namespace FTM.UI.Common
{
   [ToolboxItem(true)]
   public class TabButtonWithCount : TabButton
   {
      private const int CornerRadius = 4;
      private const int LabelHeight = 13;
      private const float LabelTextSize = 6.5f;

      private int _count;
      private int _labelWidth;

      public int Count
      {
         get { return _count; }
         set
         {
            _count = value;
            // Only a repaint happens here; the width is not recalculated until UpdateTabSize runs.
            Invalidate();
         }
      }

      protected override Rectangle TextRectangle
      {
         get
         {
            return new Rectangle(ClientRectangle.X, ClientRectangle.Y,
                                 ClientRectangle.Width - _labelWidth, ClientRectangle.Height);
         }
      }

      private int GetLabelWidth(int count)
      {
         var s = count.ToString();
         var font = new Font(Font.FontFamily, LabelTextSize, FontStyle.Bold);
         // Adds 4 pixels of padding to the measured width of the digits.
         return TextRenderer.MeasureText(s, font).Width + 4;
      }

      public override void UpdateTabSize(List<TabButton> listButtons)
      {
         if (!listButtons.Contains(this))
            return;

         // vOffset centres the badge vertically and is reused as the horizontal gap, once before
         // the badge and once after it. For example, height 25 gives vOffset 6, and text 50 with a
         // badge of 15 gives width 50 + 15 + 12 = 77.
         var vOffset = (Height - LabelHeight) / 2;
         var labelWidth = GetLabelWidth(Count);
         var textWith = TextRenderer.MeasureText(Text, Font).Width;
         var width = Count > 0 ? textWith + labelWidth + vOffset * 2 : textWith;
         _labelWidth = Count > 0 ? labelWidth : 0;
         if (MinimumSize.Width > width)
            width = MinimumSize.Width;

         // An unchanged width returns early, so neighbouring buttons are not moved.
         if (width == Width) return;

         var index = listButtons.FindIndex(t => t == this) + 1;
         for (var i = index; i < listButtons.Count; i++)
         {
            var tabButton = listButtons[i];
            if (tabButton != null)
            {
               // Later buttons move by the change in width: growing from 70 to 77 moves each one 7
               // pixels right, and shrinking moves them left.
               var pt = new Point(tabButton.Location.X + width - Width, tabButton.Location.Y);
               tabButton.Location = pt;
            }
         }

         Width = width;
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);

         var g = e.Graphics;

         if (Count <= 0)
            return;

         var vOffset = (Height - LabelHeight) / 2;
         var labelWidth = GetLabelWidth(Count);
         // The badge's right edge sits vOffset in from the button's right edge; with width 77,
         // height 25 and a badge width of 15, the badge is at x 56, y 6, and measures 15 by 13.
         var rect = new Rectangle(Width - labelWidth - vOffset, vOffset, labelWidth, LabelHeight);
         PaintCountLabel(g, Enabled, rect);
         PaintCountText(g, Count, rect);
      }

      internal static void PaintCountLabel(Graphics g, bool enabled, Rectangle bounds)
      {
         var backBrush = new SolidBrush(Color.FromArgb(141, 141, 133));
         var path = CreateRoundedRectPath(bounds.X, bounds.Y, bounds.Width, bounds.Height, CornerRadius);
         g.FillPath(backBrush, path);
      }

      private static GraphicsPath CreateRoundedRectPath(int x, int y, int width, int height, int radius)
      {
         // A radius of zero or less gives a plain rectangle.
         if (radius <= 0)
         {
            var path = new GraphicsPath();
            path.AddRectangle(new Rectangle(x, y, width, height));
            return path;
         }

         // Each corner arc is 2 × radius across, and the -1 offsets keep the right and bottom
         // edges inside the bounds; the bottom-left arc is split so the figure starts and closes
         // at its midpoint.
         var arcSize = radius * 2;
         var arc1 = new Rectangle(x, y, arcSize, arcSize);
         var arc2 = new Rectangle(x + width - arcSize - 1, y, arcSize, arcSize);
         var arc3 = new Rectangle(x + width - arcSize - 1, y + height - arcSize - 1, arcSize, arcSize);
         var arc4 = new Rectangle(x, y + height - arcSize - 1, arcSize, arcSize);
         var line1 = new Rectangle(x, y, radius, radius);
         var line2 = new Rectangle(x + width - radius - 1, y, radius, radius);
         var line3 = new Rectangle(x + width - radius - 1, y + height - radius - 1, radius, radius);
         var line4 = new Rectangle(x, y + height - radius - 1, radius, radius);

         var roundedPath = new GraphicsPath();
         roundedPath.StartFigure();
         roundedPath.AddArc(arc4, 135, 45);
         roundedPath.AddLine(line4.Left, line4.Top - 1, line1.Left, line1.Bottom + 1);
         roundedPath.AddArc(arc1, 180, 90);
         roundedPath.AddLine(line1.Right + 1, line1.Top, line2.Left - 1, line2.Top);
         roundedPath.AddArc(arc2, -90, 45);
         roundedPath.AddArc(arc2, -45, 45);
         roundedPath.AddLine(line2.Right, line2.Bottom + 1, line3.Right, line3.Top - 1);
         roundedPath.AddArc(arc3, 0, 90);
         roundedPath.AddLine(line3.Left - 1, line3.Bottom, line4.Right + 1, line4.Bottom);
         roundedPath.AddArc(arc4, 90, 45);

         return roundedPath;
      }

      private void PaintCountText(Graphics g, int count, Rectangle bounds)
      {
         var s = count.ToString();
         var font = new Font(Font.FontFamily, LabelTextSize, FontStyle.Bold);
         TextRenderer.DrawText(g, s, font, bounds, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
      }
   }
}
