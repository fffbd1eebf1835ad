// Stand-in: the upload of the tree to the web that the program's sync engine runs. There is no
// such engine and no network here, so no upload ever runs.
using FTM.Shared.Models;
using FTM.Shared.Services;

namespace Sync.SMK
{
	/// <summary>The tree's upload to the web: none runs, so there is no current state.</summary>
	public class UploadSyncService : ISyncService
	{
		public SyncState GetCurrentState() => null;
	}
}
