using System;
using System.Configuration;
using System.Diagnostics;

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
	}
}
