/*
 * Dialog view model contracts: the view model asks its view to close with a nullable result or to
 * run actions on the UI thread, holds owner and own window handles, and is told when the dialog is
 * shown or closed. The hideable variant can also ask to hide.
 */
using System;

namespace FTM.UI.Common
{
    public interface IDialogViewModel
    {
        event EventHandler<bool?> CloseRequest;

        event EventHandler<Action> InvokeInUIThreadRequest;

        IntPtr OwnerHandle { get; set; }

        IntPtr Handle { get; set; }

        void OnDialogShown();

        void OnDialogClosed();
    }

    public interface IHideableDialogViewModel : IDialogViewModel
    {
        event EventHandler HideRequest;
    }
}
