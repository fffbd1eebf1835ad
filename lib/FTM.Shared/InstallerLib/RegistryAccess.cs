using System;
using Microsoft.Win32;

namespace InstallerLib
{
	/// <summary>Reads values of one registry key.</summary>
	public interface IRegistryAccess
	{
		/// <summary>Opens the key for reading; a missing key leaves nothing open.</summary>
		void OpenSubkey(RegistryHive hive, RegistryView view, string subkey);

		/// <summary>The value of the open key; null when the key or the value is missing.</summary>
		object GetKeyValue(string name);
	}

	public static class RegistryAccessHelper
	{
		public static IRegistryAccess CreateInstance()
		{
			return new RegistryAccess();
		}

		private class RegistryAccess : IRegistryAccess
		{
			private RegistryKey _key;

			public void OpenSubkey(RegistryHive hive, RegistryView view, string subkey)
			{
				_key?.Dispose();
				using (RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
				{
					_key = root.OpenSubKey(subkey);
				}
			}

			public object GetKeyValue(string name)
			{
				return _key?.GetValue(name);
			}
		}
	}
}
