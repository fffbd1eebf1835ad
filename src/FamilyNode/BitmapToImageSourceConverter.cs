/*
 * Turns a System.Drawing.Bitmap into a WPF BitmapImage for one-way bindings by encoding it as PNG
 * into memory and decoding it again. A value that is not a Bitmap, or any failure while encoding
 * or decoding, yields null.
 */
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace FTM.UI.Common.FamilyNode
{
    using System.Drawing.Imaging;
    using System;
    using System.Windows.Media.Imaging;

    [ValueConversion(typeof(System.Drawing.Bitmap), typeof(System.Windows.Media.ImageSource))]
    public class BitmapToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is System.Drawing.Bitmap bitmap))
            {
                return null;
            }

            try
            {
                using (var memory = new MemoryStream())
                {
                    bitmap.Save(memory, ImageFormat.Png);
                    // Save leaves the stream positioned at its end, so it must be rewound or
                    // BitmapImage would find no data to read.
                    memory.Position = 0;

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memory;
                    // OnLoad decodes the whole image during EndInit, so the returned image stays
                    // usable after the using block disposes the stream.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();

                    return bitmapImage;
                }
            }
            catch
            {
                // ignored
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
