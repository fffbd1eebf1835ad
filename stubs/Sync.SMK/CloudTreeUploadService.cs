// Stand-in for Sync.SMK's tree upload service: the first upload of a tree to the cloud, which the
// stop-upload dialogs can cancel. Only the members FTM.UI.Common calls.
using System;
using System.Threading.Tasks;

namespace Sync.SMK
{
	/// <summary>Raised when a tree upload ends, finished or cancelled.</summary>
	public class UploadFinishedArgs : EventArgs
	{
		public UploadFinishedArgs(bool cancelled)
		{
			Cancelled = cancelled;
		}

		public bool Cancelled { get; }
	}

	public interface ISmkCloudTreeUploadService
	{
		event Action<UploadFinishedArgs> UploadFinished;

		Task Cancel();
	}
}
