/*
 * Draws a bracket-shaped connector: a line from the left edge to the centre, a vertical line at
 * the centre across the full height, and lines from the centre to the right edge along the top and
 * bottom rows. For a 40 by 20 control the centre is (20,10). It is double buffered and repaints
 * whenever it is resized.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace FTM.UI.Common {
#pragma warning disable DesignerCategory
	[ToolboxItem(false)]
	public partial class TreeLines : System.Windows.Forms.Control {
		#region private variables
		private Color _lineColor = Color.Black;
		private int _lineWeight = 1;
		#endregion
		public TreeLines() {
			InitializeComponent();
			InitializeCode();
		}
		public TreeLines(IContainer container) {
			container.Add(this);

			InitializeComponent();
			InitializeCode();
		}

		void InitializeCode() {
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		public Color LineColor {
			get {
				return _lineColor;
			}
			set {
				_lineColor = value;
				Invalidate();
			}
		}

		public int LineWeight {
			get {
				return _lineWeight;
			}
			set {
				// Weights below one are raised to one, so a line is always drawn.
				if (value < 1) { value = 1; }
				_lineWeight = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			// Width / 2 is already integer division, so odd widths round down.
			Int32 X = Convert.ToInt32(Width / 2);
			Int32 Y = Convert.ToInt32(Height / 2);

			Pen tPen = new Pen(_lineColor, _lineWeight);

			//Draw the Left Line
			Point LowerLeft = new Point(0, Y);
			Point UpperRight = new Point(X, Y);
			e.Graphics.DrawLine(tPen, LowerLeft, UpperRight);

			//Draw the Y-Line
			LowerLeft = new Point(X, 0);
			UpperRight = new Point(X, Height);
			e.Graphics.DrawLine(tPen, LowerLeft, UpperRight);

			LowerLeft = new Point(X, 0);
			UpperRight = new Point(Width, 0);
			e.Graphics.DrawLine(tPen, LowerLeft, UpperRight);

			// Drawn at Height - 1 so the bottom line stays inside the control.
			LowerLeft = new Point(X, Height - 1);
			UpperRight = new Point(Width, Height - 1);
			e.Graphics.DrawLine(tPen, LowerLeft, UpperRight);

			tPen.Dispose();
		}
	}
}
