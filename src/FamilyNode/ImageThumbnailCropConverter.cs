/*
 * Crops a thumbnail to a square when cropping is enabled. It expects a flag at index 0, a
 * BitmapSource at index 1 and a double at index 2. A missing image, or a third value that is NaN
 * or not a double, gives null.
 */
using System.Windows;

namespace FTM.UI.Common.FamilyNode
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    public sealed class ImageThumbnailCropConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapSource source = values[1] as BitmapSource;
            if (source is BitmapSource)
            {
                if (values[2] is double && !(double.IsNaN((double)values[2])))
                {
                    double imageThumbnailAspectRatio = (double)source.PixelHeight / (double)source.PixelWidth;
                    // A value at index 0 that is not a bool counts as enabled. An image that is
                    // already square is returned unchanged.
                    if ((values[0] is bool && !(bool)values[0]) || imageThumbnailAspectRatio == 1)
                    {
                        return source;
                    }

                    int x = 0;
                    if (source.PixelWidth > source.PixelHeight)
                    {
                        // Landscape images are centred horizontally: 400x300 gives x = (400-300)/2
                        // = 50 and a 300-pixel square. Portrait images keep y at 0, so their top
                        // square is used.
                        x = System.Convert.ToInt32((source.PixelWidth - source.PixelHeight) / 2);
                    }

                    int squareSideLength = Math.Min(source.PixelWidth, source.PixelHeight);
                    Int32Rect rect = new Int32Rect(x, 0, squareSideLength, squareSideLength);
                    return new CroppedBitmap(source, rect);
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
