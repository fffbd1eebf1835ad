/*
 * Extends SplitContainer with panel minimum sizes applied during layout, a relative splitter move
 * that is flagged while it runs, and focus restoration around mouse drags of the splitter. On left
 * mouse down it records the form's focused control and, for text boxes, its selection; on mouse up
 * it restores the selection and focus, since clicking the splitter moves focus to the container.
 * With nothing recorded, mouse up selects the container itself.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.UI.Common {
#pragma warning disable DesignerCategory
	[ToolboxItem(false)]
	public partial class SplitContainerEx : SplitContainer {
		/// <summary>
		/// Stored here and pushed to the base class on each layout instead of being set directly.
		/// </summary>
		private int m_iPanel1MinSize = 5;
		private int m_iPanel2MinSize = 25;
		private int _txtSelectStart;
		private int _txtSelectLength;
		private Control m_clsFocusedControl;

		/// <summary>Gets / sets the minumum size allowed for panel1.</summary>
		[Description("Gets / sets the minimum size allowed for panel1.")]
		[Category("Appearance")]
		public int Panel1MinSize {
			get { return m_iPanel1MinSize; }
			set { m_iPanel1MinSize = value; }
		}

		/// <summary>Gets / sets the minumum size allowed for panel2.</summary>
		[Description("Gets / sets the minimum size allowed for panel2.")]
		[Category("Appearance")]
		public int Panel2MinSize {
			get { return m_iPanel2MinSize; }
			set { m_iPanel2MinSize = value; }
		}

		/// <summary>
		/// True only while MoveSplitter is assigning SplitterDistance, so code reacting to that
		/// move can tell it apart from a user drag.
		/// </summary>
		public bool SplitterMovingProgrammaticaly { get; private set; }

		/// <summary>
		/// Relative move: a distance of -20 moves the splitter 20 pixels toward Panel1.
		/// </summary>
		public void MoveSplitter(int distance) {
			SplitterMovingProgrammaticaly = true;
			SplitterDistance += distance;
			SplitterMovingProgrammaticaly = false;
		}

		protected override void OnLayout(LayoutEventArgs e) {
			// Layout is skipped while the form is minimized, where the collapsed size would not
			// fit the minimum panel sizes.
			if (this.FindForm()?.WindowState == FormWindowState.Minimized)
			{
				return;
			}

			base.OnLayout(e);
			// The base setters can throw when a minimum size does not fit the current size; the
			// failure is ignored and the value is tried again on the next layout.
			try {
				base.Panel1MinSize = m_iPanel1MinSize;
			} catch { }
			try {
				base.Panel2MinSize = m_iPanel2MinSize;
			} catch { }
		}

		/// <summary>
		/// Follows the chain of controls that contain focus, returning either the focused control
		/// or a focus-containing control with no children; null when nothing in the collection
		/// holds focus.
		/// </summary>
		public static Control GetFocusedControl(Control.ControlCollection Controls) {
			foreach (Control clsControl in Controls) {
				if (clsControl.Focused == true) {
					return clsControl;
				} else if (clsControl.ContainsFocus == true) {
					if (clsControl.Controls.Count == 0) {
						return clsControl;
					} else {
						// Only the first child holding focus is followed, and its result is
						// returned even if it is null.
						return GetFocusedControl(clsControl.Controls);
					}
				}
			}

			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				// Captured before base handling, which starts the splitter drag.
				m_clsFocusedControl = GetFocusedControl(this.FindForm().Controls);
				if (m_clsFocusedControl != null) {
					RichTextBox clsRichTextBox = m_clsFocusedControl as RichTextBox;
					TextBox clsTextBox = m_clsFocusedControl as TextBox;
					if (clsRichTextBox != null) {
						_txtSelectStart = clsRichTextBox.SelectionStart;
						_txtSelectLength = clsRichTextBox.SelectionLength;
					} else if (clsTextBox != null) {
						_txtSelectStart = clsTextBox.SelectionStart;
						_txtSelectLength = clsTextBox.SelectionLength;
					} else {
						// Non-text controls reset the saved selection to zero.
						_txtSelectLength = _txtSelectStart = 0;
					}
				}
			}

			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			if (m_clsFocusedControl == null) {
				this.Select();
			} else {
				RichTextBox clsRichTextBox = m_clsFocusedControl as RichTextBox;
				TextBox clsTextBox = m_clsFocusedControl as TextBox;
				if (clsRichTextBox != null) {
					clsRichTextBox.SelectionStart = _txtSelectStart;
					clsRichTextBox.SelectionLength = _txtSelectLength;
				} else if (clsTextBox != null) {
					clsTextBox.SelectionStart = _txtSelectStart;
					clsTextBox.SelectionLength = _txtSelectLength;
				}

				// Focus is given back after the selection is restored, and the saved control is
				// cleared so the next mouse up starts fresh.
				m_clsFocusedControl.Focus();

				m_clsFocusedControl = null;
			}
		}
	}
}
