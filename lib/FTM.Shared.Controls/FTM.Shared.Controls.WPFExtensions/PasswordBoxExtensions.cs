using System.Reflection;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFExtensions
{
	public static class PasswordBoxExtensions
	{
		private static readonly MethodInfo SelectMethod = typeof(PasswordBox).GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// Selects length characters from start; a length of 0 puts the caret at start. PasswordBox
		/// keeps its Select method private, so it is called by reflection.
		/// </summary>
		public static void SetSelection(this PasswordBox passwordBox, int start, int length)
		{
			SelectMethod?.Invoke(passwordBox, new object[] { start, length });
		}
	}
}
