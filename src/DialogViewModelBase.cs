/*
 * Base for dialog view models that close the dialog or reach the UI thread by raising events
 * instead of touching a window. The dialog host subscribes to the two interface events, and Close
 * and Invoke raise them. Shown and closed notifications arrive through the interface and are
 * passed to overridable hooks.
 */
using System;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common
{
    public abstract class DialogViewModelBase : ViewModelBase, IDialogViewModel
    {
        public DialogViewModelBase(IntPtr ownerHWnd)
        {
            OwnerHandle = ownerHWnd;
        }

        public IntPtr OwnerHandle { get; set; }

        public IntPtr Handle { get; set; }

        private EventHandler<bool?> _closeAction;
        event EventHandler<bool?> IDialogViewModel.CloseRequest
        {
            add {
                _closeAction += value;
            }
            remove {
                _closeAction -= value;
            }
        }

        private EventHandler<Action> _uiInvokeAction;

        event EventHandler<Action> IDialogViewModel.InvokeInUIThreadRequest
        {
            add {
                _uiInvokeAction += value;
            }
            remove {
                _uiInvokeAction -= value;
            }
        }

        void IDialogViewModel.OnDialogShown()
        {
            OnDialogShown();
        }

        protected virtual void OnDialogShown(){ }

        void IDialogViewModel.OnDialogClosed()
        {
            OnDialogClosed();
        }

        protected virtual void OnDialogClosed() { }

        /// <summary>
        /// With no subscriber this does nothing. Close() passes null as the dialog result.
        /// </summary>
        protected void Close(bool? dialogResult)
        {
            if (_closeAction != null) _closeAction(this, dialogResult);
        }

        protected void Close()
        {
            Close(null);
        }

        /// <summary>
        /// The action is handed to the subscriber to run. Nothing runs when no subscriber is
        /// attached.
        /// </summary>
        protected void Invoke(Action action)
        {
            if (_uiInvokeAction != null) _uiInvokeAction(this, action);
        }
    }
}
