/*
 * Keeps story thumbnails as files in an AWT folder under the long-term cache directory, one file
 * per media id. TryGet decodes a file fully into a frozen bitmap, Add writes the bytes of a
 * bitmap's source stream, and Delete and Clean remove one file or all of them. The constructor,
 * Add, TryGet and Delete first recreate the folder if it is missing.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using FTM.Shared;

namespace FTM.UI.Common.AlbumWalkGallery
{
    public class AlbumWalkThumbnailCache
    {
        private const string AlbumWalkThumbnailDirectory = "AWT";

        private readonly string _cacheDirectory;

        public AlbumWalkThumbnailCache()
        {
            _cacheDirectory = Path.Combine(
                FileUtils.LongTermCacheDirectory, 
                AlbumWalkThumbnailDirectory);

            EnsureInitialized();
        }

        private void EnsureInitialized()
        {
            try
            {
                if (!Directory.Exists(_cacheDirectory))
                {
                    Directory.CreateDirectory(_cacheDirectory);
                }
            }
            catch (Exception)
            {
                // Directory exists or not created - but probably exists.
            }
        }

        public string GetFileNameByMediaId(string mediaId)
        {
            // Files are named after the media id with a .png extension, whatever the image format;
            // the id goes into the path unchanged.
            return Path.Combine(_cacheDirectory, mediaId + ".png");
        }

        public void Add(string key, BitmapImage bitmapImage)
        {
            EnsureInitialized();

            try
            {
                var filePath = GetFileNameByMediaId(key);

                // Needs a seekable, still-open StreamSource, such as the memory stream of a
                // freshly downloaded thumbnail. Any failure leaves the cache without the file.
                bitmapImage.StreamSource.Seek(0, SeekOrigin.Begin);

                using (var fs = File.Open(filePath, FileMode.OpenOrCreate))
                {
                    bitmapImage.StreamSource.CopyTo(fs);
                };
            }
            catch (Exception)
            {
                // Not important.
            }
        }

        public bool TryGet(string key, out BitmapImage bitmapImage)
        {
            EnsureInitialized();

            var filePath = GetFileNameByMediaId(key);

            if (!File.Exists(filePath))
            {
                bitmapImage = null;
                return false;
            }

            try
            {
                // OnLoad reads the whole file during EndInit, so the image stays usable after the
                // stream is closed.
                using (var fileStream = new FileStream(filePath, FileMode.Open))
                {
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = fileStream;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                    return true;
                }
            }
            catch (Exception)
            {
                // The load failed.
            }

            bitmapImage = null;
            return false;
        }

        public void Delete(string key)
        {
            EnsureInitialized();

            var file = GetFileNameByMediaId(key);

            if (FileUtils.Exists(file))
            {
                FileUtils.Delete(file);
            }
        }

        /// <summary>
        /// Deletes every file in the folder but leaves the folder itself.
        /// </summary>
        public void Clean()
        {
            try
            {
                if (Directory.Exists(_cacheDirectory))
                {
                    foreach (var file in Directory.GetFiles(_cacheDirectory))
                    {
                        FileUtils.Delete(file);
                    }
                }
            }
            catch (Exception)
            {
                // Directory exists or not created - but probably exists.
            }
        }
    }
}
