using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	/// <summary>The media of the open tree, looked up by ID (the tree's media collection is one).</summary>
	public abstract class MediaManager
	{
		/// <summary>The media item, or null when the tree holds none with that ID.</summary>
		public abstract IMedia Get(MediaID id);
	}
}
