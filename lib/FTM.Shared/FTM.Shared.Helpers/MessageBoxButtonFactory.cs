using System;
using System.Threading.Tasks;
using FTM.Shared.Services;
using FTM.Shared.Services.MessageBoxService;

namespace FTM.Shared.Helpers
{
	/// <summary>
	/// Builds message box buttons that close the box with their own index.
	/// </summary>
	public static class MessageBoxButtonFactory
	{
		/// <summary>
		/// Runs the action, then closes the box.
		/// </summary>
		public static ButtonInfo CreateClosingButton(string text, Action<IMessageBox, int> onClick)
		{
			return new ButtonInfo(text, (box, index) =>
			{
				onClick?.Invoke(box, index);
				box.Close(index);
			}, ButtonInfo.HorizontalAlignment.Left);
		}

		/// <summary>
		/// Starts the action, then closes the box without waiting for the action's task.
		/// </summary>
		public static ButtonInfo CreateClosingButton(string text, Func<Task> onClick = null,
			ButtonInfo.HorizontalAlignment alignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return new ButtonInfo(text, (box, index) =>
			{
				onClick?.Invoke();
				box.Close(index);
			}, alignment);
		}

		/// <summary>
		/// Closes the box, then runs the action, so whatever the action shows comes after the box.
		/// </summary>
		public static ButtonInfo CreateClosingFirstButton(string text, Action<IMessageBox, int> onClick = null,
			ButtonInfo.HorizontalAlignment alignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return new ButtonInfo(text, (box, index) =>
			{
				box.Close(index);
				onClick?.Invoke(box, index);
			}, alignment);
		}
	}
}
