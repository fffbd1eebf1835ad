using System.Collections.Generic;

namespace FTM.Shared.Services.MessageBoxService
{
	/// <summary>
	/// The buttons of a message box, left to right, with the default and the cancel button.
	/// </summary>
	public interface IMessageBoxButtonsViewModel
	{
		IEnumerable<ButtonInfo> Buttons { get; }

		ButtonInfo DefaultButton { get; }

		ButtonInfo CancelButton { get; }

		void DisableAll();

		void EnableAll();
	}
}
