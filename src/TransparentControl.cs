/*
 * Control that draws an image centred over whatever lies behind it, using the WS_EX_TRANSPARENT
 * extended style and skipping background painting. No background is cached. Moving, setting Image,
 * or calling Redraw recreates the window handle so the control repaints against the current
 * backdrop. On mouse enter it moves itself to the back and then to the front.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
	class TransparentControl : Control
	{
		private Image _image;

		private const int WS_EX_TRANSPARENT = 0x20;

		public TransparentControl()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
		}

		protected override CreateParams CreateParams
		{
			get
			{
				var cp = base.CreateParams;
				cp.ExStyle |= WS_EX_TRANSPARENT;
				return cp;
			}
		}

		protected override void OnMove(EventArgs e)
		{
			RecreateHandle();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_image != null)
			{
				// Uses integer centring: a 40-pixel-wide image in a 100-pixel-wide control starts
				// at x = 50 - 20 = 30.
				e.Graphics.DrawImage(_image, (Width / 2) - (_image.Width / 2), (Height / 2) - (_image.Height / 2));
			}
        }

        /// <summary>
        /// Left empty so the parent's pixels stay visible under the image.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            return;
        }

        public void Redraw()
        {
            RecreateHandle();
        }

		public Image Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = value;
				RecreateHandle();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			SendToBack();
			BringToFront();
			base.OnMouseEnter(e);
		}
	}
}
