namespace MyFamily.Shared.DataChecker
{
	/// <summary>
	/// What name entry does with text in quotes (Settings.TextInQuotes).
	/// </summary>
	public enum TextInQuotesWarning
	{
		Warn = 0,
		AutoFix = 1,
		AutoAllow = 2
	}
}
