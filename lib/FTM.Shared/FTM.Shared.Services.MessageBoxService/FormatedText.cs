namespace FTM.Shared.Services.MessageBoxService
{
	/// <summary>
	/// A text whose "{i}" placeholders are filled with Values[i] when it is shown.
	/// </summary>
	public class FormatedText
	{
		public string Format { get; set; }

		public string[] Values { get; set; }

		/// <summary>
		/// The format, unfilled: what a text box shows when it gets the object itself.
		/// </summary>
		public override string ToString()
		{
			return Format;
		}
	}
}
