/*
 * These are gallery view models for albums and their stories, with the name, dates and thumbnail
 * in a shared base. Whoever builds an item hands it two callbacks. One returns a thumbnail for the
 * item, which stores it once the task completes. The other loads a story's tap file when
 * PlayCommand runs. An album creates one story item per tap and passes each the same callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using FTM.Shared.AlbumWalk;
using FTM.Shared.AlbumWalk.Interfaces;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.AlbumWalkGallery
{
    public enum AWGalleryItemType
    {
        Album,
        Story
    }

    /// <summary>
    /// A story's tap file: not loaded (the start, or a failed or cancelled load), loading, loaded.
    /// </summary>
    public enum AWGalleryStoryItemState
    {
        TapNotLoaded,
        TapLoading,
        TapLoaded
    }

    /// <summary>
    /// An album or story of the gallery, with what the gallery sorts by; its thumbnail comes from
    /// the gallery's loader.
    /// </summary>
    public abstract class AWGalleryItemVM : ViewModelBase
    {
        /// <summary>
        /// This may be null, in which case LoadThumbnail leaves Thumbnail unset.
        /// </summary>
        private readonly Func<AWGalleryItemVM, Task<ImageSource>> _loadThumbnail;

        protected AWGalleryItemVM(Func<AWGalleryItemVM, Task<ImageSource>> loadThumbnail)
        {
            _loadThumbnail = loadThumbnail;
        }

        public abstract AWGalleryItemType Type { get; }

        public abstract string UserEnteredName { get; }

        public string DisplayName => UserEnteredName ?? string.Empty;

        public abstract DateTime CreatedDateOriginal { get; }

        public abstract DateTime ModifiedDateOriginal { get; }

        public ImageSource Thumbnail
        {
            get => Get<ImageSource>();
            private set => Set(value);
        }

        /// <summary>
        /// Because the method is async void, the calling constructor carries on before the image is
        /// ready, and Thumbnail is set only when the loader's task completes.
        /// </summary>
        protected async void LoadThumbnail()
        {
            if (_loadThumbnail != null)
            {
                Thumbnail = await _loadThumbnail(this);
            }
        }
    }

    /// <summary>An album and its stories, in album order.</summary>
    public class AWGalleryAlbumItemVM : AWGalleryItemVM
    {
        public AWGalleryAlbumItemVM(IAWTapAlbum album, Func<AWGalleryItemVM, Task<ImageSource>> loadThumbnail, Action<AWGalleryItemVM> loadTapFile)
            : base(loadThumbnail)
        {
            AWTapAlbum = album;
            // A null Taps gives no stories. The index is the tap's position, so the third tap gets
            // StoryIndexInAlbum 2. ToList builds every story now, and each story starts its own
            // thumbnail load in its constructor, before the album's load below.
            Stories = (album.Taps ?? new List<AWTapData>()).Select((tap, index) => new AWGalleryStoryItemVM(this, tap, index, loadThumbnail, loadTapFile)).ToList();
            LoadThumbnail();
        }

        public IAWTapAlbum AWTapAlbum { get; }

        public IReadOnlyList<AWGalleryStoryItemVM> Stories { get; }

        public override AWGalleryItemType Type => AWGalleryItemType.Album;

        public override string UserEnteredName => AWTapAlbum.Name;

        public override DateTime CreatedDateOriginal => AWTapAlbum.CreationDate;

        public override DateTime ModifiedDateOriginal => AWTapAlbum.ModificationDate;
    }

    /// <summary>A story of an album; Play loads its tap file through the gallery.</summary>
    public class AWGalleryStoryItemVM : AWGalleryItemVM
    {
        private readonly Action<AWGalleryItemVM> _loadTapFile;

        public AWGalleryStoryItemVM(AWGalleryAlbumItemVM album, AWTapData tap, int index, Func<AWGalleryItemVM, Task<ImageSource>> loadThumbnail, Action<AWGalleryItemVM> loadTapFile)
            : base(loadThumbnail)
        {
            AlbumItem = album;
            AWTapData = tap;
            StoryIndexInAlbum = index;
            _loadTapFile = loadTapFile;
            // This is called last, after every field is set, because the loader receives this
            // item.
            LoadThumbnail();
        }

        public AWGalleryAlbumItemVM AlbumItem { get; }

        public AWTapData AWTapData { get; }

        public int StoryIndexInAlbum { get; }

        /// <summary>
        /// Like the name and the dates, this is read from TapFile on each access rather than
        /// stored.
        /// </summary>
        public string ThumbnailServerMediaId => AWTapData.TapFile.ThumbnailMediaId;

        public override AWGalleryItemType Type => AWGalleryItemType.Story;

        public override string UserEnteredName => AWTapData.TapFile.Name;

        public override DateTime CreatedDateOriginal => AWTapData.TapFile.CreationDate;

        public override DateTime ModifiedDateOriginal => AWTapData.TapFile.ModificationDate;

        public AWGalleryStoryItemState State
        {
            get => Get<AWGalleryStoryItemState>();
            set => Set(value);
        }

        /// <summary>
        /// Both this and State can be set from outside; this class never changes either of them.
        /// </summary>
        public IAlbumWalkTapFile AlbumWalkTapFile
        {
            get => Get<IAlbumWalkTapFile>();
            set => Set(value);
        }

        /// <summary>
        /// The command hands this story to the tap-file callback, and does nothing when that
        /// callback is null.
        /// </summary>
        public ICommand PlayCommand => Get<ICommand>() ?? CreateCommand(() => _loadTapFile?.Invoke(this));
    }
}
