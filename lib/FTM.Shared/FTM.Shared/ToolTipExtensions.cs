namespace FTM.Shared
{
	public static class ToolTipExtensions
	{
		/// <summary>The longest text a list view item's tool tip shows.</summary>
		public const int MaxToolTipLength = 259;

		/// <summary>The text as a tool tip shows it whole: longer text is cut, ending with "...".</summary>
		public static string ToToolTip(this string text)
		{
			if (text == null || text.Length <= MaxToolTipLength)
				return text;
			return text.Substring(0, MaxToolTipLength - 3) + "...";
		}
	}
}
