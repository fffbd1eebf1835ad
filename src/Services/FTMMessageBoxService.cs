/*
 * Creates WPF CustomMessageBox windows for callers that may be on any thread. The work always runs
 * on the thread of the application's WinForms main form, through a synchronous Invoke when needed.
 * Because Invoke blocks until the delegate returns, the captured result is set before each method
 * returns. The window gets the view model as DataContext, its icon is removed once the native
 * window exists, and it is centered on an owner window when a handle is given, or on the screen
 * otherwise. The standard-dialog methods pass this service to CustomMessageBoxHelper, so building
 * them can come back here.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Services;
using FTM.Shared.Services.MessageBoxService;
using FTM.UI.Common.CustomMessageBoxes;

namespace FTM.UI.Common.Services
{
    /// <summary>
    /// Class FTMMessageBoxService.
    /// </summary>
    /// <seealso cref="FTM.Shared.Services.IFTMMessageBoxService" />
    public class FTMMessageBoxService : IFTMMessageBoxService
    {
        /// <summary>
        /// Creates the message box.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns>IMessageBox.</returns>
        public IMessageBox CreateMessageBox(IMessageBoxViewModel viewModel)
        {
            IMessageBox res = null;
            // This overload reads the main form with no null check, unlike the overload that takes
            // a handle.
            var dispatcherControl = FTMApplicationContext.Instance.MainForm;

            Action createMessageBox = () =>
            {
                // The handle is read on the form's own thread, as WinForms requires, and the form
                // becomes the owner.
                IntPtr bindingForm = dispatcherControl.Handle;
                res = CreateMessageBox(viewModel, bindingForm);
            };

            if (dispatcherControl.InvokeRequired)
            {
                // Control.Invoke is synchronous, so res is set when it returns.
                dispatcherControl.Invoke(createMessageBox);
            }
            else
            {
                createMessageBox();
            }
            return res;
        }


        /// <summary>
        /// Creates the message box.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="ownerHandle"></param>
        /// <returns>IMessageBox.</returns>
        public IMessageBox CreateMessageBox(IMessageBoxViewModel viewModel, IntPtr ownerHandle)
        {
            IMessageBox res = null;
            var dispatcherControl = FTMApplicationContext.Instance.MainForm;

            Action createMessageBox = () =>
                {
                    // This only builds and sets up the window; nothing here shows it.
                    CustomMessageBox win = new CustomMessageBox {DataContext = viewModel};
                    // The icon can only be removed once the native window handle exists, which is
                    // why this waits for SourceInitialized.
                    win.SourceInitialized += (sender, e) => WPFWindowHelper.RemoveIcon((Window) sender);
                    if (ownerHandle != IntPtr.Zero)
                    {
                        // Links the WPF window to a native owner handle, so CenterOwner has a
                        // window to center on.
                        WPFWindowHelper.AddOwner(win, ownerHandle);
                        win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    else
                    {
                        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    res = win;
                };

            // If there is no main form, the window is built on the calling thread.
            if (dispatcherControl?.InvokeRequired == true)
            {
                dispatcherControl.Invoke(createMessageBox);
            }
            else
            {
                createMessageBox();
            }
            return res;
        }


        /// <summary>
        /// Creates the standart dialog.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="messageText">The message text.</param>
        /// <param name="detailedText">The detailed text.</param>
        /// <param name="image">The image.</param>
        /// <param name="leftToRightButtons">The left to right buttons.</param>
        /// <param name="defaultButton">The default button.</param>
        /// <param name="ownerHandle"></param>
        /// <returns>IMessageBox.</returns>
        public IMessageBox CreateStandardDialog(string title,
                                                string messageText,
                                                string detailedText,
                                                Image image,
                                                IEnumerable<ButtonInfo> leftToRightButtons,
                                                ButtonInfo defaultButton, IntPtr ownerHandle)
        {
            // Passes this service to the helper, which may create the box through this class.
            return CustomMessageBoxHelper.CreateStandardDialog(this, title, messageText, detailedText, image,
                leftToRightButtons, defaultButton, ownerHandle);
        }

        /// <summary>
        /// Creates the standart dialog.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="messageText">The message text.</param>
        /// <param name="formatDetailedText"></param>
        /// <param name="formatDetailedValues"></param>
        /// <param name="image">The image.</param>
        /// <param name="leftToRightButtons">The left to right buttons.</param>
        /// <param name="defaultButton">The default button.</param>
        /// <param name="cancelButton"></param>
        /// <param name="ownerHandle"></param>
        /// <returns>IMessageBox.</returns>
        public IMessageBox CreateStandardDialogFormatedDetails(
            string title, 
            string messageText, 
            string formatDetailedText, 
            string[] formatDetailedValues, 
            Image image, 
            IEnumerable<ButtonInfo> leftToRightButtons, 
            ButtonInfo defaultButton, 
            ButtonInfo cancelButton, 
            IntPtr ownerHandle)
        {
            IMessageBox res = null;
            var dispatcherControl = FTMApplicationContext.Instance.MainForm;
            Action createMessageBox = () =>
                {
                    // With no explicit owner, a main form that is not maximized becomes the owner.
                    // A maximized form leaves the handle at zero, which the one-handle overload
                    // centers on the screen.
                    if (dispatcherControl.WindowState != System.Windows.Forms.FormWindowState.Maximized && ownerHandle == IntPtr.Zero)
                    {
                        // This writes to the captured parameter, so the helper below receives the
                        // changed value.
                        ownerHandle = dispatcherControl.Handle;
                    }
                    res = CustomMessageBoxHelper.CreateStandardDialogFormatedDetails(this, title, messageText, formatDetailedText, formatDetailedValues, image, leftToRightButtons, defaultButton,
                                    cancelButton, ownerHandle);
                };

            // Unlike CreateMessageBox with a handle, this has no null check, so the main form must
            // exist.
            if (dispatcherControl.InvokeRequired)
            {
                dispatcherControl.Invoke(createMessageBox);
            }
            else
            {
                createMessageBox();
            }
            return res;
        }
    }
}
