using System.IO;
using System.Linq;
using System.Threading;
using FTM.Data;
using FTM.Shared;
using FTM.Sync.Composite;
using FTM.UI.Common.ProblematicMedia.ViewModels;
using MyFamily.Shared;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class FailedMediaDownloadsTests
	{
		// The popup's "Download now" reports each download through a Dispatcher member Mono lacks
		// (InvokeAsync, Invoke(Action)): it is followed through the code, the rows' Retry run here.
		[Fact]
		public void FailedDownloadsAreListedWithTheirStatusAndRetried()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			using (DataManager tree = DataManager.CreateSample(Path.Combine(folder, "tree.ftm")))
			{
				string cloud = Path.Combine(folder, "cloud");
				SyncManager sync = new SyncManager(cloud, tree.MediaDirectory);
				Assert.False(sync.DownloadMedia(1, "john-smith.jpg"));

				ProblematicMediaViewModel failed = new ProblematicMediaViewModel(sync, (MediaManager)tree.Media);
				ProblematicItemViewModel row = failed.MediaItems.Single();
				Assert.Equal("John Smith", row.Name);
				Assert.Equal(GlobalStrings.FileCannotBeFound, row.Status);

				// Retried while the cloud still lacks the file, the row stays failed.
				row.RetryDownloadCommand.Execute(null);
				SpinWait.SpinUntil(() => row.Status != GlobalStrings.Downloading + "...", 5000);
				Assert.Equal(ProblematicItemStates.NotDownloaded, row.State);
				Assert.Equal(GlobalStrings.FileCannotBeFound, row.Status);

				Directory.CreateDirectory(Path.Combine(cloud, "media"));
				File.WriteAllText(Path.Combine(cloud, "media", "john-smith.jpg"), "photo");
				row.RetryDownloadCommand.Execute(null);
				SpinWait.SpinUntil(() => row.Status != GlobalStrings.Downloading + "...", 5000);
				Assert.Equal(GlobalStrings.DownloadComplete, row.Status);
				Assert.Equal("photo", File.ReadAllText(Path.Combine(tree.MediaDirectory, "john-smith.jpg")));
				Assert.Empty(sync.GetFailedMedia());
			}
		}
	}
}
