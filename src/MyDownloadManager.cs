/*
 * Routes a browser download through urlmon and reports its progress as .NET events. When the host
 * passes a moniker to IDownloadManager.Download, the ManageDownload event lets a subscriber supply
 * the manager to use. If that object is a bind status callback, it is registered on the bind
 * context before BindToStorage starts an asynchronous bind to an IStream. urlmon then calls
 * OnStartBinding, OnProgress, OnDataAvailable and OnStopBinding, which raise DownloadStarted,
 * DownloadProgress, DownloadCancelled and DownloadComplete. Cancel only sets a lock-guarded flag,
 * and the binding is aborted at the next data or progress callback.
 */
namespace FTM.UI.Common
{
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using FTM.UnsafeNativeMethods;
	using System.Runtime.InteropServices.ComTypes;
	using FTM;


	public class ManageDownloadEventArgs : EventArgs
	{
		private IDownloadManager _dlManager;
		private string _resource;

		/// <summary>
		/// A ManageDownload handler may replace this value, and Download requires it to be non-null
		/// afterwards.
		/// </summary>
		public IDownloadManager DownloadManager
		{
			get
			{
				return _dlManager;
			}
			set
			{
				_dlManager = value;
			}
		}

		public String Resource
		{
			get
			{
				return _resource;
			}
		}

		internal ManageDownloadEventArgs(IDownloadManager manager, string resource)
		{
			_resource = resource;
			_dlManager = manager;
		}
	}

	public class DownloadStartedEventArgs : EventArgs
	{
		private String _filename;

		public String Filename
		{
			get
			{
				return _filename;
			}
		}

		internal DownloadStartedEventArgs(String filename)
		{
			_filename = filename;
		}
	}

	public class DownloadCompletedEventArgs : EventArgs
	{
		private Boolean _success;

		public Boolean Success
		{
			get
			{
				return _success;
			}
		}

		internal DownloadCompletedEventArgs(Boolean success)
		{
			_success = success;
		}
	}

	public class MyDownloadManager : IDownloadManager, IBindStatusCallback, IDisposable
	{
		#region Implementation

		/// <summary>
		/// Interface ID passed to BindToStorage so that the moniker binds to its storage as an
		/// IStream.
		/// </summary>
		private readonly Guid IID_IStream = new Guid("0000000c-0000-0000-C000-000000000046");

		private IBindStatusCallback _prevCB;
		private IBinding _binding;
		private IStream _stream;
		/// <summary>
		/// Running count of bytes read from the stream, compared with the cumulative size in
		/// OnDataAvailable.
		/// </summary>
		private UInt32 _dwTotalRead;
		private Boolean _cancelled;

		/// <summary>
		/// <see cref="http://msdn.microsoft.com/workshop/networking/urlmon/reference/functions/registerbindstatuscallback.asp"/>.
		/// </summary>
		/// <param name="pbc"></param>
		/// <param name="pbsc"></param>
		/// <param name="ppbscPrevious"></param>
		/// <param name="dwReserved"></param>
		/// <returns></returns>
		[DllImport("urlmon.dll", CharSet = CharSet.Auto, SetLastError = true, PreserveSig = false)]
		public static extern void RegisterBindStatusCallback([In] IBindCtx pbc,
			[In] IBindStatusCallback pbsc,
			out IBindStatusCallback ppbscPrevious,
			[In, MarshalAs(UnmanagedType.U4)] uint dwReserved);


