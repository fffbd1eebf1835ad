using System;
using FTM.Shared.Services.MessageBoxService;

namespace FTM.Shared.Services
{
	/// <summary>
	/// Builds message box windows from their view models.
	/// </summary>
	public interface IMessageBoxService
	{
		/// <summary>
		/// A box owned by the main window.
		/// </summary>
		IMessageBox CreateMessageBox(IMessageBoxViewModel viewModel);

		/// <summary>
		/// A box owned by the given window; IntPtr.Zero means no owner.
		/// </summary>
		IMessageBox CreateMessageBox(IMessageBoxViewModel viewModel, IntPtr ownerHandle);
	}
}
