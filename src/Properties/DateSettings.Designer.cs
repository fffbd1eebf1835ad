namespace FTM.UI.Common.Properties
{
	/// <summary>
	/// Date settings of the module, kept per user by ApplicationSettingsBase.
	/// </summary>
	[global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
	internal sealed partial class DateSettings : global::System.Configuration.ApplicationSettingsBase
	{
		private static DateSettings defaultInstance = ((DateSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DateSettings())));

		public static DateSettings Default
		{
			get { return defaultInstance; }
		}
	}
}
