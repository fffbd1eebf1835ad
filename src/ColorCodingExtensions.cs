using System.Windows.Media;
using FTM.Shared.Controls;
using MyFamily.Shared.Data;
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

        /// <summary>
        /// The colour of the group colour as the colour selectors report it; null for none.
        /// </summary>
        public static Color? GetSingleColorNullableValue(this SingleColors color)
        {
            int? argb = ColorCodingUtil.GetSingleColorNullableValue(color);
            return argb.HasValue ? Color.FromArgb(argb.Value) : (Color?)null;
        }
    }
}
