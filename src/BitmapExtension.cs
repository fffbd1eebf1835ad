/*
 * Converts GDI+ images into WPF bitmap sources and writes WPF bitmaps to disk in a format chosen
 * by the file extension. The Image overload copies its input into a Bitmap and passes it to the
 * Bitmap overload, which round-trips the pixels through an in-memory PNG that WPF then decodes.
 * Both conversions return null instead of throwing when anything fails. Save encodes into a memory
 * stream first, then copies the bytes to the file, and treats a zero-length file as a full disk.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace  FTM.UI.Common
{
  public static class BitmapExtension
  {
    public static BitmapSource ToBitmapSource(this Image source)
    {
      BitmapSource bitmapSource = null;
      // A null image gives a null result rather than an exception.
      if (source == null) return bitmapSource;

      Bitmap bitmap = null;
      try
      {
        // Copying into a new Bitmap lets any Image subclass go through the Bitmap overload; the
        // copy is disposed in finally because the returned source was decoded from a PNG stream
        // and does not refer to it.
        bitmap = new Bitmap(source);
        bitmapSource = ToBitmapSource(bitmap);
      }
      catch { }
      finally
      {
        if (bitmap != null)
        {
          bitmap.Dispose();
          bitmap = null;
        }
      }
      return bitmapSource;
    }

    public static BitmapSource ToBitmapSource(this Bitmap source)
    {
      try
      {
        using (var memory = new MemoryStream())
        {
          source.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
          // The stream must be rewound after saving, or the decoder would start reading at the end
          // and find no data.
          memory.Position = 0;

          var bitmapImage = new BitmapImage();
          bitmapImage.BeginInit();
          bitmapImage.StreamSource = memory;
          // OnLoad makes EndInit read the whole stream at once, which is required because the
          // using block disposes the MemoryStream as soon as the method returns.
          bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
          bitmapImage.EndInit();

          return bitmapImage;
        }
      }
      catch
      {
      }
      return null;
    }

    public static void Save(this System.Windows.Media.Imaging.BitmapSource renderBitmap, string path)
    {
      if (renderBitmap == null)
      {
        throw new ArgumentNullException();
      }

      // The match ignores case, so "photo.JPG" becomes ".jpg" and is saved as JPEG; any other
      // extension, or none, falls through to PNG.
      switch (System.IO.Path.GetExtension(path).ToLowerInvariant())
      {
        case ".jpeg":
        case ".jpg":
          var jpgEncoder = new JpegBitmapEncoder();
          jpgEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));

          using (MemoryStream ms = new MemoryStream())
          {
            // Encoding into memory before File.Open means an encoder failure throws before
            // FileMode.Create truncates an existing file.
            jpgEncoder.Save(ms);
            ms.Position = 0;
            using (FileStream jpgFile = System.IO.File.Open(path, FileMode.Create))
            {
              ms.CopyTo(jpgFile);

              // A file that is still empty after the copy is reported as a disk-full IOException.
              if (jpgFile.Length == 0)
              {
                // unchecked reinterprets the 32-bit pattern as a signed int so it fits the HResult
                // argument of IOException.
                int win32FullDiskException = unchecked((Int32)(long)0x80070070);
                throw new IOException("There is not enough space on the disk.", win32FullDiskException);
              }
            }
          }
          break;

        case ".bmp":
          var bmpEncoder = new BmpBitmapEncoder();
          bmpEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));

          using (MemoryStream ms = new MemoryStream()) {
            bmpEncoder.Save(ms);
            ms.Position = 0;
            using (FileStream bmpFile = System.IO.File.Open(path, FileMode.Create))
            {
              ms.CopyTo(bmpFile);

              if (bmpFile.Length == 0)
              {
                int win32FullDiskException = unchecked((Int32)(long)0x80070070);
                throw new IOException("There is not enough space on the disk.", win32FullDiskException);
              }
            }
          }
          break;

        case ".gif":
          var gifEncoder = new GifBitmapEncoder();
          gifEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));

          using (MemoryStream ms = new MemoryStream())
          {
            gifEncoder.Save(ms);
            ms.Position = 0;
            using (FileStream gifFile = System.IO.File.Open(path, FileMode.Create))
            {
              ms.CopyTo(gifFile);

              if (gifFile.Length == 0)
              {
                int win32FullDiskException = unchecked((Int32)(long)0x80070070);
                throw new IOException("There is not enough space on the disk.", win32FullDiskException);
              }
            }
          }
          break;

        default:
          var pngEncoder = new PngBitmapEncoder();
          pngEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));

          using (MemoryStream ms = new MemoryStream())
          {
            pngEncoder.Save(ms);
            ms.Position = 0;
            using (FileStream pngFile = System.IO.File.Open(path, FileMode.Create))
            {
              ms.CopyTo(pngFile);

              if (pngFile.Length == 0)
              {
                int win32FullDiskException = unchecked((Int32)(long)0x80070070);
                throw new IOException("There is not enough space on the disk.", win32FullDiskException);
              }
            }
          }
          break;
      }
    }
  }
}
