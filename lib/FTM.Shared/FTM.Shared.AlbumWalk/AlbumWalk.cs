using System;
using System.Collections.Generic;

namespace FTM.Shared.AlbumWalk
{
	/// <summary>An AlbumWALK album of the cloud gallery: its stories (taps) in album order.</summary>
	public interface IAWTapAlbum
	{
		string Id { get; }

		string Name { get; }

		DateTime CreationDate { get; }

		DateTime ModificationDate { get; }

		IList<AWTapData> Taps { get; }
	}

	/// <summary>A story (tap) of an album: its file and the media it plays.</summary>
	public class AWTapData
	{
		public AWTapFile TapFile { get; set; }

		/// <summary>The media the story plays: server id, file name and whether it is a video.</summary>
		public IList<(string mediaId, string fileName, bool isVideo)> Media { get; set; } = new List<(string, string, bool)>();
	}

	/// <summary>The file of a story on the server.</summary>
	public class AWTapFile
	{
		public string ServerId { get; set; }

		public string Name { get; set; }

		public DateTime CreationDate { get; set; }

		public DateTime ModificationDate { get; set; }

		/// <summary>The server id of the story's thumbnail.</summary>
		public string ThumbnailMediaId { get; set; }

		/// <summary>Where the thumbnail is kept once downloaded; null until then.</summary>
		public string CachedThumbnailFilePath { get; set; }
	}
}
