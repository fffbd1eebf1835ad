using System;

namespace FTM.Shared.Services.MessageBoxService
{
	/// <summary>
	/// A message box button: its text, its side, and what a click does. The click is given the box
	/// and the button's index in the box's button list.
	/// </summary>
	public class ButtonInfo
	{
		public enum HorizontalAlignment
		{
			Left,
			Right
		}

		public ButtonInfo(string text, Action<IMessageBox, int> onClick, HorizontalAlignment alignment)
		{
			Text = text;
			OnClick = onClick;
			Alignment = alignment;
		}

		public string Text { get; }

		public HorizontalAlignment Alignment { get; }

		/// <summary>
		/// Run when the button is clicked; null does nothing.
		/// </summary>
		public Action<IMessageBox, int> OnClick { get; }
	}
}
