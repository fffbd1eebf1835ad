using System.Globalization;

namespace InstallerLib
{
	/// <summary>What the installer recorded about this copy of the program.</summary>
	public class RegistryManager
	{
		public static RegistryManager Default { get; } = new RegistryManager();

		/// <summary>The Starter edition lacks some features (bookmarks, history, ...); this build is the full edition.</summary>
		public static bool IsStarterEdition => false;

		/// <summary>Whether the installer set the program to start with the system; this build's installer does not.</summary>
		public static bool RegistryOnStartup => false;

		/// <summary>The install of this copy; with no installer here, its language is the system's.</summary>
		public FTMInstallEntry GetFTMInstallEntry(bool refresh)
		{
			return new FTMInstallEntry { LanguageCode = CultureInfo.CurrentUICulture.LCID.ToString(CultureInfo.InvariantCulture) };
		}
	}

	/// <summary>One install of the program: its language (an LCID as text).</summary>
	public class FTMInstallEntry
	{
		public string LanguageCode { get; set; }
	}
}
