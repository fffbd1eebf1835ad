/*
 * Top-level view model of a message box window that holds the title, content, buttons, width and
 * taskbar visibility, each raising a change notification when set. It also receives the
 * IMessageBox window through MessageBox and keeps the buttons view model linked to it, so the
 * button view models get built whichever of the two is assigned first.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    using FTM.Shared.Services;
    using FTM.Shared.Services.MessageBoxService;
    using FTM.Shared.ViewModels;
    using JetBrains.Annotations;

    public class MessageBoxViewModel : ViewModelBase, IMessageBoxViewModel, IMessageBoxContextRequired
    {
        private string _title;

        private IMessageBoxContentViewModel _content;

        /// <summary>
        /// ButtonsViewModel implements IMessageBoxContextRequired and so receives the box; an
        /// implementation without that interface never does.
        /// </summary>
        private IMessageBoxButtonsViewModel _buttons;

        private IMessageBox _messageBox;

        /// <summary>
        /// Defaults to a width of 460 and to being shown in the taskbar until a caller changes
        /// them.
        /// </summary>
        private double _width = 460;

        private bool _showInTaskbar = true;

        /// <summary>
        /// CustomMessageBox sets this when this view model is its DataContext and resets it to null
        /// when the context is replaced; the setter raises no change notification, and a null value
        /// is passed on to the buttons too.
        /// </summary>
        [UsedImplicitly]
        public IMessageBox MessageBox
        {
            get { return this._messageBox; }
            // Forwards the box to Buttons so their view models get built. Buttons assigned
            // after the box is attached receive it from the Buttons setter.
            set
            {
                this._messageBox = value;
                var messageBoxContextRequired = this._buttons as IMessageBoxContextRequired;
                if (messageBoxContextRequired != null)
                {
                    messageBoxContextRequired.MessageBox = value;
                }
            }
        }

        public string Title
        {
            get { return this._title; }
            set
            {
                this._title = value;
                this.RaisePropertyChanged(nameof(this.Title));
            }
        }

        public IMessageBoxContentViewModel Content
        {
            get { return this._content; }
            set
            {
                this._content = value;
                this.RaisePropertyChanged(nameof(this.Content));
            }
        }

        public IMessageBoxButtonsViewModel Buttons
        {
            get { return this._buttons; }
            // Replacing Buttons after the box is attached passes the box on to the new buttons,
            // so their button view models get built.
            set
            {
                this._buttons = value;
                var messageBoxContextRequired = value as IMessageBoxContextRequired;
                if (this._messageBox != null && messageBoxContextRequired != null)
                {
                    messageBoxContextRequired.MessageBox = this._messageBox;
                }

                this.RaisePropertyChanged(nameof(this.Buttons));
            }
        }

        public double Width
        {
            get { return this._width; }
            set
            {
                this._width = value;
                this.RaisePropertyChanged(nameof(this.Width));
            }
        }

        public bool ShowInTaskbar
        {
            get { return this._showInTaskbar; }
            set
            {
                this._showInTaskbar = value;
                this.RaisePropertyChanged(nameof(this.ShowInTaskbar));
            }
        }
    }
}
