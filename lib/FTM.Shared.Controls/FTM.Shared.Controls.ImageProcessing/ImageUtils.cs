using System.IO;
using System.Windows.Media.Imaging;

namespace FTM.Shared.Controls.ImageProcessing
{
	public static class ImageUtils
	{
		/// <summary>The picture in the bytes (any format WPF decodes), loaded at once.</summary>
		public static BitmapImage BitmapImageFromBytes(byte[] bytes)
		{
			var image = new BitmapImage();
			using (var stream = new MemoryStream(bytes))
			{
				image.BeginInit();
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.StreamSource = stream;
				image.EndInit();
			}
			return image;
		}

		/// <summary>A WPF copy of the GDI+ bitmap; null for null.</summary>
		public static BitmapSource GdiBitmapToImageSource(System.Drawing.Bitmap bitmap)
		{
			if (bitmap == null)
				return null;
			using (var stream = new MemoryStream())
			{
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				return BitmapImageFromBytes(stream.ToArray());
			}
		}

		/// <summary>A GDI+ copy of the WPF bitmap; null for null.</summary>
		public static System.Drawing.Bitmap BitmapSourceToBitmap(BitmapSource source)
		{
			if (source == null)
				return null;
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(source));
			using (var stream = new MemoryStream())
			{
				encoder.Save(stream);
				stream.Position = 0;
				using (var bitmap = new System.Drawing.Bitmap(stream))
					return new System.Drawing.Bitmap(bitmap);
			}
		}

		/// <summary>The picture of the file, not keeping the file open; null when it can't be read.</summary>
		public static System.Drawing.Bitmap GdiImageFromFile(string filePath)
		{
			if (!File.Exists(filePath))
				return null;
			try
			{
				using (var image = System.Drawing.Image.FromFile(filePath))
					return new System.Drawing.Bitmap(image);
			}
			catch (System.Exception)
			{
				return null;
			}
		}
	}
}
