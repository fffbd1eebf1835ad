namespace FTM.Shared.FileDownloader
{
	/// <summary>
	/// The user's internet connection, as chosen in the general options (Settings.DownloadConnectionSpeed);
	/// the value is the index in that combo box.
	/// </summary>
	public enum DownloadConnectionSpeed
	{
		Broadband = 0,
		DialUp = 1
	}
}
