using FTM.Shared.Models;

namespace FTM.Shared.Services
{
	/// <summary>The upload of the tree to the web (the people toolbar's Upload item).</summary>
	public interface ISyncService
	{
		/// <summary>The running upload; null when none runs.</summary>
		SyncState GetCurrentState();
	}
}
