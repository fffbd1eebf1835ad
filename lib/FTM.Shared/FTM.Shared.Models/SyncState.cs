namespace FTM.Shared.Models
{
	/// <summary>The state of a running upload of the tree to the web; a sync service gives none when no upload runs.</summary>
	public class SyncState
	{
	}
}
