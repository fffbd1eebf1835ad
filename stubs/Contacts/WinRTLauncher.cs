// Stand-in for the WinRT launcher (Windows.System.Launcher) the People book's privacy page is
// opened with: the address is handed to the platform's opener (the shell on Windows, xdg-open
// elsewhere). Only the member FTM.UI.Common calls (Contacter.cs).
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Windows.System
{
	public static class Launcher
	{
		/// <summary>Opens the address; false when no program could be started for it.</summary>
		public static Task<bool> LaunchUriAsync(Uri uri)
		{
			try
			{
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					Process.Start(new ProcessStartInfo(uri.ToString()) { UseShellExecute = true });
				else
					Process.Start(new ProcessStartInfo("xdg-open", "\"" + uri + "\"") { UseShellExecute = false });
				return Task.FromResult(true);
			}
			catch (Exception)
			{
				return Task.FromResult(false);
			}
		}
	}
}
