namespace FTM.UI.Common.CustomMessageBoxes
{
    using System.Windows.Input;

    using FTM.Shared;
    using FTM.Shared.Services;
    using FTM.Shared.Services.MessageBoxService;
    using FTM.Shared.ViewModels;

    /// <summary>
    /// One button of a message box: its text, its roles, and a command that runs the button's
    /// click with the box and the button's index.
    /// </summary>
    public class ButtonViewModel : ViewModelBase
    {
        private readonly IMessageBox _messageBox;
        private readonly int _index;

        public ButtonViewModel(IMessageBox messageBox, int index, ButtonInfo info)
        {
            this._messageBox = messageBox;
            this._index = index;
            this.Info = info;
            this.IsEnabled = true;
        }

        public ButtonInfo Info { get; }

        public string Text => this.Info.Text;

        public bool IsDefault
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public bool IsCancel
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public bool IsEnabled
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public ICommand Command => this.Get<ICommand>() ?? this.CreateCommand(() => this.Info.OnClick?.Invoke(this._messageBox, this._index));
    }
}
