using System;
using System.Configuration;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace FTM.Shared
{
	public sealed partial class Settings
	{
		/// <summary>
		/// Writes every setting to the user's settings file.
		/// </summary>
		public override void Save()
		{
			KeepDefaultValues(this);
			base.Save();
		}

		/// <summary>
		/// Marks every setting still at its default as set to that value, so that saving writes
		/// it: Mono's settings provider writes such a setting as an empty value, which reads back
		/// as an empty string or colour after a restart.
		/// </summary>
		public static void KeepDefaultValues(ApplicationSettingsBase settings)
		{
			foreach (SettingsProperty property in settings.Properties)
			{
				var value = settings[property.Name];
			}
			foreach (SettingsPropertyValue value in settings.PropertyValues)
			{
				if (value.UsingDefaultValue)
				{
					value.PropertyValue = value.PropertyValue;
				}
			}
		}

		/// <summary>
		/// Saves the settings like <see cref="Save"/>, but a failure to write the user's settings
		/// file is traced instead of thrown. Returns true when the settings were saved.
		/// </summary>
		public bool TrySave()
		{
			try
			{
				Save();
				return true;
			}
			catch (Exception ex)
			{
				Trace.TraceWarning("Settings could not be saved: {0}", ex.Message);
				return false;
			}
		}

		/// <summary>
		/// A saved password as the settings file keeps it: encrypted for the current user, so the
		/// file holds no plain text.
		/// </summary>
		private static string Protect(string value)
			=> string.IsNullOrEmpty(value) ? value
				: Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));

		/// <summary>The saved password again; one this user can't decrypt reads as none.</summary>
		private static string Unprotect(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;
			try
			{
				return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
			}
			catch (Exception ex) when (ex is CryptographicException || ex is FormatException)
			{
				return string.Empty;
			}
		}
	}
}
