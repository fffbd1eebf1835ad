namespace FTM.Shared
{
	/// <summary>The colour schemes of the general options (Settings.ColorScheme holds the number).</summary>
	public enum ColorScheme
	{
		Fenbera = 0,
		Windows = 1,
		Classic = 2
	}
}
