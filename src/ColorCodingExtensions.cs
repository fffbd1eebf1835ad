using System.Windows.Media;
using Color = System.Drawing.Color;

namespace FTM.UI.Common
{
    public static class ColorCodingExtensions
    {
        /// <summary>
        /// Converts to a WPF colour and keeps the alpha channel.
        /// </summary>
        public static System.Windows.Media.Color ColorCast(this Color c)
        {
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
