using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace FTM.UI.WindowCustomizer
{
	/// <summary>
	/// Title-bar changes to WPF windows. A window without a native handle yet is changed once it
	/// gets one.
	/// </summary>
	public static class WindowHelper
	{
		private const int GWL_STYLE = -16;
		private const int GWL_EXSTYLE = -20;
		private const int WS_MAXIMIZEBOX = 0x10000;
		private const int WS_MINIMIZEBOX = 0x20000;
		private const int WS_EX_DLGMODALFRAME = 0x0001;
		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SWP_FRAMECHANGED = 0x0020;

		[DllImport("user32.dll")]
		private static extern int GetWindowLong(IntPtr hWnd, int index);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);

		[DllImport("user32.dll")]
		private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int width, int height, uint flags);

		/// <summary>
		/// Makes the WinForms form the owner of the WPF window.
		/// </summary>
		public static void SetOwner(this Window window, System.Windows.Forms.Form owner)
		{
			if (owner != null)
			{
				new WindowInteropHelper(window).Owner = owner.Handle;
			}
		}

		/// <summary>
		/// Takes the icon off the title bar.
		/// </summary>
		public static void HideIcon(this Window window)
		{
			window.Icon = null;
			OnHandle(window, handle =>
			{
				SetWindowLong(handle, GWL_EXSTYLE, GetWindowLong(handle, GWL_EXSTYLE) | WS_EX_DLGMODALFRAME);
				SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
			});
		}

		public static void DisableMinimize(this Window window)
		{
			OnHandle(window, handle => SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_MINIMIZEBOX));
		}

		public static void DisableMaximize(this Window window)
		{
			OnHandle(window, handle => SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_MAXIMIZEBOX));
		}

		/// <summary>
		/// Runs the change now when the window has a handle, else when it gets one. Only Windows
		/// has the title bar these change.
		/// </summary>
		private static void OnHandle(Window window, Action<IntPtr> change)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return;
			}

			IntPtr handle = new WindowInteropHelper(window).Handle;
			if (handle != IntPtr.Zero)
			{
				change(handle);
			}
			else
			{
				window.SourceInitialized += (sender, e) => change(new WindowInteropHelper(window).Handle);
			}
		}
	}
}
