using System.Drawing;
using System.IO;

namespace FTM.Shared
{
	public static class ImageUtils
	{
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
