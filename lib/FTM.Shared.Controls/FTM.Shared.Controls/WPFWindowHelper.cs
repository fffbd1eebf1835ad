using System;
using System.Windows;
using System.Windows.Interop;

namespace FTM.Shared.Controls
{
	public static class WPFWindowHelper
	{
		/// <summary>
		/// Makes the native window the owner of the WPF window.
		/// </summary>
		public static void AddOwner(Window window, IntPtr ownerHandle)
		{
			new WindowInteropHelper(window).Owner = ownerHandle;
		}

		/// <summary>
		/// Takes the icon off the window's title bar.
		/// </summary>
		public static void RemoveIcon(this Window window)
		{
			window.Icon = null;
		}
	}
}
