namespace InstallerLib
{
	/// <summary>What the installer recorded about this copy of the program.</summary>
	public static class RegistryManager
	{
		/// <summary>The Starter edition lacks some features (bookmarks, history, ...); this build is the full edition.</summary>
		public static bool IsStarterEdition => false;
	}
}
