/*
 * Extension methods on IMessageBoxService that build a view model with MessageBoxViewModelFactory
 * and pass it to CreateMessageBox, either with a native owner window handle or without one.
 * CreateSimpleDialog without owner and CreateAlert first check the application's main WinForms
 * form and, when called from another thread, create the box on that form's thread through a
 * blocking Form.Invoke; the other methods create it on the calling thread. CreateStandardDialog
 * with an owner handle and CreateStandardDialogFormatedDetails switch to the factory overload
 * without buttons when the button list is null.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using FTM.Shared;
    using FTM.Shared.Services;
    using FTM.Shared.Services.MessageBoxService;

    public static class CustomMessageBoxHelper
    {
        /// <summary>
        /// Relies on FTMApplicationContext.Instance.MainForm being set; the closure assigns res on
        /// the UI thread and Invoke waits for it, so res is filled before it is returned.
        /// </summary>
        public static IMessageBox CreateSimpleDialog(this IMessageBoxService messageBoxService, string topText, string bottomText)
        {
            Form mainForm = FTMApplicationContext.Instance.MainForm;
            if (!mainForm.InvokeRequired)
            {
                return messageBoxService.CreateMessageBox(MessageBoxViewModelFactory.SimpleDialog(topText, bottomText));
            }
            else
            {
                IMessageBox res = null;
                mainForm.Invoke(new Action(() => { res = messageBoxService.CreateMessageBox(MessageBoxViewModelFactory.SimpleDialog(topText, bottomText)); }));
                return res;
            }
        }

        /// <summary>
        /// Unlike the overload above, this one does no thread marshalling and attaches the box to
        /// the given owner handle.
        /// </summary>
        public static IMessageBox CreateSimpleDialog(this IMessageBoxService messageBoxService, string topText, string bottomText, nint ownerHandle)
        {
            var viewModel = MessageBoxViewModelFactory.SimpleDialog(topText, bottomText);
            return messageBoxService.CreateMessageBox(viewModel, ownerHandle);
        }

        public static IMessageBox CreateStandardDialog(this IMessageBoxService messageBoxService, string title, string messageText, string detailedText, Image image, nint ownerHandle)
        {
            var viewModel = MessageBoxViewModelFactory.StandardDialog(title, messageText, detailedText, image);
            return messageBoxService.CreateMessageBox(viewModel, ownerHandle);
        }
        
        public static IMessageBox CreateStandardDialog(this IMessageBoxService messageBoxService, string title, string messageText, string detailedText, Image image)
        {
            var viewModel = MessageBoxViewModelFactory.StandardDialog(title, messageText, detailedText, image);
            return messageBoxService.CreateMessageBox(viewModel);
        }

        /// <summary>
        /// cancelButton defaults to null and is passed to the factory as is.
        /// </summary>
        public static IMessageBox CreateStandardDialog(this IMessageBoxService messageBoxService, string title, string messageText, string detailedText, Image image, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton, ButtonInfo cancelButton = null)
        {
            var viewModel = MessageBoxViewModelFactory.StandardDialog(title, messageText, detailedText, image, leftToRightButtons, defaultButton, cancelButton);
            return messageBoxService.CreateMessageBox(viewModel);
        }

        /// <summary>
        /// A null button list selects the factory overload without buttons, which also drops
        /// defaultButton; the cancel button passed on is always null.
        /// </summary>
        public static IMessageBox CreateStandardDialog(this IMessageBoxService messageBoxService, string title, string messageText, string detailedText, Image image, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton, nint ownerHandle)
        {
            var viewModel = leftToRightButtons == null
                ? MessageBoxViewModelFactory.StandardDialog(title, messageText, detailedText, image)
                : MessageBoxViewModelFactory.StandardDialog(title, messageText, detailedText, image, leftToRightButtons, defaultButton, cancelButton: null);
            return messageBoxService.CreateMessageBox(viewModel, ownerHandle);
        }
        
        /// <summary>
        /// The format string and its values go to the factory separately; with a null button list,
        /// defaultButton and cancelButton are dropped.
        /// </summary>
        public static IMessageBox CreateStandardDialogFormatedDetails(this IMessageBoxService messageBoxService, string title, string messageText, string formatDetailedText, string[] formatDetailedValues, Image image, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton, ButtonInfo cancelButton, nint ownerHandle)
        {
            var viewModel = leftToRightButtons == null
                ? MessageBoxViewModelFactory.StandardDialogFormatedDetails(title, messageText, formatDetailedText, formatDetailedValues, image)
                : MessageBoxViewModelFactory.StandardDialogFormatedDetails(title, messageText, formatDetailedText, formatDetailedValues, image, leftToRightButtons, defaultButton, cancelButton);
            return messageBoxService.CreateMessageBox(viewModel, ownerHandle);
        }

        /// <summary>
        /// Adds a footer content view model, for example a DoNotShowAgainViewModel, and always
        /// passes a null cancel button.
        /// </summary>
        public static IMessageBox CreateStandardDialog(this IMessageBoxService messageBoxService, string title, string messageText, string detailedText, Image image, IMessageBoxContentViewModel footer, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton, nint ownerHandle)
        {
            var viewModel = MessageBoxViewModelFactory.StandardDialog(title, messageText, detailedText, image, footer, leftToRightButtons, defaultButton, cancelButton: null);
            return messageBoxService.CreateMessageBox(viewModel, ownerHandle);
        }
        
        /// <summary>
        /// No owner handle is passed, so the service creates the box without one.
        /// </summary>
        public static IMessageBox CreateScrollableDialog(this IMessageBoxService messageBoxService, string title, string messageText, string detailedText, Image image)
        {
            var viewModel = MessageBoxViewModelFactory.ScrollableDialog(title, messageText, detailedText, image);
            return messageBoxService.CreateMessageBox(viewModel);
        }

        /// <summary>
        /// The factory takes the footer before the buttons, unlike this method's parameter order;
        /// footer may be left null.
        /// </summary>
        public static IMessageBox CreateMessageBoxBoldHeader(this IMessageBoxService messageBoxService, string title, string messageText, string detailedText, Image image, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton, IMessageBoxContentViewModel footer = null)
        {
            var viewModel = MessageBoxViewModelFactory.MessageBox(title, messageText, detailedText, image, footer, leftToRightButtons, defaultButton);
            return messageBoxService.CreateMessageBox(viewModel);
        }

        /// <summary>
        /// No detailed text and no cancel button are passed to this factory.
        /// </summary>
        public static IMessageBox CreateCenteredMessageBox(this IMessageBoxService messageBoxService, string title, string messageText, Image image, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton, nint ownerHandle)
        {
            var viewModel = MessageBoxViewModelFactory.CenteredMessageBox(title, messageText, image, leftToRightButtons, defaultButton);
            return messageBoxService.CreateMessageBox(viewModel, ownerHandle);
        }

        /// <summary>
        /// Marshals to the main form's thread in the same way as CreateSimpleDialog without an
        /// owner.
        /// </summary>
        public static IMessageBox CreateAlert(this IMessageBoxService messageBoxService, string title, string message, Image image)
        {
            Form mainForm = FTMApplicationContext.Instance.MainForm;
            if (!mainForm.InvokeRequired)
            {
                return messageBoxService.CreateMessageBox(MessageBoxViewModelFactory.Alert(title, message, image));
            }
            else
            {
                IMessageBox res = null;
                mainForm.Invoke(new Action(() => { res = messageBoxService.CreateMessageBox(MessageBoxViewModelFactory.Alert(title, message, image)); }));
                return res;
            }
        }

        public static IMessageBox CreateFenberaSyncDialog(this IMessageBoxService messageBoxService, string title, string messageText, string detailedText, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton, ButtonInfo cancelButton = null)
        {
            // The factory takes cancelButton before defaultButton, the reverse of this method's
            // parameters. The image is always Image.Fenbera.
            var viewModel = MessageBoxViewModelFactory.FenberaSyncDialog(title, messageText, detailedText, Image.Fenbera, leftToRightButtons, cancelButton, defaultButton);
            return messageBoxService.CreateMessageBox(viewModel);
        }
    }
}
