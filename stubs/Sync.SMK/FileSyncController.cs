// Stand-in for Sync.SMK's controller of the open tree's file sync with the cloud. The cloud here is
// local and nothing syncs in the background, so there is no sync to hold: only the members
// FTM.UI.Common calls.
namespace Sync.SMK
{
	public interface IFileSyncSmkCloudServiceController
	{
		/// <summary>Holds the tree's sync with the cloud (while the tree is changed in bulk).</summary>
		void SuspendSync();

		void ResumeSync();
	}
}
