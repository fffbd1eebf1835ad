/*
 * Draws a panel with an optional caption bar across its top and a one-pixel border around it. When
 * the enlarger is on, a double click inside the caption bar doubles the panel's font or restores
 * it. The IsEnlarged setter holds that state: it raises BeforeEnlarging with the new value before
 * the font changes, raises Enlarged after, then repaints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A panel with a caption bar. When the enlarger is on, a double click on the caption enlarges
	/// the panel (its font twice the size) or puts it back; BeforeEnlarging and Enlarged tell the
	/// new state.
	/// </summary>
	public class CaptionPanel : Panel
	{
		private string _captionText = string.Empty;
		private int _captionHeight = 20;
		private bool _isEnlarged;
		private Font _normalFont;
		private readonly List<Keys> _enlargerShortcuts = new List<Keys>();

		public event EventHandler<bool> BeforeEnlarging;
		public event EventHandler<bool> Enlarged;

		public CaptionPanel()
		{
			// Double buffering keeps the caption gradient from flickering, and ResizeRedraw
			// repaints everything on resize so the border at the new right and bottom edges is
			// drawn again.
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		public string CaptionText
		{
			get => _captionText;
			// Only the caption strip is repainted, since the text is drawn nowhere else.
			set { _captionText = value ?? string.Empty; Invalidate(new Rectangle(0, 0, Width, CaptionHeight)); }
		}

		public int CaptionHeight
		{
			get => _captionHeight;
			// The whole panel is repainted because the caption's bottom edge moves.
			set { _captionHeight = value; Invalidate(); }
		}

		public Font CaptionFont { get; set; }
		public Color CaptionForeColor { get; set; } = SystemColors.ControlText;
		public Color CaptionGradientBegin { get; set; } = SystemColors.ControlDark;
		public Color CaptionGradientEnd { get; set; } = SystemColors.ControlDark;
		public bool CaptionGradientPaint { get; set; }
		public bool PanelGradientPaint { get; set; }
		public bool CaptionVisible { get; set; } = true;
		public int CaptionTextWidth { get; set; }
		public Color BorderColor { get; set; } = SystemColors.ControlDark;
		public bool BorderRoundedTop { get; set; }
		public bool BorderRoundedBottom { get; set; }
		public bool AnimationEnabled { get; set; }
		public int AnimationHeightStep { get; set; }
		public int AnimationInterval { get; set; }
		public bool Exapandable { get; set; }
		public bool IsExpanded { get; set; } = true;
		public int ExpanderShiftX { get; set; }
		public int ExpanderShiftY { get; set; }
		public bool ExpanderVisibility { get; set; }
		public bool FixResize { get; set; }
		public bool IsEnlargerEnabled { get; set; }

		/// <summary>
		/// Shortcuts are only collected here, and a repeated key is added again.
		/// </summary>
		public void AddShortcutToolTipTextForEnlarger(Keys keys)
		{
			_enlargerShortcuts.Add(keys);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsEnlarged
		{
			get => _isEnlarged;
			set
			{
				// Setting the current value returns early, so neither event fires.
				if (_isEnlarged == value)
					return;
				BeforeEnlarging?.Invoke(this, value);
				_isEnlarged = value;
				if (value)
				{
					// The current font is kept so turning enlarging off can restore it; a 9 pt
					// font becomes 18 pt.
					_normalFont = Font;
					Font = new Font(Font.FontFamily, Font.Size * 2, Font.Style);
				}
				else if (_normalFont != null)
				{
					// If the panel was never enlarged there is no saved font, and the font stays
					// as it is.
					Font = _normalFont;
				}
				Enlarged?.Invoke(this, value);
				Invalidate();
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			// Only clicks above CaptionHeight count: with a height of 20, a double click at y 25
			// does nothing.
			if (IsEnlargerEnabled && e.Y < CaptionHeight)
				IsEnlarged = !IsEnlarged;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The gradient brush needs a non-empty rectangle, so the caption is skipped when the
			// width or the caption height is zero.
			if (CaptionVisible && Width > 0 && CaptionHeight > 0)
			{
				var caption = new Rectangle(0, 0, Width, CaptionHeight);
				using (var brush = new LinearGradientBrush(caption, CaptionGradientBegin, CaptionGradientEnd, LinearGradientMode.Vertical))
					e.Graphics.FillRectangle(brush, caption);
				// Without a set text width the text keeps 4 pixels on each side: a width of 200
				// gives 192.
				var text = new Rectangle(4, 0, CaptionTextWidth > 0 ? CaptionTextWidth : Width - 8, CaptionHeight);
				// NoPrefix shows an ampersand literally, and EndEllipsis cuts text that is too
				// long.
				TextRenderer.DrawText(e.Graphics, CaptionText, CaptionFont ?? Font, text, CaptionForeColor,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
			}
			// Width - 1 and Height - 1 keep the right and bottom lines inside the panel, since the
			// rectangle outline covers its far edge pixels too.
			using (var pen = new Pen(BorderColor))
				e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
		}
	}

	/// <summary>Draws a tool strip that sits on a dark caption bar: no background and no border.</summary>
	public class CaptionToolStripRendererDark : ToolStripProfessionalRenderer
	{
		public CaptionToolStripRendererDark()
		{
			RoundedEdges = false;
		}

		/// <summary>
		/// Drawing no background lets the caption's gradient show through the strip.
		/// </summary>
		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
		}

		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
		}
	}
}
