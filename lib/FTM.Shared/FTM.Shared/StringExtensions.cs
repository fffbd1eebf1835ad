using System;
using System.Linq;

namespace FTM.Shared
{
	public static class StringExtensions
	{
		/// <summary>The text as a tooltip shows it: its lines trimmed, empty lines left out.</summary>
		public static string ToToolTip(this string text)
		{
			if (text == null)
				return null;
			return string.Join("\n", text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Select(l => l.Trim()).Where(l => l.Length > 0));
		}
	}
}
