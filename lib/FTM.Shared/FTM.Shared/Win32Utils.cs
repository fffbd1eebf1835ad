using System;
using System.Runtime.InteropServices;

namespace FTM.Shared
{
	public static class Win32Utils
	{
		/// <summary>
		/// WM_SYSCOMMAND values that start sizing a window from one of its edges.
		/// </summary>
		public enum ResizeDirection
		{
			BottomRight = 0xF008
		}

		private const uint SC_CLOSE = 0xF060;
		private const uint MF_BYCOMMAND = 0x0;
		private const uint MF_ENABLED = 0x0;
		private const uint MF_GRAYED = 0x1;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);

		[DllImport("user32.dll")]
		private static extern int EnableMenuItem(IntPtr hMenu, uint item, uint enable);

		/// <summary>
		/// Enables or greys the close box of the window's title bar. Only Windows has one to change.
		/// </summary>
		public static void EnableCloseButtonInTitleBar(IntPtr hWnd, bool enable)
		{
			if (hWnd == IntPtr.Zero || Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return;
			}

			IntPtr menu = GetSystemMenu(hWnd, false);
			if (menu != IntPtr.Zero)
			{
				EnableMenuItem(menu, SC_CLOSE, MF_BYCOMMAND | (enable ? MF_ENABLED : MF_GRAYED));
			}
		}
	}

	public static class Win32API
	{
		/// <summary>
		/// The handle of the active form of this program, or IntPtr.Zero when none is active.
		/// </summary>
		public static IntPtr GetActiveWindow()
		{
			var form = System.Windows.Forms.Form.ActiveForm;
			return form != null ? form.Handle : IntPtr.Zero;
		}
	}

	public static class Win32
	{
		[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "FindWindowEx")]
		private static extern IntPtr NativeFindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

		/// <summary>The child window of the given class after childAfter; IntPtr.Zero when none, and off Windows, where windows have no classes.</summary>
		public static IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return IntPtr.Zero;
			}
			return NativeFindWindowEx(parent, childAfter, className, windowName);
		}
	}
}
