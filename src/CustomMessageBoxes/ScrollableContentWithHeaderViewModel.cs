using FTM.Shared.Services.MessageBoxService;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.CustomMessageBoxes
{
    /// <summary>
    /// View-model class that provides high fidelity with the original Win32MessageBox, which creates the message box
    /// with a bold header and a message (often separate but sometimes all on one line).
    /// </summary>
    public class ScrollableContentWithHeaderViewModel : ViewModelBase, IMessageBoxHeaderedContentViewModel
    {
        /// <summary>
        /// Same shape as ContentWithHeaderViewModel, but it is a separate type so the view can pick
        /// a scrolling template for long detail text.
        /// </summary>
        private string _headerText;
        private FormatedText _messageText;
        
        /// <summary>
        /// The message that should be shown at the top of the message box window in a header way, bolder than the
        /// <see cref="ScrollableContentWithHeaderViewModel.MessageText"/> property.
        /// </summary>
        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                _headerText = value;
                RaisePropertyChanged("HeaderText");
            }
        }

        /// <summary>
        /// The message that should be shown below the <see cref="ScrollableContentWithHeaderViewModel.HeaderText"/>
        /// property, in a more standard font than the <see cref="ScrollableContentWithHeaderViewModel.HeaderText"/>.
        /// </summary>
        public FormatedText MessageText {
            get { return _messageText; }
            set {
                _messageText = value;
                RaisePropertyChanged("MessageText");
            }
        }
    }
}
