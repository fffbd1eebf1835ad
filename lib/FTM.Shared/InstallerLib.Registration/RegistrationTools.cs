using System.Collections.Generic;
using Microsoft.Win32;

namespace InstallerLib.Registration
{
	/// <summary>The registration the user gave (name, e-mail "t_email", ...), kept in the user's registry.</summary>
	public static class RegistrationTools
	{
		public const string RegistrationKey = @"Software\FTM\Registration";

		/// <summary>Each value of the registration key as text; null when the program was never registered.</summary>
		public static Dictionary<string, string> GetRegistrationInfo()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistrationKey))
			{
				if (key == null)
					return null;
				Dictionary<string, string> info = new Dictionary<string, string>();
				foreach (string name in key.GetValueNames())
					info[name] = key.GetValue(name)?.ToString();
				return info;
			}
		}
	}
}
