namespace FTM.Data
{
	/// <summary>The media of a tree, as the photo views ask it.</summary>
	public interface IFtmMediaManager
	{
		/// <summary>Whether the tree holds an image file.</summary>
		bool HasImages { get; }
	}

	/// <summary>A media item cut from another.</summary>
	public interface IFtmCroppedMedia
	{
		/// <summary>Whether only the cut thumbnail is kept, not the file.</summary>
		bool HasThumbnailOnly { get; }
	}
}
