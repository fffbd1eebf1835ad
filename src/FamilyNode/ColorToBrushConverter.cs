/*
 * Converts a System.Drawing.Color from a binding into a WPF SolidColorBrush through the ColorCast
 * extension. Any value that is not such a color gives null, and converting back throws
 * NotSupportedException.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Color = System.Drawing.Color;

namespace FTM.UI.Common.FamilyNode
{
    internal class ColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = value as Color?;
            if (color == null)
            {
                return null;
            }

            var brush = new SolidColorBrush(((Color)color).ColorCast());
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
