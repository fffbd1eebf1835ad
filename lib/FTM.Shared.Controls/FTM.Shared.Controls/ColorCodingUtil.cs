using System.Globalization;
using System.Linq;
using System.Windows.Media;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared.Controls
{
	/// <summary>The colours of colour groups (saved lists, colour coding) as the views show and store them: a stored colour is an ARGB value.</summary>
	public static class ColorCodingUtil
	{
		/// <summary>The stored value of the group colour; null for none (Undefiend, Black).</summary>
		public static int? GetSingleColorNullableValue(this SingleColors color)
			=> color >= SingleColors.First && color <= SingleColors.Eighth ? color.GetSingleColorValue().ToArgb() : (int?)null;

		/// <summary>The group colour of a stored value: Black for none, Undefiend for a colour that is none of the eight.</summary>
		public static SingleColors GetSingleColor(int? color)
			=> color.HasValue ? GetSingleColor(System.Drawing.Color.FromArgb(color.Value)) : SingleColors.Black;

		public static SingleColors GetSingleColor(System.Drawing.Color? color)
		{
			if (!color.HasValue)
				return SingleColors.Black;
			int argb = color.Value.ToArgb();
			return Enumerable.Range((int)SingleColors.First, 8).Select(i => (SingleColors)i).FirstOrDefault(c => c.GetSingleColorValue().ToArgb() == argb);
		}

		public static QuadColor? GetQuadColorValue(QuadColors colors) => colors.GetQuadColorValue();

		/// <summary>The four-colour set of the four colours; None for no colours or a set that is none of them (custom colours).</summary>
		public static QuadColors GetQuadColorValue(QuadColor? colors)
		{
			if (!colors.HasValue)
				return QuadColors.None;
			var argbs = colors.Value.ToEnumerable().Select(c => c.ToArgb()).ToList();
			return Enumerable.Range((int)QuadColors.Quad1, 4).Select(i => (QuadColors)i)
				.FirstOrDefault(q => q.GetQuadColorValue().Value.ToEnumerable().Select(c => c.ToArgb()).SequenceEqual(argbs));
		}

		public static System.Drawing.Color BrushToColor(this SolidColorBrush brush)
			=> brush == null ? System.Drawing.Color.Empty : System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);

		public static string GetGroupName(IPersonGroupInfo group) => group?.PersonName;

		public static string MakeGroupPersonsCountString(int count) => count.ToString("N0", CultureInfo.CurrentCulture);
	}
}
