/*
 * Draws a button shaped like a tab, with its outline built as a path that is used both to clip the
 * control's region and to paint it. Painting goes background, icon, text and focus rectangle in
 * that order, then any CustomPaint subscribers draw on top. The Bottom and Side types draw a show
 * or hide arrow chosen by a settings flag plus a fixed icon. UpdateTabSize widens or narrows a tab
 * to fit its text and shifts the later tabs in the list by the same amount.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms.VisualStyles;
using FTM.Shared;

namespace FTM.UI.Common {
#pragma warning disable DesignerCategory
	[ToolboxItem(true)]
	public partial class TabButton : System.Windows.Forms.Button {
		public TabButton() { }

		/// <summary>
		/// Computed once per process from the system 3D border width, doubled.
		/// </summary>
		private static int BorderSize = SystemInformation.Border3DSize.Width * 2;

		private ButtonLayoutType _type;
		[DefaultValue(ButtonLayoutType.LongNormal)]
		public ButtonLayoutType Type {
			get { return _type; }
			set {
				_type = value;
				Invalidate();
			}
		}

		private PushButtonState _state = PushButtonState.Normal;
		[DefaultValue(PushButtonState.Normal)]
		public PushButtonState State {
			get { return _state; }
			set {
				_state = value;
				Invalidate();
			}
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);

			// The region follows the outline, so clicks and drawing outside the rounded shape do
			// not belong to the button.
			using (GraphicsPath path = new GraphicsPath()) {
				BuildPath(path);
				Region = new Region(path);
			}
		}

		private void BuildPath(GraphicsPath path) {
			int w = ClientSize.Width, h = ClientSize.Height;

			// The default and Bottom types share the same outline, open to the bottom; for w = 100
			// the top corners are cut between (0,2)-(2,0) and (97,0)-(99,2).
			if (_type == default(ButtonLayoutType)) {
				// The sides run to h + 1, below the client area, so the bottom border line is not
				// visible.
				path.AddLine(0, h + 1, 0, 2);
				path.AddLine(0, 2, 2, 0);
				path.AddLine(2, 0, w - 3, 0);
				path.AddLine(w - 3, 0, w - 1, 2);
				path.AddLine(w - 1, 2, w - 1, h + 1);
			} else if (_type == ButtonLayoutType.Bottom) {
				path.AddLine(0, h + 1, 0, 2);
				path.AddLine(0, 2, 2, 0);
				path.AddLine(2, 0, w - 3, 0);
				path.AddLine(w - 3, 0, w - 1, 2);
				path.AddLine(w - 1, 2, w - 1, h + 1);
			} else if (_type == ButtonLayoutType.Side) {
				// Side tabs are cut at the lower-right corner and are open on the left;
				// CloseFigure joins (0,0) back to the start point.
				path.AddLine(w - 2, 0, w - 2, h - 3);
				path.AddLine(w - 2, h - 3, w - 3, h - 1);
				path.AddLine(w - 3, h - 1, 0, h - 1);
				path.AddLine(0, h - 1, 0, 0);
			}
			path.CloseFigure();
		}

		protected override void OnPaint(PaintEventArgs e) {
			Graphics g = e.Graphics;
			PaintBackground(g);
			PaintImage(g);
			PaintText(g);
			PaintFocusRect(g);

			// Subscribers paint after all built-in drawing, so their output stays on top.
			CustomPaint?.Invoke(this, e);
		}

		public event PaintEventHandler CustomPaint;

		private void PaintImage(Graphics g) {
			// Uses the family-panel setting to pick the hide or show arrow; with height 24 and a
			// 16-pixel image, the arrow sits (24 - 16) / 4 = 2 pixels down.
			if (_type == ButtonLayoutType.Bottom) {
				// Draw the splitter explain updown arrow
				Image splitterImage = Settings.Default.IsFamilyPanelOpen ? Shared.GlobalResources.horizontal_splitter_sm_hide : Shared.GlobalResources.horizontal_splitter_sm_show;
				Rectangle displayRect = this.DisplayRectangle;
				displayRect.X += 16;
				displayRect.Y += (displayRect.Height - splitterImage.Height) / 4;
				displayRect.Width = splitterImage.Width;
				displayRect.Height = splitterImage.Height;

				g.DrawImage(splitterImage, displayRect);

				// Draw the person image
				Image mainSourceImageTinyShadow = Shared.GlobalResources.family_sm;
				Rectangle size = this.DisplayRectangle;
				size.X += 21;
				// Aligns the icon to the bottom of the display area, two pixels lower, and draws
				// it two pixels smaller than its image.
				size.Y += size.Height - mainSourceImageTinyShadow.Height + 2;
				size.Width = mainSourceImageTinyShadow.Width - 2;
				size.Height = mainSourceImageTinyShadow.Height - 2;

				g.DrawImage(mainSourceImageTinyShadow, size);
			} else if (_type == ButtonLayoutType.Side) {
				// Uses the people-index setting to pick the arrow, placed eight pixels from the
				// right edge.
				Image splitterImage = Settings.Default.IsPeopleIndexOpen ? Shared.GlobalResources.vertical_splitter_sm_hide : Shared.GlobalResources.vertical_splitter_sm_show;
				Rectangle displayRect = this.DisplayRectangle;
				displayRect.X += displayRect.Width - 8;
				displayRect.Y += 6;
				displayRect.Width = splitterImage.Width;
				displayRect.Height = splitterImage.Height;

				g.DrawImage(splitterImage, displayRect);

				Image peopleImage = Shared.GlobalResources.index_sm;
				Rectangle size = this.DisplayRectangle;
				size.X += 6;
				size.Y += 10;
				size.Width = peopleImage.Width - 1;
				size.Height = peopleImage.Height - 1;

				g.DrawImage(peopleImage, size);
			}
		}

		private void PaintBackground(Graphics g) {
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Pen borderPen = new Pen(Settings.Default.GrayTextColor, 2f)) {
				using (GraphicsPath path = new GraphicsPath()) {
					BuildPath(path);
					// Hot and Pressed share the lighter fill; other states use the normal control
					// colour.
					var brush = (_state == PushButtonState.Hot || _state == PushButtonState.Pressed) ? new SolidBrush(Settings.Default.ControlLightColor) : new SolidBrush(Settings.Default.ControlColor);
					try {
						g.FillPath(brush, path);
						g.DrawPath(borderPen, path);
						return;
					} catch (ExternalException) {
						return;
					} finally {
						brush.Dispose();
					}
				}
			}
		}

		#region Text
		protected virtual Rectangle TextRectangle {
			get {
				return ClientRectangle;
			}
		}

		private void PaintText(Graphics g) {
			// Adjust the text position to account for the rounded corner (so it does not overlay or partially overlay the rounded corner.
			if (Text != null) {
				var textRect = TextRectangle;
				// Moves the text right by twice the left padding so it clears the rounded corner.
				textRect.X = textRect.X + (Padding.Left * 2);
				textRect.Y += 1;

				TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

				string textToPrint;
				// Mnemonic ampersands are shown only while Alt alone is held; otherwise every
				// ampersand is removed before drawing.
				if (ModifierKeys.ToString() == "Alt") {
					textToPrint = Text;
				} else {
					textToPrint = Text.Replace("&", "");
				}

				TextRenderer.DrawText(g, textToPrint,
					this.Font, textRect, SystemColors.ControlText, flags);
			}
		}
		#endregion

		/// <summary>
		/// Do UI layout here, based on total tab size, etc.
		/// </summary>
		public virtual void UpdateTabSize(List<TabButton> listButtons) {
			if (listButtons.Contains(this) == false) {
				return;
			}
			
			// First figure out the size of the text.
			int textSize = TextRenderer.MeasureText(Text, Font).Width;
			if (MinimumSize.Width > textSize) {
				textSize = MinimumSize.Width;
			}
			
			// When the size is unchanged, neither this tab nor its neighbours are moved.
			if (textSize == Width) {
				return;
			}

			// Then move the others accordingly if there is a change
			for (int iter = listButtons.FindIndex(t => t == this) + 1; iter < listButtons.Count; ++iter) {
				TabButton clsTabButton = listButtons[iter];
				if (clsTabButton != null) {
					System.Drawing.Point clsOldLocation = clsTabButton.Location;
					System.Drawing.Point clsNewLocation = new System.Drawing.Point(clsOldLocation.X + (textSize - Width), clsOldLocation.Y);
					clsTabButton.Location = clsNewLocation;
				}
			}

			// Then resize the current one accordingly.
			Width = textSize;
		}

		private void PaintFocusRect(Graphics g) {
			// Drawn only when focused and not pressed.
			if (State != PushButtonState.Pressed && Focused) {
				int offset = BorderSize;
				Rectangle r = new Rectangle(offset, offset,
					Bounds.Width - offset - Bounds.Height, Bounds.Height - offset * 2);
				ControlPaint.DrawFocusRectangle(g, r);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);

			_state = PushButtonState.Pressed;
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);

			// Once Pressed, entering, leaving or releasing the mouse leaves the state alone; only
			// the State setter changes it again.
			if (PushButtonState.Pressed != _state) {
				_state = PushButtonState.Hot;
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);

			if (PushButtonState.Pressed != _state) {
				_state = PushButtonState.Normal;
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);

			if (PushButtonState.Pressed != _state) {
				_state = PushButtonState.Normal;
				Invalidate();
			}
		}
	}
}
