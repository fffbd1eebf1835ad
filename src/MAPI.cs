/*
 * Sends an email through the Windows Simple MAPI call MAPISendMail, using the attachment paths,
 * subject, body and recipient addresses given to the constructor. SendMessage fills a MapiMessage
 * and copies the recipient and attachment arrays into unmanaged blocks of packed structs through
 * GetRecipients and GetFileAttachments. It then calls MAPISendMail with the logon and edit dialog
 * flags, and Free destroys each marshalled struct and releases both blocks. The counts set on the
 * message must match the number of structs written, because Free walks exactly that many entries.
 */
namespace FTM.UI.Common
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Facilitate the sending of mail through MAPI.
	/// </summary>
	public sealed class MAPI
	{
		/// <summary>
		/// Show a logon dialog box if required.
		/// </summary>
		private const UInt32 MAPI_LOGON_UI = 1;

		/// <summary>
		/// Show a dialog box so the user can edit the message before sending.
		/// </summary>
		private const UInt32 MAPI_DIALOG = 8;

		/// <summary>
		/// MAPI dll function.
		/// </summary>
		[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
		private static extern uint MAPISendMail(IntPtr lhSession,
			IntPtr ulUIParam,
			MapiMessage lpMessage, uint flFlags,
			uint ulReserved);

		#region Fields

		/// <summary>
		/// Full paths of the files to attach; each one becomes an attachment whose display name is
		/// the file name part of the path.
		/// </summary>
		private readonly string[] files;

		/// <summary>
		/// Addresses that each become a To recipient; null or empty means the message carries no
		/// recipients.
		/// </summary>
		private readonly string[] recipients;

		private readonly string subject = String.Empty;

		private readonly string messageBody = String.Empty;

		#endregion Fields

		#region Interface

		public MAPI(string[] files, string subject, string messageBody,
			string[] recipients)
		{
			this.files      = files;
			this.subject    = subject;
			this.messageBody= messageBody;
			this.recipients = recipients;
		}

		public void SendMessage()
		{
			MapiMessage message = new MapiMessage();
			message.subject = subject;
			message.noteText = messageBody;
			message.fileCount = files == null ? 0 : files.Length;
			message.files = GetFileAttachments();
			message.recipCount = recipients == null ? 0 : recipients.Length;
			message.recips = GetRecipients();

			// The flags combine to 9, so MAPI may ask the user to log on and shows the message for
			// editing before it is sent.
			MAPISendMail(IntPtr.Zero, IntPtr.Zero, message,
				MAPI_LOGON_UI | MAPI_DIALOG, 0);

			Free(ref message);
		}

		#endregion Interface

		#region Implementaion

		private IntPtr GetRecipients()
		{
			if (recipients == null || recipients.Length == 0)
			{
				return IntPtr.Zero;
			}

			int recipientSize = Marshal.SizeOf(
				typeof (MapiRecipDesc));

			List<MapiRecipDesc> items = GetRecipientsAsList();

			// One contiguous block holds every struct back to back; with three recipients it is
			// three struct sizes long, and current steps one size per write.
			IntPtr result = Marshal.AllocHGlobal(items.Count*recipientSize);
			IntPtr current = result;

			foreach (MapiRecipDesc recipient in items)
			{
				Marshal.StructureToPtr(recipient, current, false);
				current += recipientSize;
			}

			return result;
		}

		private List<MapiRecipDesc> GetRecipientsAsList()
		{
			List<MapiRecipDesc> items = new List<MapiRecipDesc>();
			foreach (string emailAddress in recipients)
			{
				MapiRecipDesc recipient = new MapiRecipDesc();
				recipient.recipClass = (int) RecipientType.To;
				recipient.name = emailAddress;
				items.Add(recipient);
			}
			return items;
		}

		private void Free(ref MapiMessage message)
		{
			int size = Marshal.SizeOf(typeof (MapiRecipDesc));

			if (message.recips != IntPtr.Zero)
			{
				IntPtr current = message.recips;
				for (int i = 0; i < message.recipCount; i++)
				{
					// DestroyStructure releases the strings that StructureToPtr allocated inside
					// each struct, which FreeHGlobal alone would not free.
					Marshal.DestroyStructure(current, typeof (MapiRecipDesc));
					current += size;
				}
				Marshal.FreeHGlobal(message.recips);
			}

			if (message.files != IntPtr.Zero)
			{
				size = Marshal.SizeOf(typeof (MapiFileDesc));

				IntPtr current = message.files;
				for (int i = 0; i < message.fileCount; i++)
				{
					Marshal.DestroyStructure(current, typeof (MapiFileDesc));
					current += size;
				}
				Marshal.FreeHGlobal(message.files);
			}
		}

		private IntPtr GetFileAttachments()
		{
			if(files == null || files.Length == 0)
			{
				return IntPtr.Zero;
			}

			int fileCount = files.Length;
			int fileDescSize = Marshal.SizeOf(typeof(MapiFileDesc));

			IntPtr result = Marshal.AllocHGlobal(fileCount*fileDescSize);

			// One struct with position -1 is reused for every file; only the two names change
			// before each copy into the block.
			MapiFileDesc fileDescription = new MapiFileDesc();
			fileDescription.position = -1;

			IntPtr current = result;
			foreach(string file in files)
			{
				fileDescription.fileName = Path.GetFileName(file);
				fileDescription.pathName = file;
				Marshal.StructureToPtr(fileDescription, current, false);
				current += fileDescSize;
			}
			return result;
		}
		#endregion
	}
}
