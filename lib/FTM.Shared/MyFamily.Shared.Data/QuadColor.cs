using System;
using System.Collections.Generic;
using System.Drawing;

namespace MyFamily.Shared.Data
{
	/// <summary>The four colours of ancestor colour coding, one a grandparent line: father's father, father's mother, mother's father, mother's mother.</summary>
	public struct QuadColor
	{
		public QuadColor(IList<Color> colors)
		{
			if (colors == null || colors.Count != 4)
				throw new ArgumentException("Four colours are needed.", nameof(colors));
			First = colors[0];
			Second = colors[1];
			Third = colors[2];
			Fourth = colors[3];
		}

		public Color First { get; }
		public Color Second { get; }
		public Color Third { get; }
		public Color Fourth { get; }

		public IEnumerable<Color> ToEnumerable()
		{
			yield return First;
			yield return Second;
			yield return Third;
			yield return Fourth;
		}
	}

	public static class SingleColorsExtensions
	{
		/// <summary>The colours of the eight colour groups, in order; Undefiend and Black have none of their own (black).</summary>
		internal static readonly Color[] Palette =
		{
			Color.FromArgb(0xE5, 0x39, 0x35), Color.FromArgb(0xFB, 0x8C, 0x00), Color.FromArgb(0xFD, 0xD8, 0x35), Color.FromArgb(0x43, 0xA0, 0x47),
			Color.FromArgb(0x1E, 0x88, 0xE5), Color.FromArgb(0x8E, 0x24, 0xAA), Color.FromArgb(0xD8, 0x1B, 0x60), Color.FromArgb(0x6D, 0x4C, 0x41)
		};

		/// <summary>The four-colour sets: each is four of the group colours.</summary>
		internal static readonly int[][] QuadSets =
		{
			new[] { 0, 4, 3, 1 }, new[] { 6, 2, 5, 7 }, new[] { 1, 3, 6, 4 }, new[] { 5, 7, 0, 2 }
		};

		public static Color GetSingleColorValue(this SingleColors color)
			=> color >= SingleColors.First && color <= SingleColors.Eighth ? Palette[(int)color - 1] : Color.Black;

		public static QuadColor? GetQuadColorValue(this QuadColors colors)
			=> colors >= QuadColors.Quad1 && colors <= QuadColors.Quad4
				? new QuadColor(Array.ConvertAll(QuadSets[(int)colors - 1], i => Palette[i]))
				: (QuadColor?)null;
	}
}
