using System;

namespace FTM.Shared.TreeVault
{
	/// <summary>
	/// A person a shared tree is shown to, with the state of the invitation. A struct: the guest
	/// list's lookup of a viewer that isn't there gives one with no status.
	/// </summary>
	public struct ViewerDocument
	{
		public enum StatusEnum
		{
			New,
			Accepted,
			NonAccepted,
			InvitedTemporary,
			Invited,
			Joined,
			Declined,
			NoResponse,
			Processed
		}

		public ViewerDocument(string email, string alias, DateTime? docViewedDate, DateTime? acceptedModify, StatusEnum? status)
		{
			Email = email;
			Alias = alias;
			DocViewedDate = docViewedDate;
			AcceptedModify = acceptedModify;
			Status = status;
		}

		public string Email { get; }

		/// <summary>The guest's full name as the owner gave it.</summary>
		public string Alias { get; }

		public DateTime? DocViewedDate { get; }

		public DateTime? AcceptedModify { get; }

		public StatusEnum? Status { get; }
	}

	public static class ViewerDocumentStatusExtensions
	{
		/// <summary>The status shown for a guest: accepted, joined or rejected; a new guest shows as
		/// invited once the invitation is sent, else nothing.</summary>
		public static string GetStatusMessage(this ViewerDocument.StatusEnum status, bool invitationSent)
		{
			switch (status)
			{
				case ViewerDocument.StatusEnum.Accepted:
					return GlobalStrings.TreeSharingPersonStatus_InvitationAccepted;
				case ViewerDocument.StatusEnum.Joined:
					return GlobalStrings.TreeSharingPersonStatus_Joined;
				case ViewerDocument.StatusEnum.Declined:
					return GlobalStrings.TreeSharingPersonStatus_Rejected;
				case ViewerDocument.StatusEnum.Invited:
					return GlobalStrings.TreeSharingPersonStatus_Invited;
				default:
					return invitationSent ? GlobalStrings.TreeSharingPersonStatus_Invited : string.Empty;
			}
		}
	}

	/// <summary>A guest row of a guest list.</summary>
	public interface IGuestPersonListItem
	{
		string PersonName { get; }

		string PersonEmail { get; }

		ViewerDocument.StatusEnum Status { get; }
	}

	/// <summary>The open tree as it is uploaded to TreeVault.</summary>
	public struct DocumentInfo
	{
		public string SyncId { get; set; }
		public string DocName { get; set; }
		public string HomePerson { get; set; }
		public MyFamily.Shared.Interfaces.Sex HomePersonSex { get; set; }
		public int PersonsCount { get; set; }
		public DateTime CreateDate { get; set; }
		public DateTime ModifyDate { get; set; }

		/// <summary>The home person's picture in base64, optionally prefixed "base64:".</summary>
		public string HomePersonPicture { get; set; }
	}

	/// <summary>Who a TreeVault tree is shared with.</summary>
	public struct SharedDocumentInfo
	{
		/// <summary>A document shared with no one.</summary>
		public static readonly SharedDocumentInfo NoGuests = new SharedDocumentInfo(null, null, null, null, null, new System.Collections.Generic.List<ViewerDocument>(), false);

		public SharedDocumentInfo(string syncId, string docName, DateTime? modifyDate, DateTime? creationDate, string ownerName, System.Collections.Generic.List<ViewerDocument> viewers, bool haveGuests)
		{
			SyncId = syncId;
			DocName = docName;
			ModifyDate = modifyDate;
			CreationDate = creationDate;
			OwnerName = ownerName;
			Viewers = viewers;
			HaveGuests = haveGuests;
		}

		public string SyncId { get; }
		public string DocName { get; }
		public DateTime? ModifyDate { get; }
		public DateTime? CreationDate { get; }
		public string OwnerName { get; }
		public System.Collections.Generic.List<ViewerDocument> Viewers { get; }
		public bool HaveGuests { get; }
	}

	public enum OriginalFileStatus
	{
		NotSet,
		Exists,
		NotExists,
		Deleted
	}

	/// <summary>Watches whether the open tree's original is uploaded to TreeVault.</summary>
	public interface IExistenceOriginalFileWatcher
	{
		OriginalFileStatus OriginalFileStatus { get; }

		/// <summary>The path of the tree file whose original is uploaded.</summary>
		string OriginalFilePath { get; }

		/// <summary>The cloud document's sync id; null when not uploaded.</summary>
		string OriginalFileSyncId { get; }

		DocumentInfo? DocumentInfo { get; }

		bool IsCheckInProgress { get; }

		System.Threading.Tasks.Task CheckExistenceImmediately();

		event EventHandler<OriginalFileStatus> OriginalFileStatusChanged;

		event EventHandler<(string ExistingId, string CurrentId)> TreeOnServerIsChanged;
	}
}
