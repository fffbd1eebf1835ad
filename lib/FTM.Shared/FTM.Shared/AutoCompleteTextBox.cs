using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FTM.Shared
{
	/// <summary>
	/// A text box that shows its hint (in the hint colour) while it is empty, offers the entries of
	/// EntryList that start with the typed text in a list below it (Up/Down move, Enter or a click
	/// picks one as SelectedItem), and while the user types shows its hint as a popup above it.
	/// </summary>
	public class AutoCompleteTextBox<T> : TextBox, ISupportInitialize
	{
		private readonly ListBox _list = new ListBox { Visible = false, IntegralHeight = true, TabStop = false };
		private readonly ToolTip _popupHint = new ToolTip();
		private Color _textColor = SystemColors.WindowText;
		private bool _hintShown;
		private bool _picking;

		public AutoCompleteTextBox()
		{
			_list.Click += (s, e) => Pick();
		}

		public IEnumerable<T> EntryList { get; set; }
		public string HintText { get; set; } = string.Empty;
		public Color HintColor { get; set; } = SystemColors.GrayText;
		public BorderStyle PopupBorderStyle { get => _list.BorderStyle; set => _list.BorderStyle = value; }
		public bool PopupEnabled { get; set; } = true;
		public Point PopupOffset { get; set; }
		public Color PopupSelectionBackColor { get; set; } = SystemColors.Highlight;
		public Color PopupSelectionForeColor { get; set; } = SystemColors.HighlightText;
		public int PopupWidth { get; set; } = 300;
		public int VisibleItems { get; set; } = 8;

		/// <summary>The entry picked from the list; typing clears it.</summary>
		public T SelectedItem { get; private set; }

		public bool ListVisible => _list.Visible;

		/// <summary>The text, empty while the hint is shown.</summary>
		public override string Text
		{
			get { return _hintShown ? string.Empty : base.Text; }
			set
			{
				if (!string.IsNullOrEmpty(HintText) && value == HintText)
				{
					DisplayHint();
					return;
				}
				HideHint();
				base.Text = value;
			}
		}

		/// <summary>Shows the hint in place of the text while the box is empty.</summary>
		public void DisplayHint()
		{
			if (string.IsNullOrEmpty(HintText) || (!_hintShown && base.Text.Length > 0 && !Focused))
				return;
			if (!_hintShown)
				_textColor = ForeColor;
			_hintShown = true;
			base.Text = HintText;
			base.ForeColor = HintColor;
		}

		private void HideHint()
		{
			if (!_hintShown)
				return;
			_hintShown = false;
			base.Text = string.Empty;
			base.ForeColor = _textColor == HintColor ? SystemColors.WindowText : _textColor;
		}

		public void ShowPopupHint()
		{
			if (PopupEnabled && Focused && TextLength > 0 && !_hintShown && !string.IsNullOrEmpty(HintText))
				_popupHint.Show(HintText, this, 0, -Height, 3000);
		}

		public void HidePopupHint()
		{
			_popupHint.Hide(this);
		}

		protected override void OnEnter(EventArgs e)
		{
			HideHint();
			base.OnEnter(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			if (!_list.Focused)
				HideList();
			HidePopupHint();
			base.OnLeave(e);
			if (base.Text.Length == 0)
				DisplayHint();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			if (!_picking && !_hintShown)
			{
				SelectedItem = default(T);
				if (Focused)
					ShowList();
			}
			base.OnTextChanged(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (_list.Visible && (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up))
			{
				int index = _list.SelectedIndex + (e.KeyCode == Keys.Down ? 1 : -1);
				_list.SelectedIndex = Math.Max(0, Math.Min(_list.Items.Count - 1, index));
				e.Handled = true;
				return;
			}
			if (_list.Visible && e.KeyCode == Keys.Escape)
			{
				HideList();
				e.Handled = e.SuppressKeyPress = true;
				return;
			}
			base.OnKeyDown(e);
		}

		/// <summary>Enter takes the highlighted entry before the key goes on (to a subclass's or the form's handling).</summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (_list.Visible && keyData == Keys.Return && _list.SelectedIndex >= 0)
				Pick();
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void ShowList()
		{
			string typed = base.Text;
			List<T> matches = EntryList == null || typed.Length == 0 ? new List<T>()
				: EntryList.Where(x => x != null && x.ToString().StartsWith(typed, StringComparison.CurrentCultureIgnoreCase)).ToList();
			Control top = TopLevelControl;
			if (matches.Count == 0 || top == null)
			{
				HideList();
				return;
			}
			_list.Items.Clear();
			foreach (T match in matches)
				_list.Items.Add(match);
			if (_list.Parent != top)
				top.Controls.Add(_list);
			Point below = top.PointToClient(PointToScreen(new Point(PopupOffset.X, Height + PopupOffset.Y)));
			_list.Bounds = new Rectangle(below, new Size(PopupWidth, _list.ItemHeight * Math.Min(VisibleItems, matches.Count) + 4));
			_list.BackColor = BackColor;
			_list.Visible = true;
			_list.BringToFront();
		}

		private void HideList()
		{
			_list.Visible = false;
		}

		private void Pick()
		{
			if (_list.SelectedItem == null)
				return;
			_picking = true;
			SelectedItem = (T)_list.SelectedItem;
			base.Text = SelectedItem.ToString();
			SelectionStart = TextLength;
			_picking = false;
			HideList();
			Focus();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			if (base.Text.Length == 0)
				DisplayHint();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_list.Dispose();
				_popupHint.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
