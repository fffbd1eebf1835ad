namespace FTM.UI.Common.Properties
{
	internal sealed partial class Settings
	{
		/// <summary>
		/// Writes every setting to the user's settings file, those still at their default too.
		/// </summary>
		public override void Save()
		{
			FTM.Shared.Settings.KeepDefaultValues(this);
			base.Save();
		}
	}
}
