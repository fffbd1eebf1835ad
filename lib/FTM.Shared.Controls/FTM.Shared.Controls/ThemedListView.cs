using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>The drawing of one row, with the colours it is drawn in (a selected row in the highlight colours).</summary>
	public class DrawThemedListViewItemEventArgs : EventArgs
	{
		public DrawThemedListViewItemEventArgs(DrawListViewItemEventArgs e)
		{
			DefaultArgs = e;
			Graphics = e.Graphics;
			Item = e.Item;
			Bounds = e.Bounds;
			ItemIndex = e.ItemIndex;
			State = e.State;
			bool selected = e.Item != null && e.Item.Selected;
			BackColor = selected ? SystemColors.Highlight : e.Item?.BackColor ?? SystemColors.Window;
			ForeColor = selected ? SystemColors.HighlightText : e.Item?.ForeColor ?? SystemColors.WindowText;
		}

		public DrawListViewItemEventArgs DefaultArgs { get; }
		public Graphics Graphics { get; }
		public ListViewItem Item { get; }
		public Rectangle Bounds { get; }
		public int ItemIndex { get; }
		public ListViewItemStates State { get; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public bool DrawDefault { get; set; }
	}

	/// <summary>The drawing of one cell, with the colours it is drawn in (a selected row in the highlight colours).</summary>
	public class DrawThemedListViewSubItemEventArgs : EventArgs
	{
		public DrawThemedListViewSubItemEventArgs(DrawListViewSubItemEventArgs e)
		{
			DefaultArgs = e;
			Graphics = e.Graphics;
			Item = e.Item;
			SubItem = e.SubItem;
			Bounds = e.Bounds;
			ColumnIndex = e.ColumnIndex;
			ItemIndex = e.ItemIndex;
			State = e.ItemState;
			Header = e.Header;
			bool selected = e.Item != null && e.Item.Selected;
			BackColor = selected ? SystemColors.Highlight : e.Item?.BackColor ?? SystemColors.Window;
			ForeColor = selected ? SystemColors.HighlightText : e.Item?.ForeColor ?? SystemColors.WindowText;
		}

		public DrawListViewSubItemEventArgs DefaultArgs { get; }
		public Graphics Graphics { get; }
		public ListViewItem Item { get; }
		public ListViewItem.ListViewSubItem SubItem { get; }
		public Rectangle Bounds { get; }
		public int ColumnIndex { get; }
		public int ItemIndex { get; }
		public ListViewItemStates State { get; }
		public ListViewItemStates ItemState { get { return State; } }
		public ColumnHeader Header { get; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
	}

	/// <summary>
	/// An owner-drawn details list. Each cell is first drawn plainly (background and text), unless a
	/// DrawListSubItem handler draws it; then OnDrawListSubItem may paint over it. A row is passed to
	/// OnDrawListItem and the DrawListItem event, which may ask for the default drawing.
	/// </summary>
	public class ThemedListView : ListView
	{
		public event EventHandler<DrawThemedListViewItemEventArgs> DrawListItem;

		public event EventHandler<DrawThemedListViewSubItemEventArgs> DrawListSubItem;

		public ThemedListView()
		{
			OwnerDraw = true;
			View = View.Details;
			DoubleBuffered = true;
		}

		public virtual bool UseThemedColor { get; set; }

		/// <summary>The colours of a selected row.</summary>
		public Color ThemedBackColor => SystemColors.Highlight;

		public Color ThemedForeColor => SystemColors.HighlightText;

		/// <summary>The back colour of the focused row that is not selected.</summary>
		public Color FocusedColor => SystemColors.ControlLight;

		public static void SetColumnWidth(ColumnHeader column, int width)
		{
			if (column != null && column.Width != width)
				column.Width = width;
		}

		public static void SetColumnText(ColumnHeader column, string text)
		{
			if (column != null && column.Text != text)
				column.Text = text;
		}

		public void UpdateColumnHeader(int index, string text, int width)
		{
			if (index < 0 || index >= Columns.Count)
				return;
			SetColumnText(Columns[index], text);
			SetColumnWidth(Columns[index], width);
		}

		/// <summary>Headers that can't be clicked are drawn flat.</summary>
		protected virtual bool IsNonclickableHeaderStyle()
		{
			return false;
		}

		public void UpdateHeaderStyle()
		{
			if (HeaderStyle != ColumnHeaderStyle.None)
				HeaderStyle = IsNonclickableHeaderStyle() ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.Clickable;
		}

		/// <summary>Shares the client width among the columns in proportion to their widths.</summary>
		public void FillColumnsEntireSpaceProportionally()
		{
			int total = 0;
			foreach (ColumnHeader c in Columns)
				total += c.Width;
			int space = ClientSize.Width - 4;
			if (total <= 0 || space <= 0)
				return;
			foreach (ColumnHeader c in Columns)
				c.Width = c.Width * space / total;
		}

		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
			base.OnDrawColumnHeader(e);
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			var args = new DrawThemedListViewItemEventArgs(e);
			args.DrawDefault = View != View.Details;
			OnDrawListItem(args);
		}

		/// <summary>Raises DrawListItem; the row is then drawn by default when DrawDefault is set.</summary>
		public virtual void OnDrawListItem(DrawThemedListViewItemEventArgs args)
		{
			DrawListItem?.Invoke(this, args);
			args.DefaultArgs.DrawDefault = args.DrawDefault;
			base.OnDrawItem(args.DefaultArgs);
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			var args = new DrawThemedListViewSubItemEventArgs(e);
			// A DrawListSubItem handler draws the whole cell itself.
			if (DrawListSubItem == null)
			{
				FillRectangle(args.Graphics, args.Bounds, args.BackColor);
				if (args.SubItem != null)
					DrawText(args.Graphics, args.Bounds, args.ForeColor, args.Item.Font, args.SubItem.Text);
			}
			OnDrawListSubItem(args);
			base.OnDrawSubItem(e);
		}

		public virtual void OnDrawListSubItem(DrawThemedListViewSubItemEventArgs args)
		{
			DrawListSubItem?.Invoke(this, args);
		}

		public void FillRectangle(Graphics graphics, Rectangle bounds, Color backColor)
		{
			using (var brush = new SolidBrush(backColor))
				graphics.FillRectangle(brush, bounds);
		}

		public void DrawText(Graphics graphics, Rectangle bounds, Color foreColor, string text)
		{
			DrawText(graphics, bounds, foreColor, Font, text);
		}

		/// <summary>The text in the list's font, centred across the bounds when center is set.</summary>
		public void DrawText(Graphics graphics, Rectangle bounds, Color foreColor, string text, bool center)
		{
			TextRenderer.DrawText(graphics, text ?? string.Empty, Font, bounds, foreColor,
				(center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left) | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
		}

		public void DrawText(Graphics graphics, Rectangle bounds, Color foreColor, Font font, string text)
		{
			TextRenderer.DrawText(graphics, text ?? string.Empty, font ?? Font, bounds, foreColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
		}

		public void DrawImage(Graphics graphics, Rectangle bounds, Color backColor, Image image, bool selected)
		{
			FillRectangle(graphics, bounds, backColor);
			if (image != null)
				graphics.DrawImage(image, bounds);
		}
	}
}
