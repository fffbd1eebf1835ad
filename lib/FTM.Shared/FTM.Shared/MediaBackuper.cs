using System.IO;

namespace FTM.Shared
{
	/// <summary>Where the originals of edited photos of the open tree are kept: its media folder's "Originals".</summary>
	public static class MediaBackuper
	{
		public static string BackupDirectory => Path.Combine(FileUtils.GetMediaDirectory(FileUtils.FtmTreeDataFilePath), "Originals");

		/// <summary>The file name of a media item's original: "photo.jpg" of media 7 is "photo_7.jpg".</summary>
		public static string ConstructBackupName(string fileName, long mediaId)
			=> Path.GetFileNameWithoutExtension(fileName) + "_" + mediaId + Path.GetExtension(fileName);
	}
}
