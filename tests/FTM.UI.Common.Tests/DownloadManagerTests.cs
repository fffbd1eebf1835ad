using System;
using System.Collections.Generic;
using System.IO;
using FTM.UnsafeNativeMethods;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>
	/// The download manager (job H6), called as urlmon calls a bind status callback while it binds
	/// a local file URL (urlmon itself is Windows' own and isn't here).
	/// </summary>
	public class DownloadManagerTests
	{
		private class Binding : IBinding
		{
			public bool Aborted;
			public void Abort() { Aborted = true; }
			public void Suspend() { }
			public void Resume() { }
			public void SetPriority(int nPriority) { }
			public void GetPriority(out int pnPriority) { pnPriority = 0; }
			public void GetBindResult(out Guid pclsidProtocol, out uint pdwResult, out string pszResult, ref uint dwReserved) { pclsidProtocol = Guid.Empty; pdwResult = 0; pszResult = null; }
		}

		[Fact]
		public void DownloadOfALocalFileRaisesStartProgressAndComplete()
		{
			string file = Path.GetTempFileName();
			File.WriteAllBytes(file, new byte[2048]);
			List<string> events = new List<string>();
			using (MyDownloadManager manager = new MyDownloadManager())
			{
				manager.DownloadStarted += (s, e) => events.Add("started " + e.Filename);
				manager.DownloadProgress += (s, e) => events.Add("progress " + e.ProgressPercentage);
				manager.DownloadComplete += (s, e) => events.Add("complete " + e.Success);
				manager.DownloadCancelled += (s, e) => events.Add("cancelled");
				IBindStatusCallback callback = manager;

				callback.OnStartBinding(0, new Binding());
				callback.OnProgress(0, 0, BINDSTATUS.BINDSTATUS_BEGINDOWNLOADDATA, new Uri(file).AbsoluteUri);
				callback.OnProgress(0, 2048, BINDSTATUS.BINDSTATUS_CACHEFILENAMEAVAILABLE, file);
				callback.OnProgress(512, 2048, BINDSTATUS.BINDSTATUS_DOWNLOADINGDATA, new Uri(file).AbsoluteUri);
				callback.OnProgress(2048, 2048, BINDSTATUS.BINDSTATUS_ENDDOWNLOADDATA, new Uri(file).AbsoluteUri);
				callback.OnStopBinding(FTM.NativeMethods.HResult.S_OK, null);
			}
			File.Delete(file);

			Assert.Equal(new[] { "started " + file, "progress 25", "complete True" }, events);
		}

		[Fact]
		public void CancelAbortsTheBindingAtTheNextProgress()
		{
			List<string> events = new List<string>();
			Binding binding = new Binding();
			using (MyDownloadManager manager = new MyDownloadManager())
			{
				manager.DownloadProgress += (s, e) => events.Add("progress " + e.ProgressPercentage);
				manager.DownloadCancelled += (s, e) => events.Add("cancelled");
				manager.DownloadComplete += (s, e) => events.Add("complete " + e.Success);
				IBindStatusCallback callback = manager;

				callback.OnStartBinding(0, binding);
				manager.Cancel();
				Assert.False(binding.Aborted);
				callback.OnProgress(512, 2048, BINDSTATUS.BINDSTATUS_DOWNLOADINGDATA, "file:///tmp/x");
				// An aborted binding stops with E_ABORT.
				callback.OnStopBinding(0x80004004, null);
			}

			Assert.True(binding.Aborted);
			Assert.Equal(new[] { "cancelled", "complete False" }, events);
		}
	}
}
