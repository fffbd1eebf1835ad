/*
 * Declares the COM interop contracts of urlmon's download manager and bind-status callback, with
 * the flag enums and structs their methods take. A browser passes a download to
 * IDownloadManager.Download with a moniker and bind context, and the binding then reports to an
 * IBindStatusCallback through OnStartBinding, OnProgress and OnStopBinding. The callback can use
 * the IBinding it was handed to abort or reprioritise. The marshaller lays out interface slots and
 * struct fields in declaration order, so neither may be reordered.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace FTM.UnsafeNativeMethods
{
	// The URL moniker interfaces of urlmon (Windows SDK, urlmon.h) through which a browser hands a
	// download to the program and reports its binding. Every method of an interface is declared, in
	// its order, as COM calls them by position.

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("988934A4-064B-11D3-BB80-00104B35E7F9")]
	public interface IDownloadManager
	{
		/// <summary>
		/// pBindInfo is a raw IntPtr, so no BINDINFO is marshalled on this call; reading it takes
		/// Marshal.PtrToStructure.
		/// </summary>
		void Download(
			[In, MarshalAs(UnmanagedType.Interface)] IMoniker pmk,
			[In, MarshalAs(UnmanagedType.Interface)] IBindCtx pbc,
			[In, MarshalAs(UnmanagedType.U4)] UInt32 dwBindVerb,
			[In] Int32 grfBINDF,
			[In] IntPtr pBindInfo,
			[In, MarshalAs(UnmanagedType.LPWStr)] String pszHeaders,
			[In, MarshalAs(UnmanagedType.LPWStr)] String pszRedir,
			[In, MarshalAs(UnmanagedType.U4)] UInt32 uiCP);
	}

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("79EAC9C1-BAF9-11CE-8C82-00AA004BA90B")]
	public interface IBindStatusCallback
	{
		/// <summary>
		/// pib is the binding that the later OnProgress and OnStopBinding calls concern; keeping it
		/// is how a callback can call Abort.
		/// </summary>
		void OnStartBinding([In, MarshalAs(UnmanagedType.U4)] UInt32 dwReserved, [In, MarshalAs(UnmanagedType.Interface)] IBinding pib);

		void GetPriority(out Int32 pnPriority);

		void OnLowResource([In, MarshalAs(UnmanagedType.U4)] UInt32 reserved);

		/// <summary>
		/// ulStatusCode is marshalled as U4 into a uint enum, so codes not listed in BINDSTATUS
		/// arrive as unnamed enum values and a switch over them needs a default branch.
		/// </summary>
		void OnProgress([In, MarshalAs(UnmanagedType.U4)] UInt32 ulProgress, [In, MarshalAs(UnmanagedType.U4)] UInt32 ulProgressMax, [In, MarshalAs(UnmanagedType.U4)] BINDSTATUS ulStatusCode, [In, MarshalAs(UnmanagedType.LPWStr)] String szStatusText);

		/// <summary>
		/// hresult is unsigned here, so it compares directly with NativeMethods.HResult.S_OK; zero
		/// means the binding succeeded.
		/// </summary>
		void OnStopBinding([In, MarshalAs(UnmanagedType.U4)] UInt32 hresult, [In, MarshalAs(UnmanagedType.LPWStr)] String szError);

		/// <summary>
		/// pbindinfo is [In, Out], so fields the callback sets are copied back to the native
		/// caller.
		/// </summary>
		void GetBindInfo(out BINDF grfBINDF, [In, Out] ref BINDINFO pbindinfo);

		void OnDataAvailable([In, MarshalAs(UnmanagedType.U4)] BSCF grfBSCF, [In, MarshalAs(UnmanagedType.U4)] UInt32 dwSize, [In] ref FORMATETC pFormatetc, [In] ref STGMEDIUM pStgmed);

		void OnObjectAvailable([In] ref Guid riid, [In, MarshalAs(UnmanagedType.IUnknown)] object punk);
	}

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("79EAC9C0-BAF9-11CE-8C82-00AA004BA90B")]
	public interface IBinding
	{
		void Abort();

		void Suspend();

		void Resume();

		void SetPriority([In] Int32 nPriority);

		void GetPriority(out Int32 pnPriority);

		/// <summary>
		/// pszResult comes back as a native wide string that the marshaller turns into a managed
		/// string.
		/// </summary>
		void GetBindResult(out Guid pclsidProtocol, out UInt32 pdwResult, [MarshalAs(UnmanagedType.LPWStr)] out String pszResult, [In, Out] ref UInt32 dwReserved);
	}

	/// <summary>The states a binding reports through OnProgress (the ones a download manager reads).</summary>
	public enum BINDSTATUS : uint
	{
		BINDSTATUS_REDIRECTING = 3,
		BINDSTATUS_BEGINDOWNLOADDATA = 4,
		BINDSTATUS_DOWNLOADINGDATA = 5,
		BINDSTATUS_ENDDOWNLOADDATA = 6,
		BINDSTATUS_MIMETYPEAVAILABLE = 13,
		BINDSTATUS_CACHEFILENAMEAVAILABLE = 14
	}

	/// <summary>
	/// The flags combine with bitwise OR; for example ASYNCHRONOUS | ASYNCSTORAGE gives 0x3.
	/// </summary>
	[Flags]
	public enum BINDF : uint
	{
		BINDF_ASYNCHRONOUS = 0x00000001,
		BINDF_ASYNCSTORAGE = 0x00000002,
		BINDF_GETNEWESTVERSION = 0x00000010
	}

	/// <summary>
	/// The notification bits also combine with OR and are tested with a bitwise AND.
	/// </summary>
	[Flags]
	public enum BSCF : uint
	{
		BSCF_FIRSTDATANOTIFICATION = 0x00000001,
		BSCF_INTERMEDIATEDATANOTIFICATION = 0x00000002,
		BSCF_LASTDATANOTIFICATION = 0x00000004
	}

	/// <summary>
	/// This struct is embedded by value in BINDINFO, so its field order shifts every field after
	/// it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SECURITY_ATTRIBUTES
	{
		public UInt32 nLength;
		public IntPtr lpSecurityDescriptor;
		public Int32 bInheritHandle;
	}

	/// <summary>
	/// Sequential layout with Unicode strings must mirror the native struct field by field; fields
	/// inserted or reordered misread every later field.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct BINDINFO
	{
		public UInt32 cbSize;
		[MarshalAs(UnmanagedType.LPWStr)]
		public String szExtraInfo;
		public STGMEDIUM stgmedData;
		public UInt32 grfBindInfoF;
		public UInt32 dwBindVerb;
		[MarshalAs(UnmanagedType.LPWStr)]
		public String szCustomVerb;
		public UInt32 cbStgmedData;
		public UInt32 dwOptions;
		public UInt32 dwOptionsFlags;
		public UInt32 dwCodePage;
		public SECURITY_ATTRIBUTES securityAttributes;
		public Guid iid;
		/// <summary>
		/// pUnk is marshalled as a plain IUnknown pointer and is not cast to any interface.
		/// </summary>
		[MarshalAs(UnmanagedType.IUnknown)]
		public object pUnk;
		public UInt32 dwReserved;
	}
}
