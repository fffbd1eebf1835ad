using System;
using System.Windows;
using System.Windows.Data;

namespace FTM.UI.Common.CustomMessageBoxes
{    
    /// <summary>
    /// Converter class that converts an enum, ContentWithHeaderStyle, to a WPF Style that was set as the result of the conversion.
    /// The returning Style must be set in the hosting application, otherwise the conversion will produce the default Style only.
    /// </summary>
    public class HeaderStyleConverter : IValueConverter
    {
        public Style NoHeader { get; set; }

        public Style Simple { get; set; }

        public Style BoldHeader { get; set; }

        public Style FenberaSync { get; set; }

        public Style NoHeaderCentered { get; set; }

        /// <summary>
        /// Any value that is not a ContentWithHeaderStyle, and any unlisted member, falls back to
        /// Simple. If a Style property is left unset in XAML, the result is null and the target
        /// keeps its default style.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ContentWithHeaderStyle)
            {
                var headerStyle = (ContentWithHeaderStyle)value;

                switch (headerStyle)
                {
                    case ContentWithHeaderStyle.NoHeader:
                        return NoHeader;

                    case ContentWithHeaderStyle.Simple:
                        return Simple;

                    case ContentWithHeaderStyle.BoldHeader:
                        return BoldHeader;

                    case ContentWithHeaderStyle.FenberaSync:
                        return FenberaSync;

                    case ContentWithHeaderStyle.NoHeaderCentered:
                        return NoHeaderCentered;

                    default:
                        return Simple;
                }
            }
            else
            {
                return Simple;
            }
        }

        /// <summary>
        /// One-way only; a binding that writes back will throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // NOTE: The method is not implemented because we don't convert back the WPF Style to the enum member that used to produce it.
            throw new NotImplementedException();
        }
    }
}
