namespace FTM.Shared
{
	/// <summary>Limits the tree's data checks use.</summary>
	public static class DataChecker
	{
		/// <summary>An age in years above which a death age is questionable.</summary>
		public const int DeathAgeQuestionable = 120;
	}
}
