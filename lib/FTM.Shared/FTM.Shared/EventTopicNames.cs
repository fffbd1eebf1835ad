namespace FTM.Shared
{
	/// <summary>
	/// Names of event broker topics. Each value equals its member name.
	/// </summary>
	public static class EventTopicNames
	{
		public const string MediaChanged = "MediaChanged";
		public const string MediaDeleted = "MediaDeleted";
		public const string MediaLinkDeleted = "MediaLinkDeleted";
		public const string PersonProfilePictureChanged = "PersonProfilePictureChanged";
	}
}
