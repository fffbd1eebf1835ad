namespace FTM.UI.Common.CustomMessageBoxes
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Converts an image style value to the matching
    /// <see cref="Style"/>.
    /// </summary>
    public class ImageStyleConverter : IValueConverter
    {
        /// <summary>
        /// These styles are assigned where the converter is declared in XAML. Any style left unset
        /// converts to null.
        /// </summary>
        public Style Common { get; set; }

        public Style Alert { get; set; }

        public Style Big { get; set; }

        /// <summary>
        /// Converts an image style value to a style.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// The matching style, or the common style for unknown values.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageStyle imageStyle;
            // Anything that is not an ImageStyle, including null, falls back to Common.
            if (value is ImageStyle)
            {
                imageStyle = (ImageStyle)value;
            }
            else
            {
                return this.Common;
            }

            switch (imageStyle)
            {
                case ImageStyle.Common:
                    return this.Common;
                case ImageStyle.Alert:
                    return this.Alert;
                case ImageStyle.Big:
                    return this.Big;
                // Undefined enum values, for example integers cast to ImageStyle, also map to
                // Common.
                default:
                    return this.Common;
            }
        }

        /// <summary>
        /// Convert back is not supported.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Always throws.</returns>
        /// <exception cref="NotSupportedException">
        /// Converting back is not supported.
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
