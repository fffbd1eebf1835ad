using System;
using System.Collections.Generic;
using FTM.Shared.Services.MessageBoxService;

namespace FTM.Shared.Services
{
	/// <summary>
	/// The message box service of the program: the general service plus the standard dialogs.
	/// </summary>
	public interface IFTMMessageBoxService : IMessageBoxService
	{
		IMessageBox CreateStandardDialog(string title,
		                                 string messageText,
		                                 string detailedText,
		                                 Image image,
		                                 IEnumerable<ButtonInfo> leftToRightButtons,
		                                 ButtonInfo defaultButton,
		                                 IntPtr ownerHandle);

		/// <summary>
		/// The detailed text holds "{i}" placeholders that the values fill in when the box is shown.
		/// </summary>
		IMessageBox CreateStandardDialogFormatedDetails(string title,
		                                                string messageText,
		                                                string formatDetailedText,
		                                                string[] formatDetailedValues,
		                                                Image image,
		                                                IEnumerable<ButtonInfo> leftToRightButtons,
		                                                ButtonInfo defaultButton,
		                                                ButtonInfo cancelButton,
		                                                IntPtr ownerHandle);
	}
}
