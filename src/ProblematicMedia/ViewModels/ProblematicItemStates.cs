namespace FTM.UI.Common.ProblematicMedia.ViewModels
{
	/// <summary>The state of a row of the failed downloads: not downloaded (its status is the last HTTP error), downloading, downloaded, or dismissed.</summary>
	public enum ProblematicItemStates
	{
		NotDownloaded,
		TryingDownload,
		Download,
		NotNow
	}
}
