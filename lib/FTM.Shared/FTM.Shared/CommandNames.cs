namespace FTM.Shared
{
	/// <summary>
	/// Names of the commands the rest of the program registers. Each value equals its member name.
	/// </summary>
	public static class CommandNames
	{
		public const string AddNewPicture = "AddNewPicture";
		public const string AddOrLinkToExistingPicture = "AddOrLinkToExistingPicture";
		public const string LinkToExistingPicture = "LinkToExistingPicture";
		public const string DoNotShowPicture = "DoNotShowPicture";
		public const string MediaViewDetails = "MediaViewDetails";
		public const string MediaCropViewer = "MediaCropViewer";
	}
}
