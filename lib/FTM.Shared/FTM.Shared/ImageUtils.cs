using System;
using System.IO;
using System.Linq;

namespace FTM.Shared
{
	/// <summary>What kind of media file a name is, by its extension.</summary>
	public static class ImageUtils
	{
		private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff" };

		public static bool IsImage(string fileName)
		{
			return HasExtension(fileName, ImageExtensions);
		}

		/// <summary>A tap file: an AlbumWALK story.</summary>
		public static bool IsTap(string fileName)
		{
			return HasExtension(fileName, ".tap");
		}

		private static bool HasExtension(string fileName, params string[] extensions)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;
			string extension = Path.GetExtension(fileName);
			return extensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
		}
	}
}
