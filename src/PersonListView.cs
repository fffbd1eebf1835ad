/*
 * Draws a virtual-mode person list whose columns can be changed at run time, with custom painting
 * for the name, date and FamilySearch ID columns. _columnIdexes maps each ColumnType value to the
 * current column position, or -1 when that column is not shown, and every column lookup and
 * drawing branch reads it. ChangeDisplayedColumns replaces the columns and rebuilds that map.
 * OnDrawListSubItem works out one image rectangle per sub-item, scaled to fit when IsEnlarged is
 * set, and hands it to the per-column drawing helpers before the base class draws. GetHintSubItem
 * stores sticky-note flags in the hint sub-item's Tag, which DrawExtraHintImage reads to decide
 * whether to draw the note icon.
 */
using System.Drawing;
using System.Linq;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared;
using FTM.UI.Common.Properties;
using Settings = FTM.Shared.Settings;
using FTM.Shared.Controls.Hints;

namespace FTM.UI.Common
{
    [ToolboxItem(false)]
    public class PersonListView : HintListView
    {
        /// <summary>
        /// Indexed by the ColumnType value; starts as 0 to 4 and is rebuilt by UpdateColumnIndexes,
        /// where -1 means the column is absent.
        /// </summary>
        private readonly int[] _columnIdexes = { 0, 1, 2, 3, 4 };

        public int NameColumnIndex => GetColumnIndex(ColumnType.Name);

        public override int ColorColumnIndex => GetColumnIndex(ColumnType.Color);

        public override int HintColumnIndex => GetColumnIndex(ColumnType.Hints);

        public int FSIDColumnIndex => GetColumnIndex(ColumnType.FSID);

        public int DateColumnIndex => GetColumnIndex(ColumnType.Date);

        /// <summary>
        /// Expects a ColumnType whose value is 0 to 4, the length of the index array; the result
        /// can be -1.
        /// </summary>
        public int GetColumnIndex(ColumnType columnType)
        {
            return _columnIdexes[(int)columnType];
        }

        public PersonListView()
        {
            VirtualMode = true;
            VirtualListSize = 0;

        }

        /// <summary>
        /// Hidden from property-grid editing; setting a size the control rejects with
        /// InvalidOperationException or ArgumentOutOfRangeException is ignored and leaves the
        /// previous size.
        /// </summary>
        [ReadOnly(true)]
        public new int VirtualListSize
        {
            get
            {
                return base.VirtualListSize;
            }
            set
            {
                try
                {
                    base.VirtualListSize = value;
                }
                catch (InvalidOperationException)
                { }
                catch (ArgumentOutOfRangeException)
                { }
            }
        }

        [ReadOnly(true)]
        public new bool VirtualMode
        {
            get
            {
                return base.VirtualMode;
            }
            set
            {
                base.VirtualMode = value;
            }
        }

        /// <summary>
        /// A date or FSID column being present is enough to use the non-clickable header style,
        /// whatever the base class decides.
        /// </summary>
        protected override bool IsNonclickableHeaderStyle()
        {
            return DateColumnIndex > -1 || base.IsNonclickableHeaderStyle() || FSIDColumnIndex > -1;
        }

        public void UpdateDateColumn(string text, int width)
        {
            UpdateColumnHeader(DateColumnIndex, text, width);
        }

        /// <summary>
        /// Requests for indices at or past VirtualListSize are not passed on, so no item is
        /// supplied for them.
        /// </summary>
        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs args)
        {
            if (args.ItemIndex < VirtualListSize)
            {
                base.OnRetrieveVirtualItem(args);
            }
        }