		[DllImport("urlmon.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern Int32 URLDownloadToFile([MarshalAs(UnmanagedType.IUnknown)] Object pCaller,
													[MarshalAs(UnmanagedType.LPWStr)] String szURL,
													[MarshalAs(UnmanagedType.LPWStr)] String szFileName,
													Int32 dwReserved,
													IntPtr lpfnCB);
		/// <summary>
		/// Guards the cancellation flag.
		/// </summary>
		private object _sync = new Object();

		/// <summary>
		/// Clears the cancel flag and the binding, stream and previous callback references before
		/// another download, and replaces the lock object.
		/// </summary>
		public void Reset()
		{
			_cancelled = false;
			_binding = null;
			_stream = null;
			_prevCB = null;
			_sync = new Object();
		}

		public void Cancel()
		{
			lock (_sync)
			{
				_cancelled = true;
			}
		}

		private Boolean Cancelled
		{
			get
			{
				lock (_sync)
				{
					return _cancelled;
				}
			}
		}
		#endregion

		#region IDownloadManager Members

		void IDownloadManager.Download(IMoniker pmk,
			IBindCtx pbc,
			UInt32 dwBindVerb,
			Int32 grfBINDF,
			IntPtr pBindInfo,
			String pszHeaders,
			String pszRedir,
			UInt32 uiCP)
		{
			String mon;
			pmk.GetDisplayName(pbc, null, out mon);
			Object uknk;

			// With no subscriber, no callback is registered, but the bind below still starts.
			if (ManageDownload != null)
			{
				ManageDownloadEventArgs args = new ManageDownloadEventArgs(this, mon);
				this.ManageDownload(this, args);
				if (args.DownloadManager == null)
				{
					// should not be null.
					throw new NotImplementedException();
				}
				if (args.DownloadManager is IBindStatusCallback)
				{
					try
					{
						// If registration throws, the chosen manager is told through its
						// DownloadCancelled event, with this instance as sender, and the bind
						// still goes ahead.
						RegisterBindStatusCallback(pbc, (IBindStatusCallback)args.DownloadManager, out _prevCB, 0);
					}
					catch
					{
						//zero byte file happens and it is bad.
						if (args.DownloadManager is MyDownloadManager)
						{
							MyDownloadManager manager = args.DownloadManager as MyDownloadManager;
							if (manager.DownloadCancelled != null)
							{
								manager.DownloadCancelled(this, new EventArgs());
							}
						}
					}
				}
			}

			Guid guid = IID_IStream;
			// Starts the bind; because GetBindInfo asks for asynchronous flags, the data arrives
			// later through the callback methods.
			pmk.BindToStorage(pbc, null, ref guid, out uknk);
		}

		#endregion

		#region IBindStatusCallback Members

		public void OnStartBinding(UInt32 dwReserved, IBinding pib)
		{
			_binding = pib;
		}

		public void GetPriority(out Int32 pnPriority)
		{
			throw new NotImplementedException();
		}

		public void OnLowResource(UInt32 reserved)
		{
			throw new NotImplementedException();
		}

		public event EventHandler<ManageDownloadEventArgs> ManageDownload;
		public event EventHandler<ProgressChangedEventArgs> DownloadProgress;
		public event EventHandler<DownloadStartedEventArgs> DownloadStarted;
		public event EventHandler<DownloadCompletedEventArgs> DownloadComplete;
		public event EventHandler DownloadCancelled;

		/// <summary>
		/// ulProgress is always 0 if BINDSTATUS equals BINDSTATUS_REDIRECTING, BINDSTATUS_BEGINDOWNLOADDATA, etc.
		/// </summary>
		/// <param name="ulProgress"></param>
		/// <param name="ulProgressMax"></param>
		/// <param name="ulStatusCode"></param>
		/// <param name="szStatusText"></param>
		public void OnProgress(UInt32 ulProgress, UInt32 ulProgressMax, BINDSTATUS ulStatusCode, String szStatusText)
		{
			switch (ulStatusCode)
			{
				case BINDSTATUS.BINDSTATUS_REDIRECTING:
				case BINDSTATUS.BINDSTATUS_BEGINDOWNLOADDATA:
					break; //we are not doing anything here.
				case BINDSTATUS.BINDSTATUS_DOWNLOADINGDATA:
					// Cancellation is acted on here: the binding is aborted and set to null once,
					// so later callbacks find it null and skip this branch.
					if (Cancelled && _binding != null)
					{
						this._binding.Abort();
						this._binding = null;
						if (DownloadCancelled != null)
						{
							DownloadCancelled(this, new EventArgs());
						}
					}
					else
					{
						if (DownloadProgress != null)
						{
							DownloadProgress(this, new ProgressChangedEventArgs(CalcPercentage(ulProgress, ulProgressMax), null));
						}
					}
					break;
				case BINDSTATUS.BINDSTATUS_ENDDOWNLOADDATA:
					break;
				case BINDSTATUS.BINDSTATUS_MIMETYPEAVAILABLE:
					break;
				// The status text here is the cache file name, passed on as the Filename of the
				// started download.
				case BINDSTATUS.BINDSTATUS_CACHEFILENAMEAVAILABLE:
					if (DownloadStarted != null)
					{
						DownloadStarted(this, new DownloadStartedEventArgs(szStatusText));
					}
					break;
			}
		}

		/// <summary>
		/// Returns a whole percentage, truncated: 512 of 2048 gives 25. A zero maximum yields 100
		/// instead of dividing by zero.
		/// </summary>
		private int CalcPercentage(uint numerator, uint denominator)
		{
			if (denominator == 0)
			{
				return 100;
			}
			else
			{
				return (int)(((float)numerator / (float)denominator) * 100);
			}
		}

		public void OnStopBinding(UInt32 hresult, String szError)
		{
			_binding = null;
			if (DownloadComplete != null)
			{
				// Success means the bind ended with S_OK; any other result reports failure.
				DownloadComplete(this, new DownloadCompletedEventArgs(hresult == NativeMethods.HResult.S_OK));
			}
		}

		public void GetBindInfo(out BINDF grfBINDF, ref BINDINFO pbindinfo)
		{
			// Asks for an asynchronous bind with asynchronous storage and the newest version of
			// the resource; pbindinfo is left as it was passed.
			grfBINDF = BINDF.BINDF_ASYNCHRONOUS | BINDF.BINDF_ASYNCSTORAGE | BINDF.BINDF_GETNEWESTVERSION;
		}

		public void OnDataAvailable(BSCF grfBSCF, uint dwSize, ref FORMATETC pFormatetc, ref STGMEDIUM pStgmed)
		{
			// The stream is taken only from the first notification and only when the medium is an
			// IStream; it is kept for later notifications.
			if ((BSCF.BSCF_FIRSTDATANOTIFICATION & grfBSCF) > 0 &&
				_stream == null &&
				pStgmed.tymed == TYMED.TYMED_ISTREAM)
			{
				_stream = (IStream)Marshal.GetObjectForIUnknown(pStgmed.unionmember);
			}

			// dwSize is the total available so far, so this is the amount not yet read: 3000 bytes
			// available after 1000 read leaves 2000.
			UInt32 dwToRead = dwSize - _dwTotalRead;

			if (_stream != null && dwToRead > 0)
			{
				UInt32 cbRead = 0;
				IntPtr pbytesRead = Marshal.AllocHGlobal(4); // enough for ptr;
				try
				{
					// The buffer is one byte larger than dwSize so the zero written at
					// buff[cbRead] still fits when a read fills it. The bytes are only counted,
					// and the buffer is dropped after the loop.
					Byte[] buff = new Byte[dwSize + 1];
					do
					{

						try
						{
							// Reads up to dwSize bytes; the count comes back through the unmanaged
							// four-byte slot.
							_stream.Read(buff, (int)dwSize, pbytesRead);
							cbRead = (uint)Marshal.ReadInt32(pbytesRead);
						}
						catch (COMException ex)
						{
							// E_PENDING: no more data yet; the rest arrives with a later notification.
							if (ex.ErrorCode != unchecked((int)0x8000000A))
							{
								throw;
							}
							cbRead = 0;
						}
						buff[cbRead] = 0;

						_dwTotalRead += cbRead;

					}
					while (cbRead > 0 && !Cancelled);
					buff = null;
				}
				finally
				{
					Marshal.FreeHGlobal(pbytesRead);
				}
			}

			if ((BSCF.BSCF_LASTDATANOTIFICATION & grfBSCF) > 0)
			{
				_stream = null;
			}

			if (Cancelled && _binding != null)
			{
				_binding.Abort();
				_binding = null;
				if (DownloadCancelled != null)
				{
					DownloadCancelled(this, new EventArgs());
				}
			}
		}

		public void OnObjectAvailable(ref Guid riid, object punk)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region IDisposable Members
		~MyDownloadManager()
		{
			Dispose(false);
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		Boolean disposed = false;

		/// <summary>
		/// Work happens only on an explicit Dispose; the finalizer path does nothing. Dispose flags
		/// cancellation and releases the binding and stream COM objects, and the disposed flag
		/// makes later calls no-ops.
		/// </summary>
		protected virtual void Dispose(Boolean disposing)
		{
			if (disposing && !disposed)
			{
				lock (_sync)
				{
					_cancelled = true;
				}

				if (_binding != null)
				{
					Marshal.ReleaseComObject(_binding);
					_binding = null;
				}

				if (_stream != null)
				{
					Marshal.ReleaseComObject(_stream);
					_stream = null;
				}

				disposed = true;
			}
		}
		#endregion
	}
}
