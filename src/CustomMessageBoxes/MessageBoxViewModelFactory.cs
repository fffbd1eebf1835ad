using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.CustomMessageBoxes
{
    /// <summary>
    /// Static factory that assembles the view-model tree for each kind of dialog: an image wrapper
    /// around header/message content, plus a button set. Every method returns a new instance, so
    /// callers may change the result without affecting other dialogs.
    /// </summary>
    public static class MessageBoxViewModelFactory
    {
        /// <summary>
        /// Constructs an <see cref="IMessageBoxViewModel"/> instance that will show a modal dialog box, with an 
        /// <code>OK</code> button, and two lines of text that provide messages to the user.
        /// </summary>
        /// <param name="topText">
        /// The text that will appear at the top of the modal dialog box, displayed in a larger/bolder font.
        /// </param>
        /// <param name="bottomText">
        /// The text that will appear at the bottom of the modal dialog box, displayed in a standard, body font.
        /// </param>
        /// <returns>
        /// An <see cref="IMessageBoxViewModel"/> instance that is ready to be passed to an
        /// <see cref="IMessageBoxService"/> instance.
        /// </returns>
        public static IMessageBoxViewModel SimpleDialog(string topText, string bottomText) => new MessageBoxViewModel {
            Title = GlobalStrings.ProductName,
            Content = new ImageContentViewModel {
                Image      = Image.Information,
                ImageStyle = ImageStyle.Common,
                Content    = new ContentWithHeaderViewModel {
                    HeaderText  = topText,
                    MessageText = new FormatedText { Format = bottomText },
                    Style       = ContentWithHeaderStyle.Simple
                },
            },
            Buttons = GetButtonsViewModelForOkDialog(),
        };

        /// <summary>
        /// Constructs an <see cref="IMessageBoxViewModel"/> instance that will show a modal dialog box, with an 
        /// <code>OK</code> button, and scrollable text.
        /// </summary>
        /// <param name="title">
        /// The title of the modal dialog.
        /// </param>
        /// <param name="messageText">
        /// The text that will appear at the top of the modal dialog box.
        /// </param>
        /// <param name="detailedText">
        /// The scrollable text.
        /// </param>
        /// <param name="image">
        /// The icon that should be displayed to the user.
        /// </param>
        /// <returns>
        /// An <see cref="IMessageBoxViewModel"/> instance that is ready to be passed to an
        /// <see cref="IMessageBoxService"/> instance.
        /// </returns>
        public static IMessageBoxViewModel ScrollableDialog(string title, string messageText, string detailedText, Image image) => new MessageBoxViewModel
            {
                Title = title,
                Content = new ImageContentViewModel
                {
                    Image = image,
                    ImageStyle = ImageStyle.Common,
                    Content = new ScrollableContentWithHeaderViewModel
                    {
                        HeaderText  = messageText,
                        MessageText = new FormatedText { Format = detailedText }
                    }
                },
                Buttons = GetButtonsViewModelForOkDialog()
            };

        /// <summary>
        /// Constructs an <see cref="IMessageBoxViewModel"/> instance that will show a standard modal dialog box, utilizing
        /// the given arguments to produce a display that will be similar to the <see cref="Library.Win32MessageBox"/>.
        /// </summary>
        /// <param name="title">
        /// The title of the modal dialog.
        /// </param>
        /// <param name="messageText">
        /// The message to display to the user.
        /// </param>
        /// <param name="detailedText">
        /// The extra text to be displayed to the user when they click the [>>] button or press the [Details] button.
        /// </param>
        /// <param name="image">
        /// The icon that should be displayed to the user.
        /// </param>
        /// <returns>
        /// An <see cref="IMessageBoxViewModel"/> instance that is ready to be passed to an
        /// <see cref="IMessageBoxService"/> instance.
        /// </returns>
        public static IMessageBoxViewModel StandardDialog(string title, string messageText, string detailedText, Image image) {
            // Shows a single OK button. No cancel or default button is passed, so those roles are
            // left to ButtonsViewModel's own handling of a lone button.
            return GetStandardDialogViewModel(title, messageText, detailedText, image, GetButtonsViewModelForOkDialog());
        }

        /// <summary>
        /// Constructs an <see cref="IMessageBoxViewModel"/> instance that will show a standard modal dialog box, utilizing
        /// the given arguments to produce a display that will be similar to the <see cref="Library.Win32MessageBox"/>.
        /// </summary>
        /// <param name="title">
        /// The title of the modal dialog.
        /// </param>
        /// <param name="messageText">
        /// The message to display to the user.
        /// </param>
        /// <param name="detailedText">
        /// The extra text to be displayed to the user when they click the [>>] button or press the [Details] button.
        /// </param>
        /// <param name="image">
        /// The icon that should be displayed to the user.
        /// </param>
        /// <param name="leftToRightButtons">
        /// The set of <see cref="ButtonInfo"/> instances that are to be displayed, in the order that they should appear
        /// from left to right.
        /// </param>
        /// <param name="defaultButton">
        /// The <see cref="ButtonInfo"/> instance (contained in <paramref name="leftToRightButtons"/>) that is to be
        /// used as the default button.
        /// </param>
        /// <param name="cancelButton">
        /// The <see cref="ButtonInfo"/> instance (contained in <paramref name="leftToRightButtons"/>) that is to be
        /// treated as the cancel button.
        /// </param>
        /// <returns>
        /// An <see cref="IMessageBoxViewModel"/> instance that is ready to be passed to an
        /// <see cref="IMessageBoxService"/> instance.
        /// </returns>
        public static IMessageBoxViewModel StandardDialog(string title, string messageText, string detailedText,
                                                          Image image, IEnumerable<ButtonInfo> leftToRightButtons,
                                                          ButtonInfo defaultButton, ButtonInfo cancelButton) {
            // GetButtonsViewModel takes cancel before default, the reverse of this method's
            // parameter order. The arguments are swapped here on purpose; keep them matched by
            // position when editing.
            return GetStandardDialogViewModel(title, messageText, detailedText, image,
                                              GetButtonsViewModel(leftToRightButtons, cancelButton, defaultButton));
        }

        /// <summary>
        /// Constructs an <see cref="IMessageBoxViewModel"/> instance that will show a standard modal dialog box, utilizing
        /// the given arguments to produce a display that will be similar to the <see cref="Library.Win32MessageBox"/>.
        /// </summary>
        /// <param name="title">
        /// The title of the modal dialog.
        /// </param>
        /// <param name="messageText">
        /// The message to display to the user.
        /// </param>
        /// <param name="detailedText">
        /// The extra text to be displayed to the user when they click the [>>] button or press the [Details] button.
        /// </param>
        /// <param name="image">
        /// The icon that should be displayed to the user.
        /// </param>
        /// <param name="footer">
        /// The content that is displayed below the message.
        /// </param>
        /// <param name="leftToRightButtons">
        /// The set of <see cref="ButtonInfo"/> instances that are to be displayed, in the order that they should appear
        /// from left to right.
        /// </param>
        /// <param name="defaultButton">
        /// The <see cref="ButtonInfo"/> instance (contained in <paramref name="leftToRightButtons"/>) that is to be
        /// used as the default button.
        /// </param>
        /// <param name="cancelButton">
        /// The <see cref="ButtonInfo"/> instance (contained in <paramref name="leftToRightButtons"/>) that is to be
        /// treated as the cancel button.
        /// </param>
        /// <returns>
        /// An <see cref="IMessageBoxViewModel"/> instance that is ready to be passed to an
        /// <see cref="IMessageBoxService"/> instance.
        /// </returns>
        public static IMessageBoxViewModel StandardDialog(string title, string messageText, string detailedText,
                                                          Image image, IMessageBoxContentViewModel footer, 
                                                          IEnumerable<ButtonInfo> leftToRightButtons,
                                                          ButtonInfo defaultButton, ButtonInfo cancelButton) {
            // Same as the overload above, except the header content is wrapped so the footer is
            // drawn beneath the message.
            return GetStandardDialogViewModel(title, messageText, detailedText, image, footer,
                                              GetButtonsViewModel(leftToRightButtons, cancelButton, defaultButton));
        }

        /// <summary>
        /// An empty or null messageText switches the style to NoHeader so no blank bold line is
        /// reserved. For example, "" gives NoHeader and "Saved" gives BoldHeader.
        /// </summary>
        private static IMessageBoxViewModel GetStandardDialogViewModel(string title, string messageText, string detailedText,
                                                               Image image, ButtonsViewModel buttonsViewModel) {
            return new MessageBoxViewModel {
                Title = title,
                Content = new ImageContentViewModel {
                    Image      = image,
                    ImageStyle = ImageStyle.Common,
                    Content    = new ContentWithHeaderViewModel {
                        HeaderText  = messageText,
                        MessageText = new FormatedText { Format = detailedText },
                        Style       = (String.IsNullOrEmpty(messageText)) ? ContentWithHeaderStyle.NoHeader : ContentWithHeaderStyle.BoldHeader
                    }
                },
                Buttons = buttonsViewModel
            };
        }

        /// <summary>
        /// Same header-style rule as the overload without a footer. Here the footer is always
        /// wrapped in, even when it is null, unlike MessageBox which wraps only when a footer is
        /// given.
        /// </summary>
        private static IMessageBoxViewModel GetStandardDialogViewModel(string title, string messageText, string detailedText,
                                                               Image image, IMessageBoxContentViewModel footer, ButtonsViewModel buttonsViewModel) {
            return new MessageBoxViewModel
            {
                Title = title,
                Content = new ImageContentViewModel
                {
                    Image = image,
                    ImageStyle = ImageStyle.Common,
                    Content = new ContentWithFooterViewModel
                    {
                        Content = new ContentWithHeaderViewModel
                        {
                            HeaderText = messageText,
                            MessageText = new FormatedText { Format = detailedText },
                            Style = (String.IsNullOrEmpty(messageText)) ? ContentWithHeaderStyle.NoHeader : ContentWithHeaderStyle.BoldHeader
                        },
                        Footer = footer
                    }                    
                },
                Buttons = buttonsViewModel
            };
        }

        /// <summary>
        /// Constructs an <see cref="IMessageBoxViewModel"/> instance that will show a standard modal dialog box, utilizing
        /// the given arguments to produce a display that will be similar to the <see cref="Library.Win32MessageBox"/>.
        /// </summary>
        /// <param name="title">
        /// The title of the modal dialog.
        /// </param>
        /// <param name="messageText">
        /// The message to display to the user.
        /// </param>
        /// <param name="formatDetailedText">
        /// The extra text to be displayed to the user when they click the [>>] button or press the [Details] button.
        /// </param>
        /// <param name="image">
        /// The icon that should be displayed to the user.
        /// </param>
        /// <param name="formatDetailsValues">
        /// The values for the formated details in the order that is should be used.
        /// </param>
        /// <returns>
        /// An <see cref="IMessageBoxViewModel"/> instance that is ready to be passed to an
        /// <see cref="IMessageBoxService"/> instance.
        /// </returns>
        public static IMessageBoxViewModel StandardDialogFormatedDetails(string title, string messageText, string formatDetailedText,
                                                                         string[] formatDetailsValues, Image image) {
            // Each formatDetailsValues[i] replaces the "{i}" placeholders in formatDetailedText,
            // and the converter renders it as a styled run. Only OK is offered.
            return GetStandardDialogFormatedDetailsViewModel(title, messageText, formatDetailedText, 
                                                             formatDetailsValues,                         
                                                             image, GetButtonsViewModelForOkDialog());
        }

        /// <summary>
        /// Overload with caller-chosen buttons. As with StandardDialog, cancel and default are
        /// passed to GetButtonsViewModel in swapped order.
        /// </summary>
        public static IMessageBoxViewModel StandardDialogFormatedDetails(string title, string messageText, string formatDetailedText, 
                                                                         string[] formatDetailsValues,
                                                                         Image image, IEnumerable<ButtonInfo> leftToRightButtons, 
                                                                         ButtonInfo defaultButton, ButtonInfo cancelButton) {
            return GetStandardDialogFormatedDetailsViewModel(title, messageText, formatDetailedText,
                                                             formatDetailsValues,
                                                             image, GetButtonsViewModel(leftToRightButtons, cancelButton, defaultButton));
        }

        /// <summary>
        /// Values travel unformatted inside FormatedText. Substitution happens at display time in
        /// FormatedTextToTextBlockConverter, not here.
        /// </summary>
        private static IMessageBoxViewModel GetStandardDialogFormatedDetailsViewModel(string title, string messageText, string formatDetailedText, 
                                                                                      string[] formatDetailedTextValues,
                                                                                      Image image, ButtonsViewModel buttonsViewModel) {
            return new MessageBoxViewModel
            {
                Title = title,
                Content = new ImageContentViewModel
                {
                    Image = image,
                    ImageStyle = ImageStyle.Common,
                    Content = new ContentWithHeaderViewModel
                    {
                        HeaderText = messageText,
                        MessageText = new FormatedText { Format = formatDetailedText, Values = formatDetailedTextValues },
                        Style = (String.IsNullOrEmpty(messageText)) ? ContentWithHeaderStyle.NoHeader : ContentWithHeaderStyle.BoldHeader
                    }
                },
                Buttons = buttonsViewModel
            };
        }

        /// <summary>
        /// Unlike StandardDialog, this takes cancelButton before defaultButton, which matches
        /// GetButtonsViewModel directly.
        /// </summary>
        public static IMessageBoxViewModel FenberaSyncDialog(string title, string messageText, string detailedText, Image image,
                                                              IEnumerable<ButtonInfo> leftToRightButtons,
                                                              ButtonInfo cancelButton, ButtonInfo defaultButton) {
            return GetFenberaSyncDialogViewModel(title, messageText, detailedText, image, 
                                                  GetButtonsViewModel(leftToRightButtons, cancelButton, defaultButton));
        }

        /// <summary>
        /// The FenberaSync style is fixed and does not depend on whether messageText is empty.
        /// </summary>
        private static IMessageBoxViewModel GetFenberaSyncDialogViewModel(string title, string messageText, string detailedText, 
                                                                           Image image, ButtonsViewModel buttonsViewModel)
        {            
            return new MessageBoxViewModel {
                Title = title,
                Content =  new ImageContentViewModel
                {
                    Image = image,
                    ImageStyle = ImageStyle.Common,
                    Content = new ContentWithHeaderViewModel
                    {
                        HeaderText = messageText,
                        MessageText = new FormatedText { Format = detailedText },
                        Style = ContentWithHeaderStyle.FenberaSync
                    }
                },
                Buttons = buttonsViewModel
            };
        }

        /// <summary>
        /// Constructs an <see cref="IMessageBoxViewModel"/> instance that will show a standard modal dialog box, utilizing
        /// the given arguments to produce a display that will be similar to the <see cref="Library.Win32MessageBox"/>.
        /// </summary>
        /// <param name="title">
        /// The title of the modal dialog.
        /// </param>
        /// <param name="messageText">
        /// The message to display to the user.
        /// </param>
        /// <param name="detailedText">
        /// The extra text to be displayed to the user when they click the [>>] button or press the [Details] button.
        /// </param>
        /// <param name="image">
        /// The icon that should be displayed to the user.
        /// </param>
        /// <param name="footer">
        /// The optional content that is displayed below the message.
        /// </param>
        /// <param name="leftToRightButtons">
        /// The set of <see cref="ButtonInfo"/> instances that are to be displayed, in the order that they should appear
        /// from left to right.
        /// </param>
        /// <param name="defaultButton">
        /// The <see cref="ButtonInfo"/> instance (contained in <paramref name="leftToRightButtons"/>) that is to be
        /// used as the default button.
        /// </param>
        /// <returns>
        /// An <see cref="IMessageBoxViewModel"/> instance that is ready to be passed to an
        /// <see cref="IMessageBoxService"/> instance.
        /// </returns>
        public static IMessageBoxViewModel MessageBox(string title, string messageText, string detailedText,
                                                          Image image, IMessageBoxContentViewModel footer,
                                                          IEnumerable<ButtonInfo> leftToRightButtons,
                                                          ButtonInfo defaultButton) {
            // The header is always bold here, even when messageText is empty; this method does not
            // fall back to NoHeader.
            IMessageBoxContentViewModel content = new ContentWithHeaderViewModel {
                HeaderText = messageText,
                MessageText = new FormatedText { Format = detailedText },
                Style = ContentWithHeaderStyle.BoldHeader
            };

            // The footer wrapper is added only when there is a footer, so a null footer gives the
            // same tree as a plain header dialog.
            if (footer != null) {
                content = new ContentWithFooterViewModel {
                    Content = content,
                    Footer = footer
                };
            }

            return new MessageBoxViewModel
            {
                Title = title,
                Content = new ImageContentViewModel {
                    Image = image,
                    ImageStyle = ImageStyle.Common,
                    Content = content
                },
                Buttons = GetButtonsViewModel(leftToRightButtons, defaultButton: defaultButton)
            };
        }

        /// <summary>
        /// Constructs an <see cref="IMessageBoxViewModel"/> instance that will show a centered modal message box, with an 
        /// <code>OK</code> button only.
        /// </summary>
        /// <param name="title">
        /// The title of the modal dialog.
        /// </param>
        /// <param name="messageText">
        /// The text that will appear here without header, the text will be centered.
        /// </param>
        /// <param name="image">
        /// The icon that should be displayed to the user.
        /// </param>
        /// <returns>
        /// An <see cref="IMessageBoxViewModel"/> instance that is ready to be passed to an
        /// <see cref="IMessageBoxService"/> instance.
        /// </returns>
        public static IMessageBoxViewModel CenteredMessageBox(string title, string messageText, Image image, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton)
        {
            // The header is forced empty and the whole message goes into MessageText, shown
            // centered through NoHeaderCentered.
            return new MessageBoxViewModel()
            {
                Title = title,
                Content = new ImageContentViewModel
                {
                    Image = image,
                    ImageStyle = ImageStyle.Common,
                    Content = new ContentWithHeaderViewModel
                    {
                        HeaderText = string.Empty,
                        MessageText = new FormatedText { Format = messageText, },
                        Style = ContentWithHeaderStyle.NoHeaderCentered
                    }
                },
                Buttons = GetButtonsViewModel(leftToRightButtons, defaultButton: defaultButton)
            };
        }

        /// <summary>
        /// Constructs an <see cref="IMessageBoxViewModel"/> instance that will show a alert message box, with an 
        /// <code>CLOSE</code> button only.
        /// </summary>
        /// <param name="title">
        /// The title of the modal dialog.
        /// </param>
        /// <param name="message">
        /// The text that will appear here without header.
        /// </param>
        /// <param name="image">
        /// The icon that should be displayed to the user.
        /// </param>
        /// <returns>
        /// An <see cref="IMessageBoxViewModel"/> instance that is ready to be passed to an
        /// <see cref="IMessageBoxService"/> instance.
        /// </returns>
        public static IMessageBoxViewModel Alert(string title, string message, Image image) =>
            new MessageBoxViewModel
            {
                Title = title,
                Content = new ImageContentViewModel
                {
                    Image = image,
                    ImageStyle = ImageStyle.Alert,
                    Content = new TextContentViewModel
                    {
                        MessageText = message
                    }
                },
                Buttons = GetButtonsViewModelForAlert()
            };


#region Common Button Groupings

        /// <summary>
        /// A new button instance is built per dialog, so no button state is shared between dialogs.
        /// </summary>
        private static ButtonsViewModel GetButtonsViewModelForOkDialog() {
            return new ButtonsViewModel(new[] {
                MessageBoxPredefinedButtonInfoFactory.CreateOk()
            });
        }
        private static ButtonsViewModel GetButtonsViewModelForAlert()
        {
            return new ButtonsViewModel(new[] {
                MessageBoxPredefinedButtonInfoFactory.CreateClose()
            });
        }

        /// <summary>
        /// Parameter order is cancel and then default; callers above rely on this order.
        /// </summary>
        private static ButtonsViewModel GetButtonsViewModel(IEnumerable<ButtonInfo> leftToRightButtons,
                                                            ButtonInfo cancelButton = null, ButtonInfo defaultButton = null) {
            return new ButtonsViewModel(leftToRightButtons, cancelButton, defaultButton);
        }

#endregion
    }
}
