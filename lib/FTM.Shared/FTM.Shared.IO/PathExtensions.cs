using System.IO;

namespace FTM.Shared.IO
{
	/// <summary>Paths as strings: their extension and the free space of their drive.</summary>
	public static class PathExtensions
	{
		public static string GetExtension(this string path)
		{
			return Path.GetExtension(path);
		}

		/// <summary>The bytes free on the drive of the path; null when that can't be told.</summary>
		public static long? AvailableDiskSpace(this string path)
		{
			try
			{
				return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
			}
			catch
			{
				return null;
			}
		}
	}
}
