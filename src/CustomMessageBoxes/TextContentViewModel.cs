using FTM.Shared.Services.MessageBoxService;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.CustomMessageBoxes
{
    /// <summary>
    /// View-model class that provides a fidelity with Win32MessageBox, which creates a message box with just a message
    /// (often separate but sometimes all on one line).
    /// </summary>
    public class TextContentViewModel : ViewModelBase, IMessageBoxContentViewModel {
        /// <summary>
        /// Plain string, not FormatedText, so no placeholder substitution or value highlighting is
        /// applied.
        /// </summary>
        private string _messageText;

        /// <summary>
        /// The message that should be shown at the top of the message box window. Often this is the only text that is shown,
        /// and can be wrapped in multi-line text that will display on the table as a standard paragraph.
        /// </summary>
        public string MessageText {
            get { return _messageText; }
            set {
                _messageText = value;
                RaisePropertyChanged("MessageText");
            }
        }
    }
}
