namespace InstallerLib
{
	/// <summary>What the installer recorded about this copy of the program.</summary>
	public static class RegistryManager
	{
		/// <summary>The Starter edition lacks some features (bookmarks, history, ...); this build is the full edition.</summary>
		public static bool IsStarterEdition => false;

		/// <summary>Whether the installer set the program to start with the system; this build's installer does not.</summary>
		public static bool RegistryOnStartup => false;
	}
}
