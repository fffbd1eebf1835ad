namespace FTM.UI.Common
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>The Simple MAPI message that MAPISendMail takes (MapiMessage of MAPI32.DLL).</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public class MapiMessage
	{
		public int reserved;
		public string subject;
		public string noteText;
		public string messageType;
		public string dateReceived;
		public string conversationID;
		public int flags;
		public IntPtr originator;
		public int recipCount;
		public IntPtr recips;
		public int fileCount;
		public IntPtr files;
	}

	/// <summary>A recipient of a Simple MAPI message (MapiRecipDesc).</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public class MapiRecipDesc
	{
		public int reserved;
		public int recipClass;
		public string name;
		public string address;
		public int eIDSize;
		public IntPtr entryID;
	}

	/// <summary>An attachment of a Simple MAPI message (MapiFileDesc).</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public class MapiFileDesc
	{
		public int reserved;
		public int flags;
		public int position;
		public string pathName;
		public string fileName;
		public IntPtr fileType;
	}

	/// <summary>The recipient classes of Simple MAPI (MAPI_ORIG, MAPI_TO, MAPI_CC, MAPI_BCC).</summary>
	public enum RecipientType
	{
		Orig = 0,
		To = 1,
		CC = 2,
		BCC = 3
	}
}
