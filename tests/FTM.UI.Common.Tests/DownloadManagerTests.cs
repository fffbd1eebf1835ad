/*
 * Drives MyDownloadManager through its IBindStatusCallback interface in the order urlmon uses.
 * That is OnStartBinding with a binding, then OnProgress or OnDataAvailable calls, then
 * OnStopBinding with a result code. Handlers record each raised event as text, so one assertion
 * checks both the events and their order. A stub binding records whether it was aborted, and a
 * stub stream reports bytes as if they arrived over time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using FTM.UnsafeNativeMethods;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>
	/// The download manager, called as urlmon calls a bind status callback while it binds
	/// a local file URL (urlmon itself is Windows' own and isn't here).
	/// </summary>
	public class DownloadManagerTests
	{
		private class Binding : IBinding
		{
			/// <summary>
			/// Set by Abort, so a test can see when the manager aborted the binding.
			/// </summary>
			public bool Aborted;
			public void Abort() { Aborted = true; }
			public void Suspend() { }
			public void Resume() { }
			public void SetPriority(int nPriority) { }
			public void GetPriority(out int pnPriority) { pnPriority = 0; }
			public void GetBindResult(out Guid pclsidProtocol, out uint pdwResult, out string pszResult, ref uint dwReserved) { pclsidProtocol = Guid.Empty; pdwResult = 0; pszResult = null; }
		}

		/// <summary>urlmon's stream of a download in progress: the bytes come so far, then E_PENDING until more come, and nothing once all came.</summary>
		private class ArrivingStream : IStream
		{
			/// <summary>
			/// Bytes the next Read reports; Read sets it back to zero.
			/// </summary>
			public int Arrived;
			/// <summary>
			/// When set, a Read with nothing left reports zero bytes instead of throwing E_PENDING.
			/// </summary>
			public bool Complete;
			/// <summary>
			/// Only the count is written to pcbRead; the buffer is left as it is.
			/// </summary>
			public void Read(byte[] pv, int cb, IntPtr pcbRead)
			{
				if (Arrived == 0 && !Complete)
					throw new COMException("E_PENDING", unchecked((int)0x8000000A));
				Marshal.WriteInt32(pcbRead, Arrived);
				Arrived = 0;
			}
			public void Clone(out IStream ppstm) { throw new NotImplementedException(); }
			public void Commit(int grfCommitFlags) { }
			public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotImplementedException(); }
			public void LockRegion(long libOffset, long cb, int dwLockType) { }
			public void Revert() { }
			public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotImplementedException(); }
			public void SetSize(long libNewSize) { }
			public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag) { throw new NotImplementedException(); }
			public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
			public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new NotImplementedException(); }
		}

		[Fact]
		public void DownloadOfALocalFileRaisesStartProgressAndComplete()
		{
			// A real 2048-byte file, so the progress numbers below match its size.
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
				// 512 of 2048 bytes is 25 percent.
				callback.OnProgress(512, 2048, BINDSTATUS.BINDSTATUS_DOWNLOADINGDATA, new Uri(file).AbsoluteUri);
				// The expected events hold no progress event for the end of the data.
				callback.OnProgress(2048, 2048, BINDSTATUS.BINDSTATUS_ENDDOWNLOADDATA, new Uri(file).AbsoluteUri);
				// S_OK ends the binding as a success.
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
				// Cancel only records the request; the binding has not been aborted yet.
				manager.Cancel();
				Assert.False(binding.Aborted);
				// This progress call is where the abort happens: the manager raises cancelled and
				// no progress event.
				callback.OnProgress(512, 2048, BINDSTATUS.BINDSTATUS_DOWNLOADINGDATA, "file:///tmp/x");
				// An aborted binding stops with E_ABORT.
				callback.OnStopBinding(0x80004004, null);
			}

			Assert.True(binding.Aborted);
			Assert.Equal(new[] { "cancelled", "complete False" }, events);
		}

		[Fact]
		public void DataNotAllThereYetIsReadAtTheNextNotification()
		{
			List<string> events = new List<string>();
			ArrivingStream stream = new ArrivingStream { Arrived = 1024 };
			FORMATETC format = new FORMATETC();
			// The stream goes into the medium as an IUnknown pointer.
			STGMEDIUM medium = new STGMEDIUM { tymed = TYMED.TYMED_ISTREAM, unionmember = Marshal.GetIUnknownForObject(stream) };
			MyDownloadManager manager = new MyDownloadManager();
			manager.DownloadComplete += (s, e) => events.Add("complete " + e.Success);
			IBindStatusCallback callback = manager;

			callback.OnStartBinding(0, new Binding());
			// The stream has 1024 bytes ready and then answers E_PENDING; the call returns without
			// an exception reaching the test.
			callback.OnDataAvailable(BSCF.BSCF_FIRSTDATANOTIFICATION, 1024, ref format, ref medium);
			// More bytes arrive, and the download is marked done, before the last notification.
			stream.Arrived = 1024;
			stream.Complete = true;
			callback.OnDataAvailable(BSCF.BSCF_LASTDATANOTIFICATION, 2048, ref format, ref medium);
			callback.OnStopBinding(FTM.NativeMethods.HResult.S_OK, null);

			// Zero means the last notification read the new bytes.
			Assert.Equal(0, stream.Arrived);
			Assert.Equal(new[] { "complete True" }, events);
		}
	}
}
