/*
 * Connects WPF windows with WinForms and Win32. SetOwner makes a WinForms form the owner of a WPF
 * window. HideMinimizeAndMaximizeButtons clears the minimize and maximize style bits using
 * user32's GetWindowLong and SetWindowLong.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    public static class WPFIntegration
    {
        [DllImport("user32.dll")]
        static extern int GetWindowLong(nint hwnd, int index);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(nint hwnd, int index, int value);

        const int GWL_STYLE = -16;
        const int WS_MAXIMIZEBOX = 0x10000;
        const int WS_MINIMIZEBOX = 0x20000;

        public static void SetOwner(Form ownerForm, Window window)
        {
            var interopHelper = new WindowInteropHelper(window);
            // Under Win32 ownership, the WPF window stays above its WinForms owner and is
            // minimized along with it.
            interopHelper.Owner = ownerForm.Handle;
        }

        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            // The handle is zero until the window's native source exists, so call this from
            // SourceInitialized or later.
            nint hwnd = new WindowInteropHelper(window).Handle;
            int value = GetWindowLong(hwnd, GWL_STYLE);
            // Bits 0x10000 and 0x20000 are cleared and all other style bits are kept. For example,
            // a style of 0x30000 becomes 0.
            SetWindowLong(hwnd, GWL_STYLE, value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }
    }
}
