namespace FTM.UI.Common.CustomMessageBoxes
{
    using FTM.Shared.Services.MessageBoxService;
    using FTM.Shared.ViewModels;

    public class DoNotShowAgainViewModel : ViewModelBase, IMessageBoxContentViewModel
    {
        /// <summary>
        /// Defaults to the localized resource text. Callers may replace it with a different label.
        /// </summary>
        private string _label = FTM.UI.Common.Properties.Resources.DontShowAgain;

        private bool _isDoNotShowAgain;

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label
        {
            get { return this._label; }
            set
            {
                this._label = value;
                this.RaisePropertyChanged(nameof(this.Label));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog should not be shown again
        /// the next time it would be opened.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the dialog should not be shown again; otherwise, <c>false</c>.
        /// </value>
        public bool IsDoNotShowAgain
        {
            get { return this._isDoNotShowAgain; }
            set
            {
                this._isDoNotShowAgain = value;
                this.RaisePropertyChanged(nameof(this.IsDoNotShowAgain));
            }
        }
    }
}
