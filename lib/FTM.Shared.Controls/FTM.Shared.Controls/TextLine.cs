namespace FTM.Shared.Controls
{
	/// <summary>A piece of text of a group line, bold or not.</summary>
	public class TextLine
	{
		public string Text { get; set; }
		public bool IsBold { get; set; }
	}

	/// <summary>A piece of text shown as a link; LinkData is handed to the link's command.</summary>
	public class HyperlinkLine : TextLine
	{
		public object LinkData { get; set; }
	}
}
