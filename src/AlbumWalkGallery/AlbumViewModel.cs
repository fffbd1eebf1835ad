/*
 * Holds one album item for a WPF view: the media id, a thumbnail fetched lazily and frozen, and
 * text fields stored through the base class Get/Set helpers. Setting Filename parses the name into
 * FilenameWithoutExtension, UserEnteredName and StoryIndexInAlbum. Changes to Caption or
 * FilenameWithoutExtension notify DisplayName, which prefers a non-blank caption.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.AlbumWalkGallery
{
    public class AlbumViewModel : ViewModelBase
    {
        private ImageSource _thumbnail;
        private Func<string, Task<ImageSource>> _getThumbnailFunc;
        private const int Loading = 1;
        private const int NotLoading = 0;
        /// <summary>
        /// Flips once from NotLoading to Loading and is never reset, so at most one thumbnail fetch
        /// runs per instance, even if that fetch yields null.
        /// </summary>
        private int _loadingState = NotLoading;

        public AlbumViewModel(string mediaId, Func<string, Task<ImageSource>> getThumbnailFunc)
        {
            this.MediaId = mediaId;
            _getThumbnailFunc = getThumbnailFunc;
        }

        public string MediaId { get; }

        public ImageSource Thumbnail
        {
            get
            {
                if (_thumbnail != null) return _thumbnail;

                // Only the first caller wins the swap and starts the fetch; later callers get null
                // until the image is cached.
                if (Interlocked.CompareExchange(ref _loadingState, Loading, NotLoading) != NotLoading)
                {
                    return null;
                }

                // The fetch usually finishes after this returns, so the first read gets null; the
                // setter's change notification then makes bindings read the cached image.
                GetThumbnail();
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
                RaisePropertyChanged(nameof(Thumbnail));
            }
        }

        private async void GetThumbnail()
        {
            var thumbnail = await _getThumbnailFunc(MediaId);
            // Freezing makes the image read-only and usable from threads other than the one that
            // created it.
            thumbnail?.Freeze();
            Thumbnail = thumbnail;
        }

        public string Description
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public int SpotsNumber
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public string Filename
        {
            get { return Get<string>(); }
            set
            {
                Set(value);

                try
                {
                    FilenameWithoutExtension = Path.GetFileNameWithoutExtension(value);

                    // A null Filename yields null here, which leaves the previous name and index
                    // in place.
                    if (FilenameWithoutExtension == null) return;

                    // "Grandma Rose 3.jpg" gives name "Grandma Rose" and index 3. "Trip to
                    // Bath.jpg" gives name "Trip to Bath" and index 0.
                    var parts = FilenameWithoutExtension.Split(' ');
                    // Any integer in the last word counts, so a final word of -2 gives index -2,
                    // while a one-word name such as 7 is kept whole with index 0.
                    if (parts.Length <= 1 || !int.TryParse(parts.Last(), out var n))
                    {
                        UserEnteredName = FilenameWithoutExtension;
                        StoryIndexInAlbum = 0;
                    }
                    else
                    {
                        UserEnteredName = string.Join(" ", parts.Take(parts.Length - 1));
                        StoryIndexInAlbum = n;
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }

        public string FilenameWithoutExtension
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        public string Caption
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                RaisePropertyChanged(nameof(DisplayName));
            }
        }

        public string DisplayName => string.IsNullOrWhiteSpace(Caption) ? FilenameWithoutExtension : Caption;

        public string UserEnteredName
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        public int StoryIndexInAlbum
        {
            get { return Get<int>(); }
            private set { Set(value); }
        }
    }
}
