/*
 * Shows WPF-style message boxes through the WinForms MessageBox. Each Show call translates the WPF
 * button set, and optionally the icon, to WinForms values. It then shows the box and maps the
 * WinForms DialogResult back to a WPF MessageBoxResult. Both overloads share the two private
 * converters, which hold no state, so a change to either mapping affects both.
 */
using FTM.Shared.Helpers;
using FTM.Shared.Services;

namespace FTM.UI.Common.StandartWindows
{
    public class WinFormMessageBoxFactory : IMessageBoxFactory
    {
        public System.Windows.MessageBoxResult Show(string messageBoxText, string caption, System.Windows.MessageBoxButton button)
        {

            // The WinForms call blocks until the user closes the box; its result is converted
            // before it is returned.
            var winFormButton = ToWinFormMessageBoxButton(button);

            var winFormResult = System.Windows.Forms.MessageBox.Show(messageBoxText, caption, winFormButton);
            return ToMessageBoxResult(winFormResult);
        }

        /// <summary>
        /// This overload adds an icon, which the if-chain below converts, since the two enums do
        /// not share every name.
        /// </summary>
        public System.Windows.MessageBoxResult Show(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon)
        {
            var winFormButton = ToWinFormMessageBoxButton(button);

            System.Windows.Forms.MessageBoxIcon winFormIcon;

            // Information maps to Asterisk, Stop and Error map to Hand, and Warning maps to
            // Exclamation. A value outside the listed names, for example (MessageBoxImage)5, falls
            // to the final else and shows as Asterisk rather than as no icon.
            if (icon == System.Windows.MessageBoxImage.Asterisk)
                winFormIcon = System.Windows.Forms.MessageBoxIcon.Asterisk;
            else if (icon == System.Windows.MessageBoxImage.Hand)
                winFormIcon = System.Windows.Forms.MessageBoxIcon.Hand;
            else if (icon == System.Windows.MessageBoxImage.Exclamation)
                winFormIcon = System.Windows.Forms.MessageBoxIcon.Exclamation;
            else if (icon == System.Windows.MessageBoxImage.Information)
                winFormIcon = System.Windows.Forms.MessageBoxIcon.Asterisk;
            else if (icon == System.Windows.MessageBoxImage.Stop)
                winFormIcon = System.Windows.Forms.MessageBoxIcon.Hand;
            else if (icon == System.Windows.MessageBoxImage.None)
                winFormIcon = System.Windows.Forms.MessageBoxIcon.None;
            else if (icon == System.Windows.MessageBoxImage.Question)
                winFormIcon = System.Windows.Forms.MessageBoxIcon.Question;
            else if (icon == System.Windows.MessageBoxImage.Error)
                winFormIcon = System.Windows.Forms.MessageBoxIcon.Hand;
            else if (icon == System.Windows.MessageBoxImage.Warning)
                winFormIcon = System.Windows.Forms.MessageBoxIcon.Exclamation;
            else
                winFormIcon = System.Windows.Forms.MessageBoxIcon.Asterisk;

            var winFormResult = System.Windows.Forms.MessageBox.Show(messageBoxText, caption, winFormButton, winFormIcon);
            return ToMessageBoxResult(winFormResult);
        }

        /// <summary>
        /// Converts the four WPF button sets one-to-one. An undefined enum value becomes a plain OK
        /// button instead of throwing.
        /// </summary>
        private static System.Windows.Forms.MessageBoxButtons ToWinFormMessageBoxButton(System.Windows.MessageBoxButton button)
        {
            System.Windows.Forms.MessageBoxButtons winFormButton;
            switch (button)
            {
                case System.Windows.MessageBoxButton.OK:
                    winFormButton = System.Windows.Forms.MessageBoxButtons.OK;
                    break;
                case System.Windows.MessageBoxButton.OKCancel:
                    winFormButton = System.Windows.Forms.MessageBoxButtons.OKCancel;
                    break;
                case System.Windows.MessageBoxButton.YesNo:
                    winFormButton = System.Windows.Forms.MessageBoxButtons.YesNo;
                    break;
                case System.Windows.MessageBoxButton.YesNoCancel:
                    winFormButton = System.Windows.Forms.MessageBoxButtons.YesNoCancel;
                    break;
                default:
                    winFormButton = System.Windows.Forms.MessageBoxButtons.OK;
                    break;
            }

            return winFormButton;
        }

        /// <summary>
        /// WPF has no Abort, Retry or Ignore results. Those, None and any unlisted value all come
        /// back as MessageBoxResult.None, so a caller sees one value for all of them.
        /// </summary>
        private static System.Windows.MessageBoxResult ToMessageBoxResult(System.Windows.Forms.DialogResult winFormResult)
        {
            System.Windows.MessageBoxResult messageBoxResult;
            switch (winFormResult)
            {
                case System.Windows.Forms.DialogResult.Abort:
                    messageBoxResult = System.Windows.MessageBoxResult.None;
                    break;
                case System.Windows.Forms.DialogResult.Cancel:
                    messageBoxResult = System.Windows.MessageBoxResult.Cancel;
                    break;
                case System.Windows.Forms.DialogResult.Ignore:
                    messageBoxResult = System.Windows.MessageBoxResult.None;
                    break;
                case System.Windows.Forms.DialogResult.No:
                    messageBoxResult = System.Windows.MessageBoxResult.No;
                    break;
                case System.Windows.Forms.DialogResult.None:
                    messageBoxResult = System.Windows.MessageBoxResult.None;
                    break;
                case System.Windows.Forms.DialogResult.OK:
                    messageBoxResult = System.Windows.MessageBoxResult.OK;
                    break;
                case System.Windows.Forms.DialogResult.Retry:
                    messageBoxResult = System.Windows.MessageBoxResult.None;
                    break;
                case System.Windows.Forms.DialogResult.Yes:
                    messageBoxResult = System.Windows.MessageBoxResult.Yes;
                    break;
                default:
                    messageBoxResult = System.Windows.MessageBoxResult.None;
                    break;
            }

            return messageBoxResult;
        }

    }
}
