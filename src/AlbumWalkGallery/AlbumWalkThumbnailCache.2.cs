/*
 * Stores album walk thumbnails as files named after their media id with a .png extension, in an
 * AWT folder under the shared temp directory. Every call first ensures that folder exists. I/O
 * failures are swallowed, so Add silently skips and TryGet reports a miss. The raw downloaded
 * bytes are copied as-is, whatever their format.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace FTM.UI.Common.AlbumWalkGallery
{
    public class AlbumWalkThumbnailCache
    {
        private const string AlbumWalkThumbnailDirectory = "AWT";

        private readonly string _cacheDirectory;

        public AlbumWalkThumbnailCache()
        {
            _cacheDirectory = Path.Combine(Shared.FileUtils.TempDirectory, AlbumWalkThumbnailDirectory);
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
            catch
            {
            }
        }

        private string GetFileNameByMediaId(string mediaId)
        {
            return Path.Combine(_cacheDirectory, $"{mediaId}.png");
        }

        public void Add(string key, BitmapImage bitmapImage)
        {
            EnsureInitialized();
            try
            {
                var fileName = GetFileNameByMediaId(key);
                // Decoding at EndInit read the stream to its end, so it is rewound first; this
                // requires the caller's stream to still be open.
                bitmapImage.StreamSource.Seek(0, SeekOrigin.Begin);
                using (var stream = System.IO.File.Open(fileName, System.IO.FileMode.OpenOrCreate))
                {
                    bitmapImage.StreamSource.CopyTo(stream);
                }
            }
            catch
            {
            }
        }

        public bool TryGet(string key, out BitmapImage bitmapImage)
        {
            EnsureInitialized();
            var fileName = GetFileNameByMediaId(key);
            if (!File.Exists(fileName))
            {
                bitmapImage = null;
                return false;
            }
            try
            {
                // OnLoad reads the whole file during EndInit, so the image stays valid after the
                // file stream is closed; Freeze makes it usable across threads.
                using (var fileStream = new FileStream(fileName, FileMode.Open))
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
            catch
            {
                bitmapImage = null;
                return false;
            }
        }
    }
}
