/*
 * Turns an Image value from the message box service into a WPF ImageSource for one-way binding.
 * Standard dialog icons come from System.Drawing.SystemIcons or from the main form's icon, and
 * GetSystemIconAsBitmapSource turns them into a BitmapSource through the icon handle. The gradient
 * and sync pictures are loaded from pack URIs that point into other assemblies' resources.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using FTM.Shared;
using FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.Converters {
    [ValueConversion(sourceType: typeof(Image), targetType: typeof(System.Windows.Media.ImageSource))]
    public class CustomMessageBoxImageConverter : IValueConverter {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Any input that is not an Image, including null, yields null, so the bound image
            // stays empty.
            if (!(value is Image)) {
                return null;
            }

            var image = (Image)value;

            switch (image) {
                // TheAppImage and Information both show the main form's icon rather than a system
                // icon.
                case Image.TheAppImage:
                case Image.Information:
                    return GetSystemIconAsBitmapSource(FTMApplicationContext.Instance.MainForm.Icon);
                case Image.Hand:
                    return GetSystemIconAsBitmapSource(System.Drawing.SystemIcons.Hand);
                case Image.Question:
                    return GetSystemIconAsBitmapSource(System.Drawing.SystemIcons.Question);
                case Image.Exclamation:
                    return GetSystemIconAsBitmapSource(System.Drawing.SystemIcons.Exclamation);
                case Image.Asterisk:
                    return GetSystemIconAsBitmapSource(System.Drawing.SystemIcons.Asterisk);
                case Image.None:
                    return null;
                case Image.Error:
                    return GetSystemIconAsBitmapSource(System.Drawing.SystemIcons.Error);
                case Image.Warning:
                    return GetSystemIconAsBitmapSource(System.Drawing.SystemIcons.Warning);
                case Image.Confirmation:
                    // Confirmation uses the system Information icon, not the main form's icon.
                    return GetSystemIconAsBitmapSource(System.Drawing.SystemIcons.Information);
                case Image.ConfirmationGradient:
                    // Each call builds a new BitmapImage, and the pack URI names the assembly that
                    // holds the resource.
                    return new BitmapImage(new Uri("pack://application:,,,/PlM;component/Resources/TV_alert_icon.png"));
                case Image.TreeVaultGradient:
                    return new BitmapImage(new Uri("pack://application:,,,/PlM;component/Views/PlanNewProjectPanel/NewTreeVault/Images/TreeVault.png"));
                case Image.TreeVaultGradient2x:
                    return new BitmapImage(new Uri("pack://application:,,,/PlM;component/Views/PlanNewProjectPanel/NewTreeVault/Images/TreeVault2x.png"));
                case Image.Sync:
                    return new BitmapImage(new Uri("pack://application:,,,/FTM.UI.Extra;component/Sync/Resources/SyncWarning.png"));
                default:
                    // Image members without a case here throw, so a new member needs its own case.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        private static BitmapSource GetSystemIconAsBitmapSource(System.Drawing.Icon icon) {
            // A null icon gives null rather than reading Handle.
            if (icon == null) {
                return null;
            }

            // Int32Rect.Empty takes the whole icon and FromEmptyOptions keeps its native size.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
