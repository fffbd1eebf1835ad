using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>Which part of the text fast fill completes.</summary>
	public enum FastFillMode
	{
		/// <summary>The word being typed at the end of the text.</summary>
		None
	}

	/// <summary>The word being typed (FillPart) and the text before it.</summary>
	public class FastFillInfo
	{
		public FastFillInfo(string leadingText, string fillPart)
		{
			LeadingText = leadingText;
			FillPart = fillPart;
		}

		public string LeadingText { get; }
		public string FillPart { get; }

		/// <summary>The whole text with the word being typed completed as the suggestion.</summary>
		public string CreateFillSuggestion(string suggestion)
		{
			return LeadingText + suggestion;
		}
	}

	/// <summary>
	/// A text box that raises ReadyForFastFill once the word being typed has FastFillLetterMinimum
	/// letters, so its owner can offer completions (AutoCompleteCustomSource). Enter moves to the
	/// next control (LeaveOnEnter); Escape puts back the text it had when it got the focus
	/// (ResetTextOnEscape).
	/// </summary>
	public class FastFillTextBox : TextBoxEx
	{
		private string _textOnEnter = string.Empty;

		public event EventHandler<EventArgs<FastFillInfo>> ReadyForFastFill;

		public FastFillTextBox()
		{
		}

		public FastFillTextBox(IContainer container) : this()
		{
			container.Add(this);
		}

		public int FastFillLetterMinimum { get; set; } = 3;
		public FastFillMode FastFillMode { get; set; }
		public bool LeaveOnEnter { get; set; }
		public bool ResetTextOnEscape { get; set; }

		/// <summary>Sets the text and makes it the text Escape puts back.</summary>
		public void ResetText(string text)
		{
			Text = text;
			_textOnEnter = text ?? string.Empty;
		}

		protected override void OnEnter(EventArgs e)
		{
			_textOnEnter = Text;
			base.OnEnter(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (!Focused || ReadyForFastFill == null)
				return;
			string typed = Text.Substring(0, Math.Min(SelectionStart, Text.Length));
			int start = typed.LastIndexOf(' ') + 1;
			string word = typed.Substring(start);
			if (word.Length >= FastFillLetterMinimum)
				ReadyForFastFill(this, new EventArgs<FastFillInfo>(new FastFillInfo(typed.Substring(0, start), word)));
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return && LeaveOnEnter)
			{
				e.Handled = e.SuppressKeyPress = true;
				Parent?.SelectNextControl(this, true, true, true, true);
				return;
			}
			if (e.KeyCode == Keys.Escape && ResetTextOnEscape)
			{
				Text = _textOnEnter;
				e.Handled = e.SuppressKeyPress = true;
				return;
			}
			base.OnKeyDown(e);
		}
	}
}
