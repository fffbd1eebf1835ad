namespace FTM.Shared.Services
{
	/// <summary>
	/// A message box window.
	/// </summary>
	public interface IMessageBox
	{
		/// <summary>
		/// Shows the box modally; returns the index of the button that closed it, or null when it
		/// was closed another way.
		/// </summary>
		int? ShowDialog();

		/// <summary>
		/// Closes the box with the given button index as its result.
		/// </summary>
		void Close(int? resultButtonIndex = null);

		/// <summary>
		/// Shows the wait cursor and disables the buttons and the close box.
		/// </summary>
		void Disable();

		void Enable();
	}
}
