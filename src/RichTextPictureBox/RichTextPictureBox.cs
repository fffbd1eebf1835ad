using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace FTM.UI.Common.RichTextPictureBox
{
    /// <summary>
	/// A class to represent a span of text within a RichTextPictureBox.
	/// You can apply different kinds of formatting to this unit of text.
	/// </summary>
	public class RichText
	{
		/// <summary>
		/// Specifies what <see cref="Font"/> to use to draw the text.
		/// </summary>
		public Font Font
		{
			// A null font is painted with Control.DefaultFont.
			get;
			set;
		}

		/// <summary>
		/// Specifies what <see cref="Color"/> to use to draw the text.
		/// </summary>
		public Color? TextColor
		{
			// A null color is painted with Control.DefaultForeColor.
			get;
			set;
		}

		/// <summary>
		/// The text that this object will represent.
		/// </summary>
		public string Text
		{
			get;
			set;
		}

		/// <summary>
		/// Creates a new <see cref="RichText"/> with default formatting.
		/// </summary>
		public RichText() { }

		/// <summary>
		/// Creates a new <see cref="RichText"/> with default formatting which will display a <paramref name="text"/>.
		/// </summary>
		/// <param name="text">Text that will be put into this rich text output</param>
		public RichText(string text)
		{
			Text = text;
		}

		/// <summary>
		/// Creates a new <see cref="RichText"/> with a specified <see cref="Font"/> which will display a <paramref name="text"/>.
		/// </summary>
		/// <param name="text">Text that will be put into this rich text output</param>
		/// <param name="font">The <see cref="Font"/> that this particular span of text will use when drawn</param>
		public RichText(string text, Font font) : this(text)
		{
			Font = font;
		}

		/// <summary>
		/// Creates a new <see cref="RichText"/> with a specified <see cref="Color"/> for this particular span of text which will display a <paramref name="text"/>.
		/// </summary>
		/// <param name="text">Text that will be put into this rich text output</param>
		/// <param name="textColor">The <see cref="Color"/> that this particular span of text will take on</param>
		public RichText(string text, Color textColor) : this(text)
		{
			TextColor = textColor;
		}

		/// <summary>
		/// Creates a new <see cref="RichText"/> with a specified <see cref="Color"/> and <see cref="Font"/> for this particular span of text which will display a <paramref name="text"/>.
		/// </summary>
		/// <param name="text">Text that will be put into this rich text output</param>
		/// <param name="textColor">The <see cref="Color"/> that this particular span of text will take on</param>
		/// <param name="font">The <see cref="Font"/> that this particular span of text will use when drawn</param>
		public RichText(string text, Color textColor, Font font) : this(text, textColor)
		{
			Font = font;
		}
	}

    /// <summary>
    /// Paints the spans in order, wrapping between space-separated words and cutting off with an
    /// ellipsis once no further line fits below.
    /// </summary>
    public class RichTextPictureBox : PictureBox
    {
        private readonly string kEllipsisCharacter = "...";
        private RichText[] _texts;
        public RichText[] Texts
        {
            get { return _texts; }
            set
            {
                // Only assigning a new array repaints; editing items of the current array does
                // not.
                _texts = value;
                Invalidate(); // This will make it redraw itself and update the control!
            }
        }

        /// <summary>
        /// Wrapping depends on the client width, so each resize repaints.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate(); // This will make it redraw itself and update the control!
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Don't do anything if we don't have any text
            if (_texts == null)
                return;

            // Prepare some objects
            Graphics g = pe.Graphics;
            // The position carries across spans, so each span continues where the previous one
            // ended.
            Point pos = new Point(Padding.Left, 0);
            int width = ClientSize.Width;
            int height = ClientSize.Height;

            // For each RichText section
            foreach (RichText part in _texts)
            {
                // Check for empty lines
                string text = part.Text;
                if (string.IsNullOrEmpty(text))
                    continue;

                // Get the font, use the deafult if it doesn't exist
                Font font = part.Font ?? Control.DefaultFont;

                // Get the right text color, using the default as backup
                Color textColor = part.TextColor ?? Control.DefaultForeColor;

                // Create the brush (the tool that draws the font)
                using (SolidBrush textBrush = new SolidBrush(textColor))
                {
                    // Split the lines that way we will get word wrap functionality
                    string[] splitLines = text.Split(new string[] { " " }, StringSplitOptions.None);

                    // Lines advance by the current span's font height, measured once per span.
                    int lineHeight = (int)g.MeasureString(Environment.NewLine, font).Height;
                    width = ClientSize.Width - Padding.Right;

                    // Book the word for the next line before deciding to write it
                    foreach (string line in splitLines)
                    {
                        string currentLine = line;

                        // Split drops the spaces, so words are measured and drawn without them;
                        // two adjacent spaces give an empty word.
                        SizeF measurement = g.MeasureString(currentLine, font);

                        // Make sure the next section fits on the current line (make the ... fit!)
                        if (pos.Y + lineHeight + measurement.Height > height && ((measurement.Width + pos.X) > width))
                        {
                            // Reached only when the word overflows the width and no line fits
                            // below. For example, with height 40, line height 15, y 15 and word
                            // height 15, the sum is 45 > 40. Prefixes are tried from length - 1
                            // down to 1.
                            for (int i = currentLine.ToArray().Length - 1; i > 0; i--)
                            {
                                string word = new string(currentLine.ToArray().Take(i).ToArray());

                                measurement = g.MeasureString(word, font);

                                if ((measurement.Width + pos.X) <= width)
                                {
                                    // Trimming keeps the ellipsis against the last visible
                                    // character; the return ends the whole paint, so later words
                                    // and spans are not drawn.
                                    currentLine = word.TrimEnd() + kEllipsisCharacter;
                                    g.DrawString(currentLine, font, textBrush, pos);
                                    return;
                                }
                            }

                            // If we didn't have much luck above, draw what we can fit (nothing but ...)
                            measurement = g.MeasureString(line, font);
                            // Not even a one-character prefix fits, so only the ellipsis is drawn
                            // and painting stops.
                            g.DrawString(kEllipsisCharacter, font, textBrush, pos);
                            return;
                        }
                        // If the very next word goes over the right edge of this control (width), put it on the next line
                        if ((measurement.Width + pos.X) > width)
                        {
                            // A word wider than the whole line is still drawn on the new line and
                            // runs past the edge.
                            pos = new Point(Padding.Left, pos.Y + lineHeight);
                        }

                        // Draw the string
                        g.DrawString(currentLine, font, textBrush, pos);

                        // Calculate its right edge so we know where to draw (pos) next
                        pos = new Point(pos.X + (int)(measurement.Width), pos.Y);
                    }
                }
            }
        }
    }
}