        /// <summary>
        /// Normal rows use the small image list's size; enlarged rows fit the large image size into
        /// the cell while keeping its proportions, then take 6 pixels off each side as padding.
        /// </summary>
        public override void OnDrawListSubItem(DrawThemedListViewSubItemEventArgs args)
        {
            Rectangle imageRect = args.Bounds;
            Size? imageSize = null;
            if (IsEnlarged)
            {
               imageSize = CalculateNonStretchedSizeByAvailableSpace(LargeImageList.ImageSize, args.Bounds.Size);
                imageSize = new Size(imageSize.Value.Width - 6, imageSize.Value.Height - 6);
            }

            imageRect.Width = !IsEnlarged ? SmallImageList.ImageSize.Width : imageSize.Value.Width;
            imageRect.Height = !IsEnlarged ? SmallImageList.ImageSize.Height : imageSize.Value.Height;
            // Large fonts or enlarged rows get a 4 by 3 pixel inset instead of 2 by 2.
            imageRect.X += Settings.Default.LargeFonts || IsEnlarged ? 4 : 2;
            imageRect.Y += Settings.Default.LargeFonts || IsEnlarged ? 3 : 2;

            //for group headers
            if (args.Item is GroupHeaderItem)
            {
                args.BackColor = args.Item.BackColor;
                args.ForeColor = args.Item.ForeColor;
            }

            if (args.ColumnIndex == NameColumnIndex)
            {
                DrawNameColumn(args, ref imageRect, args.BackColor, args.ForeColor);
            }
            else if (args.ColumnIndex == DateColumnIndex)
            {
                DrawDateColumn(args, imageRect, args.BackColor, args.ForeColor);
            }
            else if (args.ColumnIndex == FSIDColumnIndex)
            {
                DrawFSIDColumn(args, imageRect, args.BackColor, args.ForeColor);
            }

            // The base class still draws after the column helpers, for every column.
            base.OnDrawListSubItem(args);
        }

        /// <summary>
        /// Keeps the aspect ratio and fits by height first. For a 64x64 image in a 100x40 space the
        /// height ratio is 1.6, so the result is 40x40. For 48x48 in 100x80 the image fits, so it
        /// is scaled up to the full height: 80/48 gives 80x80. The width branch runs only when the
        /// height already fits.
        /// </summary>
        private Size CalculateNonStretchedSizeByAvailableSpace(Size sourceSize, Size avalableSpace)
        {
            Size facesSize = sourceSize;
            if (sourceSize.Height > avalableSpace.Height)
            {
                double fh = (double)sourceSize.Height /
                    (double)avalableSpace.Height;
                double f = sourceSize.Width / fh;
                facesSize = new Size(
                    (int)Math.Round(f),
                    avalableSpace.Height);
            }
            else if (sourceSize.Width > avalableSpace.Width)
            {
                double fw = (double)sourceSize.Width /
                    (double)avalableSpace.Width;
                double f = sourceSize.Height / fw;
                facesSize = new Size(
                    avalableSpace.Width,
                     (int)Math.Round(f));
            }
            else if (sourceSize.Height < avalableSpace.Height)
            {
                double fw =
                    (double)avalableSpace.Height / (double)sourceSize.Height;
                double f = sourceSize.Width * fw;
                facesSize = new Size(
                    (int)Math.Round(f),
                     avalableSpace.Height);
            }
            return facesSize;
        }

        /// <summary>
        /// Returns early unless sticky notes are enabled and the Tag is a pair with both flags
        /// true, that is a person with at least one unread note.
        /// </summary>
        protected override void DrawExtraHintImage(Graphics graphics, ListViewItem.ListViewSubItem subItem, Rectangle imageRect1, Color backColor)
        {
            if (!Settings.Default.ShowStickyNotes)
            {
                return;
            }

            if (!(subItem.Tag is ValueTuple<bool, bool> noteFlags) || (!noteFlags.Item1 || !noteFlags.Item2))
            {
                return;
            }

            // The resource image is copied into a new bitmap that is disposed once it is drawn.
            using (Image stickyNoteIndexIcon = new Bitmap(Resources.stickieIndexIcon))
                DrawImage(graphics, imageRect1, backColor, stickyNoteIndexIcon, false);
        }

