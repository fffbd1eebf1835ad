namespace FTM.Shared.Models
{
	/// <summary>The state of a running upload of the tree to the web; a sync service gives none when no upload runs.</summary>
	public class SyncState
	{
		/// <summary>The web tree the open tree is linked to; 0 when it is linked to none.</summary>
		public int TreeId { get; set; }
	}
}
