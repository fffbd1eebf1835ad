using System;
using System.Drawing;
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

		public const int ThumbnailSize = 96;

		/// <summary>A thumbnail (at most ThumbnailSize pixels a side, in proportion) of the picture
		/// file; null when the file is not a picture that can be read.</summary>
		public static object CreateThumbnail(string fileName)
		{
			if (!File.Exists(fileName))
				return null;
			try
			{
				using (Image image = Image.FromFile(fileName))
				{
					double scale = System.Math.Min(1.0, (double)ThumbnailSize / System.Math.Max(image.Width, image.Height));
					return new Bitmap(image, System.Math.Max(1, (int)(image.Width * scale)), System.Math.Max(1, (int)(image.Height * scale)));
				}
			}
			catch (System.Exception)
			{
				return null;
			}
		}
	}
}