        /// <summary>
        /// When a state image list exists, its image width plus 3 pixels is reserved even if the
        /// item has no state image, so names stay aligned.
        /// </summary>
        private void DrawNameColumn(DrawThemedListViewSubItemEventArgs args, ref Rectangle imageRect, Color backColor, Color foreColor)
        {
            int leftOffset = 0;
            if (StateImageList != null)
            {
                if (args.Item.StateImageIndex >= 0)
                    DrawImage(args.Graphics, imageRect, args.BackColor, StateImageList.Images[args.Item.StateImageIndex], args.Item.Selected);
                leftOffset = (imageRect.Width + 3);
                imageRect.X += leftOffset;
            }
            if (args.Item.ImageIndex >= 0 && imageRect.Right > 0)
            {
                // A rectangle taller than the small images means enlarged mode, so the large image
                // list supplies the picture.
                Image image = imageRect.Height > SmallImageList.ImageSize.Height ? LargeImageList.Images[args.Item.ImageIndex] : SmallImageList.Images[args.Item.ImageIndex];

                DrawImage(args.Graphics, imageRect, args.BackColor, image, args.Item.Selected);
            }

            Rectangle textBounds = args.Bounds;
            textBounds.X = imageRect.X + imageRect.Width;
            textBounds.Width -= leftOffset;
            if (DateColumnIndex > -1 && Columns[DateColumnIndex].Width == 0)
            {
                textBounds.Width -= SystemInformation.VerticalScrollBarWidth - 1; // border drawn twice in that case, otherwise its not seen.
            }
            else
            {
                // When the date column is shown or absent, a fixed 14 pixels is kept free on the
                // right.
                textBounds.Width -= 14;
            }

            // Unfocused rows lose 2 more pixels when the date column is visible.
            if ((args.State & ListViewItemStates.Focused) != ListViewItemStates.Focused
                && DateColumnIndex > -1 && Columns[DateColumnIndex].Width > 0)
            {
                textBounds.Width -= 2;
            }

            FillRectangle(args.Graphics, textBounds, backColor);
            DrawText(args.Graphics, textBounds, foreColor, args.Item.Font, args.Item.Text);
        }

        /// <summary>
        /// The text starts 4 pixels in and is widened by the image width but narrowed by the
        /// scrollbar width; the whole cell is filled first.
        /// </summary>
        private void DrawDateColumn(DrawThemedListViewSubItemEventArgs args, Rectangle imageRect, Color backColor, Color foreColor)
        {
            Rectangle boundsToDraw = args.Bounds;
            boundsToDraw.X += 4;
            boundsToDraw.Width += imageRect.Width;
            boundsToDraw.Width -= SystemInformation.VerticalScrollBarWidth;
            FillRectangle(args.Graphics, args.Bounds, backColor);
            DrawText(args.Graphics, boundsToDraw, foreColor, args.SubItem.Text);
        }

        private void DrawFSIDColumn(DrawThemedListViewSubItemEventArgs args, Rectangle imageRect, Color backColor, Color foreColor)
        {
            FillRectangle(args.Graphics, args.Bounds, backColor);
            DrawText(args.Graphics, args.Bounds, foreColor, args.SubItem.Text);
        }

        public void UpdateColumnIndexes()
        {
            for (int i = 0; i < _columnIdexes.Length; i++)
            {

                // A column counts only if its Tag holds a ColumnType; with none matching, the
                // index becomes -1. The first match wins if two columns share a type.
                int? index = Columns.Cast<ColumnHeader>().FirstOrDefault(h => (h.Tag != null) && (i == (short)((ColumnType)h.Tag)))?.Index;
                _columnIdexes[i] = index ?? -1;
            }
        }

        /// <summary>
        /// A null array is ignored and keeps the current columns. The index map is rebuilt before
        /// the header style is updated, so the style is worked out for the new column layout.
        /// </summary>
        public void ChangeDisplayedColumns(ColumnHeader[] columns)
        {
            if (columns == null) return;

            Columns.Clear();
            Columns.AddRange(columns);

            UpdateColumnIndexes();
            UpdateHeaderStyle();
        }

        /// <summary>
        /// The Tag is set only when the person has at least one sticky note, as a pair of true and
        /// whether any are unread; otherwise it keeps whatever the base class set.
        /// </summary>
        public override PersonHintSubItem GetHintSubItem(IPerson person, int itemIndex, bool selected)
        {
            PersonHintSubItem personHint = base.GetHintSubItem(person, itemIndex, selected);
            if (person is IStickyNoteContainer x)
            {
                bool hasStickyNotes = x.GetStickyNoteCount() > 0;
                if (hasStickyNotes)
                {
                    bool hasUnreadStickyNotes = x.GetUnreadStickyNoteCount() > 0;
                    personHint.Tag = (hasStickyNotes, hasUnreadStickyNotes);
                }
            }

            return personHint;
        }

        private bool _enlarged;

        public bool IsEnlarged
        {
            get => _enlarged;
            // The control and its children are repainted only when the value really changes.
            set
            {
                if (_enlarged != value)
                {
                    _enlarged = value;
                    Invalidate(true);
                }
            }
        }
    }
}
