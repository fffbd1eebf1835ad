using System;
using System.Globalization;
using Microsoft.Win32;

namespace InstallerLib
{
	/// <summary>What the installer recorded about this copy of the program, read from the machine's registry.</summary>
	public class RegistryManager
	{
		private const string InstallKey = @"Software\FTM\Install";

		public static RegistryManager Default { get; } = new RegistryManager();

		/// <summary>
		/// The Starter edition lacks some features (bookmarks, history, ...). A copy is the Starter
		/// edition unless the installer recorded another edition for it.
		/// </summary>
		public static bool IsStarterEdition
		{
			get
			{
				string edition = ReadInstallValue("Edition");
				return string.IsNullOrEmpty(edition) || string.Equals(edition, "Starter", StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>Whether the installer set the program to start with the system; with no record, it does not.</summary>
		public static bool RegistryOnStartup
		{
			get { return ReadInstallValue("StartWithSystem") == "1"; }
		}

		/// <summary>The install of this copy: the language the installer recorded (an LCID), else the system's.</summary>
		public FTMInstallEntry GetFTMInstallEntry(bool refresh)
		{
			return new FTMInstallEntry { LanguageCode = ReadInstallValue("LanguageCode") ?? CultureInfo.CurrentUICulture.LCID.ToString(CultureInfo.InvariantCulture) };
		}

		private static string ReadInstallValue(string name)
		{
			IRegistryAccess registry = RegistryAccessHelper.CreateInstance();
			registry.OpenSubkey(RegistryHive.LocalMachine, RegistryView.Default, InstallKey);
			return registry.GetKeyValue(name)?.ToString();
		}
	}

	/// <summary>One install of the program: its language (an LCID as text).</summary>
	public class FTMInstallEntry
	{
		public string LanguageCode { get; set; }
	}
}
