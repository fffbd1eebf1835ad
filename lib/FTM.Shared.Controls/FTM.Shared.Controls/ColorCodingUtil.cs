using System.Drawing;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared.Controls
{
	/// <summary>The eight colours of colour groups (saved lists) and the names and counts shown with them.</summary>
	public static class ColorCodingUtil
	{
		private static readonly Color[] SingleColorValues =
		{
			Color.Empty, Color.FromArgb(0xE5, 0x39, 0x35), Color.FromArgb(0xFB, 0x8C, 0x00), Color.FromArgb(0xFD, 0xD8, 0x35), Color.FromArgb(0x43, 0xA0, 0x47),
			Color.FromArgb(0x1E, 0x88, 0xE5), Color.FromArgb(0x8E, 0x24, 0xAA), Color.FromArgb(0x6D, 0x4C, 0x41), Color.FromArgb(0xEC, 0x40, 0x7A), Color.Black
		};

		/// <summary>The colour a group colour stands for (Empty for none chosen).</summary>
		public static Color GetSingleColorValue(this SingleColors color) => SingleColorValues[(int)color];

		/// <summary>The colour stored for a group: none for "none chosen" and for Black, which means no colour.</summary>
		public static Color? GetSingleColorNullableValue(SingleColors color)
			=> color == SingleColors.Undefiend || color == SingleColors.Black ? (Color?)null : color.GetSingleColorValue();

		/// <summary>The group colour of a stored colour; Black (no colour) when none is stored or it is none of the eight.</summary>
		public static SingleColors GetSingleColor(int? argb)
		{
			if (argb == null)
				return SingleColors.Black;
			for (int i = (int)SingleColors.First; i <= (int)SingleColors.Eighth; i++)
				if (SingleColorValues[i].ToArgb() == argb.Value)
					return (SingleColors)i;
			return SingleColors.Black;
		}

		public static string GetGroupName(IPersonGroupInfo group) => group.PersonName;

		public static string MakeGroupPersonsCountString(int count) => "(" + count.ToString("N0") + ")";
	}
}
