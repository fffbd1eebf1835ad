namespace MyFamily.Shared.DataChecker
{
	/// <summary>
	/// What name entry does with a title typed into the name (Settings.TitleInNameFact).
	/// </summary>
	public enum TitleInNameFactWarning
	{
		Warn = 0,
		AutoFix = 1,
		AutoAllow = 2
	}
}
