/*
 * Content view model that pairs a main content view model with a footer content view model, both
 * nestable IMessageBoxContentViewModel instances, and raises a change notification whenever either
 * is replaced so the bound view can swap it.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    using FTM.Shared.Services.MessageBoxService;
    using FTM.Shared.ViewModels;
    using JetBrains.Annotations;

    public class ContentWithFooterViewModel : ViewModelBase, IMessageBoxContentViewModel
    {
        private IMessageBoxContentViewModel _footer;
        private IMessageBoxContentViewModel _content;

        [UsedImplicitly]
        public IMessageBoxContentViewModel Content
        {
            get { return this._content; }
            set
            {
                this._content = value;
                this.RaisePropertyChanged(nameof(this.Content));
            }
        }

        [UsedImplicitly]
        public IMessageBoxContentViewModel Footer
        {
            get { return this._footer; }
            set
            {
                this._footer = value;
                this.RaisePropertyChanged(nameof(this.Footer));
            }
        }
    }
}
