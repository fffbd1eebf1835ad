namespace FTM.UI.Common.CustomMessageBoxes
{
    using FTM.Shared.Services.MessageBoxService;
    using FTM.Shared.ViewModels;

    /// <summary>
    /// View model for displaying an image alongside other content.
    /// </summary>
    public class ImageContentViewModel : ViewModelBase, IMessageBoxImageContentViewModel
    {
        private Image _image;

        /// <summary>
        /// Content is itself a content view model, so layouts nest. For example, an image next to a
        /// ContentWithHeaderViewModel.
        /// </summary>
        private IMessageBoxContentViewModel _content;

        /// <summary>
        /// ImageStyleConverter turns this value into a WPF Style. Unrecognised values render with
        /// the common style.
        /// </summary>
        private ImageStyle _imageStyle;

        /// <summary>
        /// Gets or sets an image.
        /// </summary>
        public Image Image
        {
            get { return this._image; }
            set
            {
                this._image = value;
                this.RaisePropertyChanged(nameof(this.Image));
            }
        }

        /// <summary>
        /// Gets or sets the content next to the image
        /// </summary>
        public IMessageBoxContentViewModel Content
        {
            get { return this._content; }
            set
            {
                this._content = value;
                this.RaisePropertyChanged(nameof(this.Content));
            }
        }

        /// <summary>
        /// Gets or sets the style of the image.
        /// </summary>
        public ImageStyle ImageStyle
        {
            get { return this._imageStyle; }
            set
            {
                this._imageStyle = value;
                this.RaisePropertyChanged(nameof(this.ImageStyle));
            }
        }
    }
}
