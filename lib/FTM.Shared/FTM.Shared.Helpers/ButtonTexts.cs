namespace FTM.Shared.Helpers
{
	/// <summary>
	/// Captions of the predefined message box buttons.
	/// </summary>
	internal static class ButtonTexts
	{
		public const string Ok = "OK";
		public const string Cancel = "Cancel";
		public const string Close = "Close";
		public const string Continue = "Continue";
		public const string Delete = "Delete";
		public const string TryAgain = "Try Again";
		public const string Help = "Help";
	}
}
