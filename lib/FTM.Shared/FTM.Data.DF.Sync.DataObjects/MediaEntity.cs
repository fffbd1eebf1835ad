namespace FTM.Data.DF.Sync.DataObjects
{
	/// <summary>Where a media file stands in the cloud sync.</summary>
	public enum MediaStatus
	{
		NotDownloaded,
		Downloaded
	}

	/// <summary>A media file as the cloud sync keeps it: its own ID, the tree's media ID and its status.</summary>
	public class MediaEntity
	{
		public long Id { get; set; }
		public long? FtmMediaId { get; set; }
		public MediaStatus Status { get; set; }
	}
}
