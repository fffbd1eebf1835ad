namespace FTM.Shared.Services.MessageBoxService
{
	/// <summary>
	/// A text whose "{i}" placeholders are filled with Values[i] when it is shown.
	/// </summary>
	public class FormatedText
	{
		public string Format { get; set; }

		public string[] Values { get; set; }
	}
}
