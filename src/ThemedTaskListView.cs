/*
 * List view that draws its own group headers and item colours. When groups are shown, the
 * reflected custom-draw notification for each group header is intercepted. The header is painted
 * as its text followed by a horizontal line in GroupHeaderColor, using the enlarged bold font
 * while Enlarged is set. Owner-drawn items and sub-items get themed colours when selected and the
 * plain or focused colours otherwise.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;

namespace FTM.UI.Common
{
    public class ThemedTaskListView : ThemedListView
    {
        /// <summary>
        /// Enlarge creates this font before setting Enlarged, and Reduce clears Enlarged before
        /// disposing it. Header drawing therefore finds a font while Enlarged is set.
        /// </summary>
        private Font _enlargedFont;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_enlargedFont != null)
                    _enlargedFont.Dispose();
                _enlargedFont = null;
            }

            base.Dispose(disposing);
        }

        public override bool UseThemedColor { get; set; }

        public Color GroupHeaderColor { get { return Settings.Default.ControlTextSoft; } }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            var args = new DrawThemedListViewItemEventArgs(e);

            if (e.Item != null)
            {
                // With UseThemedColor off, the item is left to default drawing. Sub-item drawing
                // does not check this setting.
                if (UseThemedColor)
                {
                    if (e.Item.Selected)
                    {
                        args.BackColor = ThemedBackColor;
                        args.ForeColor = ThemedForeColor;
                    }
                    else
                    {
                        args.ForeColor = ForeColor;
                        args.BackColor = e.Item.Focused ? FocusedColor : BackColor;
                    }
                }
                else
                {
                    args.DrawDefault = true;
                }
                
                OnDrawListItem(args);
            }
            else
                base.OnDrawItem(args.DefaultArgs);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            var args = new DrawThemedListViewSubItemEventArgs(e);

            if (e.Item != null)
            {
                // Sub-item colours follow selection, as item drawing does.
                if (e.Item.Selected)
                {
                    args.BackColor = ThemedBackColor;
                    args.ForeColor = ThemedForeColor;
                }
                else
                {
                    args.BackColor = e.Item.Focused ? FocusedColor : BackColor;
                    args.ForeColor = ForeColor;
                }
                OnDrawListSubItem(args);
            }
            else
                base.OnDrawSubItem(args.DefaultArgs);
        }

        public bool Enlarged { get; private set; }

        public void Enlarge()
        {
            // The font is built once, and later Enlarge calls reuse it.
            if (_enlargedFont == null)
                _enlargedFont = EoteUtils.GetEnlargedFont(Font, 11, FontStyle.Bold);

            Enlarged = true;
        }

        public void Reduce()
        {
            Enlarged = false;
            if (_enlargedFont != null)
                _enlargedFont.Dispose();
            _enlargedFont = null;
        }

        protected override void WndProc(ref Message msg)
        {
            // Only reflected WM_NOTIFY messages are examined, and only while groups are shown.
            // When ProcessReflectNotify has painted a header, returning early keeps the
            // CDRF_SKIPDEFAULT result it set.
            if (ShowGroups && msg.Msg == ThemedTaskListHelper.WM_NOTIFY + ThemedTaskListHelper.WM_REFLECT)
            {
                if (ProcessReflectNotify(ref msg))
                {
                    return;
                }
            }

            base.WndProc(ref msg);
        }

        private bool ProcessReflectNotify(ref Message msg)
        {
            //Track NM_CUSTOMDRAW
            ThemedTaskListHelper.NMHDR nmhdr =
                (ThemedTaskListHelper.NMHDR)Marshal.PtrToStructure(msg.LParam, typeof(ThemedTaskListHelper.NMHDR));
            // The common header is read first to confirm a custom-draw notification. Only then is
            // the larger list-view structure read from the same pointer.
            if (nmhdr.code != ThemedTaskListHelper.NM_CUSTOMDRAW)
            {
                return false;
            }

            ThemedTaskListHelper.NMLVCUSTOMDRAW customDraw =
                 (ThemedTaskListHelper.NMLVCUSTOMDRAW)Marshal.PtrToStructure(msg.LParam,
                           typeof(ThemedTaskListHelper.NMLVCUSTOMDRAW));
            // Only the prepaint stage of a group item is handled; any other stage or item type
            // returns false and is drawn by the base control. For a group, dwItemSpec carries the
            // group id.
            if (customDraw.nmcd.dwDrawStage != ThemedTaskListHelper.CDDS_PREPAINT)
            {
                return false;
            }
            if (customDraw.dwItemType != ThemedTaskListHelper.LVCDI_GROUP)
            {
                return false;
            }
            IntPtr groupId = customDraw.nmcd.dwItemSpec;

            RectangleF rectangle;
            // If either query fails, the header is left to the control's own drawing.
            if (!ThemedTaskListHelper.TryGetGroupHeaderBounds(nmhdr.hwndFrom, groupId, out rectangle))
            {
                return false;
            }
            string groupHeaderText;
            if (!ThemedTaskListHelper.TryGetGroupHeaderText(nmhdr.hwndFrom, groupId, out groupHeaderText))
            {
                return false;
            }

            using (Graphics graphics = Graphics.FromHdc(customDraw.nmcd.hdc))
            {
                var font = Enlarged?_enlargedFont:Font;
                var txtSize = graphics.MeasureString(groupHeaderText, font);

                // Text and line are centred on the header's middle. Take a header at left 0, top
                // 10, height 20 and width 200, with text measuring 60 by 14. Then midY is 20, the
                // text starts at (5, 13), and the line runs from x 70 to 195.
                var midY = rectangle.Top + rectangle.Height * 0.5f;
                var textY = midY - txtSize.Height * 0.5f;

                var textLocation = new PointF(rectangle.Left + 5, textY);
                var lineStart = new PointF(textLocation.X + txtSize.Width + 5, midY);
                var lineEnd = new PointF(rectangle.Right - 5, midY);

                // The line is skipped when the text leaves no room for it.
                if (lineEnd.X > lineStart.X)
                {
                    using (var pen = new Pen(GroupHeaderColor, 1f))
                    {
                        graphics.DrawLine(pen, lineStart, lineEnd);
                    }
                }

                using (var brush = new SolidBrush(GroupHeaderColor))
                {
                    graphics.DrawString(groupHeaderText, font, brush, textLocation);
                }
            }

            // CDRF_SKIPDEFAULT tells the control not to draw the header itself.
            msg.Result = (IntPtr)ThemedTaskListHelper.CDRF_SKIPDEFAULT;
            return true;
        }
    }
}
