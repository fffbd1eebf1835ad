/*
 * Formats a person name for the G and LFM formats so that its measured text width fits a maximum,
 * shortening given names to initials, dropping the suffix and trimming a family-name copy one step
 * at a time. One constructor measures with a GDI font via TextRenderer against a fixed pixel
 * width; the other measures with WPF FormattedText using a TextBlock's font and takes the width
 * from its parent. FormatCompressed calls the stored measuring delegate after every shortening
 * step, and other formats go to the base class.
 */
using System;
using System.Globalization;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace FTM.UI.Common
{
    /// <summary>
    /// Represents a <see cref="IPersonNameFormatProvider"/> that knows how to format
    /// an <see cref="IPersonName"/> into a compressed display format, based on a maximum
    /// text width, calculated from a <see cref="System.Drawing.Font"/>.
    /// </summary>
    public class CompressedPersonNameFormatInfo : PersonNameFormatInfo
    {
        
        private readonly double _maxWidth;
        private string _format;

        private Func<string, double> _textWidthCalculationDelegate;

        public CompressedPersonNameFormatInfo(System.Drawing.Font font, int maxWidth)
        {
            _maxWidth = maxWidth;
            _textWidthCalculationDelegate = text => TextRenderer.MeasureText(text, font).Width;
        }

        public CompressedPersonNameFormatInfo (TextBlock textBlock) {
            FrameworkElement parentControl = textBlock.Parent as FrameworkElement;
            // If the parent is not a FrameworkElement, _maxWidth stays 0 and FormatCompressed
            // returns an empty string.
            if (parentControl != null) {
                double totalMargins = textBlock.Margin.Right + textBlock.Margin.Left;
                _maxWidth = parentControl.ActualWidth - totalMargins;     
            } 

             // The delegate reads the TextBlock's font properties and DPI each time it runs, so it
             // measures with the values current at format time.
             _textWidthCalculationDelegate = (text) => {
                FormattedText ft = new FormattedText(text, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                                                   new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                                                   textBlock.FontSize, Brushes.Black, VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);

                return ft.Width;
            };
        }

        protected override string GetCacheKey (object obj) {
            return null;
        }

        /// <summary>
        /// A null format defaults to G; only G and LFM are compressed, and other formats use the
        /// base formatting.
        /// </summary>
        protected override string InnerFormat (string format, object arg, IFormatProvider formatProvider) {
            if (arg == null) {
                throw new ArgumentNullException("arg");
            }

            _format = format;
            if (_format == null) {
                _format = "G";
            }

            string formattedName = String.Empty;
            switch (_format) {
                case "G":
                case "LFM":
                    formattedName = FormatCompressed(arg as IPersonName, formatProvider);
                    break;

                default:
                    formattedName = base.InnerFormat(format, arg, formatProvider);
                    break;
            }

            return formattedName;
        }

        private string FormatCompressed(IPersonName name, IFormatProvider formatProvider) {
            string formattedName = ((IFormattableEx)name).ToString(_format);
            string givenName = name.GivenName ?? String.Empty;
            string familyName = name.FamilyName ?? String.Empty;
            string nameSuffix = name.NameSuffix ?? String.Empty;

            int lastSpaceIndex = 0;

            string compressedName = formattedName;
            string compressedFamilyName = familyName;
            double textWidth = _textWidthCalculationDelegate(formattedName);

            // Returns empty when there is no room, after the first measurement.
            if (_maxWidth <= 0) {
                return String.Empty;
            }

            int tries = 0;

            // Stops once the text is narrower than the maximum or after 100 shortening steps, so
            // the result can still be too wide.
            while (textWidth >= _maxWidth && ((tries++) < 100)) {
                givenName = givenName.Trim();
                lastSpaceIndex = givenName.LastIndexOf(" ");
                lastSpaceIndex++;

                // Each pass shortens one part: Mary Anne becomes Mary A, then Mary with a trailing
                // space, then M after trimming; only when one character is left is the suffix
                // dropped, and then the family-name copy is trimmed.
                if (lastSpaceIndex > 1) {
                    if (givenName.Length - 1 > lastSpaceIndex) {
                        givenName = givenName.Remove(lastSpaceIndex + 1);
                    } else {
                        givenName = givenName.Remove(lastSpaceIndex);
                    }
                } else if (givenName.Length > 1) {
                    givenName = givenName.Remove(1);
                }
                else if (nameSuffix.Length > 0)
                {
                    nameSuffix = "";
                }
                else if (0 < compressedFamilyName.Length) {
                    compressedFamilyName = compressedFamilyName.Remove(compressedFamilyName.Length - 1);
                }

                // Rebuilds the name as Family, Given Suffix for LFM or as Given Family Suffix
                // otherwise, replacing the original format's layout, before measuring it again.
                if (_format == "LFM") {
                    compressedName = string.Format("{0}, {1} {2}", compressedFamilyName, givenName, nameSuffix).Trim();
                    formattedName = String.Format("{0}, {1} {2}", familyName, givenName, nameSuffix).Trim();
                } else {
                    compressedName = string.Format("{0} {1} {2}", givenName, compressedFamilyName, nameSuffix).Trim();
                    formattedName = String.Format("{0} {1} {2}", givenName, familyName, nameSuffix).Trim();
                }
                compressedName = CollapseWhitespace(compressedName);
                formattedName = CollapseWhitespace(formattedName);
                textWidth = _textWidthCalculationDelegate(formattedName);
            }
            return formattedName;
        }

    }
}
