/*
 * Content view model holding a plain header string, a formatted message body and a
 * ContentWithHeaderStyle value, each raising a change notification when set so the bound view
 * updates.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    using FTM.Shared.Services.MessageBoxService;
    using FTM.Shared.ViewModels;

    public class ContentWithHeaderViewModel : ViewModelBase, IMessageBoxHeaderedContentViewModel
    {
        private string _headerText;

        private FormatedText _messageText;

        /// <summary>
        /// Keeps the enum's default value until a caller sets it.
        /// </summary>
        private ContentWithHeaderStyle _style;

        public ContentWithHeaderStyle Style
        {
            get { return this._style; }
            set
            {
                this._style = value;
                this.RaisePropertyChanged(nameof(this.Style));
            }
        }

        public string HeaderText
        {
            get { return this._headerText; }
            set
            {
                this._headerText = value;
                this.RaisePropertyChanged(nameof(this.HeaderText));
            }
        }

        public FormatedText MessageText
        {
            get { return this._messageText; }
            set
            {
                this._messageText = value;
                this.RaisePropertyChanged(nameof(this.MessageText));
            }
        }
    }
}
