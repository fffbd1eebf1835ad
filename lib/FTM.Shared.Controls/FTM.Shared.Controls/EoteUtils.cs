using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// Helpers of the enlarged-fonts mode: the enlarged font, the scale between two fonts, scaling
	/// controls and tool strip items by it, and the states that put them back.
	/// </summary>
	public static class EoteUtils
	{
		public const float EnlargedFontSize = 12f;

		public static Font GetEnlargedFont(Font font)
		{
			return GetEnlargedFont(font, EnlargedFontSize, font.Style);
		}

		public static Font GetEnlargedFont(Font font, float size, FontStyle style)
		{
			return new Font(font.FontFamily, Math.Max(size, font.SizeInPoints), style, GraphicsUnit.Point);
		}

		/// <summary>The width and height ratios of a sample text in the enlarged font to the original.</summary>
		public static void MeasureScale(Font enlarged, Font original, out float hScale, out float vScale)
		{
			const string sample = "Abcdefghijklmnopqrstuvwxyz";
			Size large = TextRenderer.MeasureText(sample, enlarged);
			Size small = TextRenderer.MeasureText(sample, original);
			hScale = small.Width > 0 ? (float)large.Width / small.Width : 1f;
			vScale = small.Height > 0 ? (float)large.Height / small.Height : 1f;
		}

		public static void ScaleH(Control control, float hScale, float vScale)
		{
			control.Height = (int)Math.Round(control.Height * vScale);
		}

		public static void ScaleWH(Control control, float hScale, float vScale)
		{
			control.Size = new Size((int)Math.Round(control.Width * hScale), (int)Math.Round(control.Height * vScale));
		}

		/// <summary>
		/// Scales the item's size; with adjustText the item keeps sizing itself to its (enlarged)
		/// text, else it takes the scaled size.
		/// </summary>
		public static void ScaleWH(ToolStripItem item, float hScale, float vScale, bool adjustText)
		{
			if (adjustText)
			{
				item.AutoSize = true;
				return;
			}
			Size size = item.Size;
			item.AutoSize = false;
			item.Size = new Size((int)Math.Round(size.Width * hScale), (int)Math.Round(size.Height * vScale));
		}

		public static Image ScaleImage(Image image, Size size)
		{
			return new Bitmap(image, size);
		}

		public static void DrawCheckbox(Graphics g, Point location, CheckBoxState state, float hScale, float vScale)
		{
			Size size = CheckBoxRenderer.GetGlyphSize(g, state);
			using (var bitmap = new Bitmap(size.Width, size.Height))
			{
				using (Graphics bg = Graphics.FromImage(bitmap))
					CheckBoxRenderer.DrawCheckBox(bg, Point.Empty, state);
				g.DrawImage(bitmap, new Rectangle(location, new Size((int)(size.Width * hScale), (int)(size.Height * vScale))));
			}
		}

		/// <summary>A control's font, size and place before enlarging.</summary>
		public class CtrlState : IDisposable
		{
			private readonly Font _font;
			private readonly Size _size;
			private readonly Point _location;

			public CtrlState(Control control)
			{
				_font = control.Font;
				_size = control.Size;
				_location = control.Location;
			}

			public void Restore(Control control)
			{
				Font enlarged = control.Font;
				control.Font = _font;
				control.Size = _size;
				control.Location = _location;
				if (enlarged != _font && enlarged != control.Parent?.Font)
					enlarged.Dispose();
			}

			public void Dispose()
			{
			}
		}

		/// <summary>A tool strip item's font, size and sizing before enlarging.</summary>
		public class ToolStripItemState : IDisposable
		{
			private readonly Font _font;
			private readonly Size _size;
			private readonly bool _autoSize;

			public ToolStripItemState(ToolStripItem item)
			{
				_font = item.Font;
				_size = item.Size;
				_autoSize = item.AutoSize;
			}

			public void Restore(ToolStripItem item)
			{
				item.Font = _font;
				item.AutoSize = _autoSize;
				if (!_autoSize)
					item.Size = _size;
			}

			public void Dispose()
			{
			}
		}
	}
}
