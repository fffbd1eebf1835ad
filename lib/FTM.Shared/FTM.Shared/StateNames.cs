namespace FTM.Shared
{
	/// <summary>
	/// Names of work item state values. Each value equals its member name.
	/// </summary>
	public static class StateNames
	{
		public const string SelectedPerson = "SelectedPerson";
		public const string WorkFlow = "WorkFlow";
		public const string MediaImagesOnly = "MediaImagesOnly";
	}
}
