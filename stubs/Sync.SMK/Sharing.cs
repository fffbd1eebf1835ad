// Stand-in for Sync.SMK's sharing of a tree uploaded to TreeVault: the signed-in account's
// documents and the guests each is shared with, kept in the cloud folder beside the accounts
// (LocalCloud's documents.json; no network, no mail is sent). Sharing with a guest records the
// guest as a viewer; stopping removes them.
// The cloud's state reporter stays online and raises no events by itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.Services.GeneralClient;

namespace Sync.SMK
{
	public interface IDocumentsCloudService
	{
		/// <summary>The document of the sync id; null when the account has none.</summary>
		IDocumentCloudService GetDocument(string syncId);

		/// <summary>What an upload of the tree would store: the tree file's size, its media files' size (bytes) and their count.</summary>
		(long TreeSize, long MediaSize, int MediaCount) CalculateTreeSize(FTM.Data.NextDB.FtmStorage storage, string mediaDirectory);
	}

	public interface IDocumentCloudService
	{
		string Id { get; }

		Task<bool> ShareDocument(List<PersonalizedInvitation> invitations, string docName, CancellationToken cancellationToken = default(CancellationToken));

		Task<bool> StopSharing(string email, string docName, CancellationToken cancellationToken = default(CancellationToken));

		Task<bool> StopSharingWithEveryone(string docName, CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>Fails with HttpApiException 404 when the document is not in the cloud.</summary>
		Task<SharedDocumentInfoResponse> GetDocumentSharingInfoAsync(CancellationToken cancellationToken);

		/// <summary>Raised after each sharing operation, successful or not.</summary>
		event EventHandler<TreeSharingOperationCompletedEventArgs> SharingOperationCompleted;
	}

	public interface ICloudStateReporter
	{
		bool IsOnline { get; }

		event EventHandler DocumentSharingInfoUpdated;
		event EventHandler DocumentSharingInfoUpdatedByTimer;
		event EventHandler ConnectedToServer;
		event EventHandler DisconnectedFromServer;

		/// <summary>The argument is true while the profile is being changed.</summary>
		event EventHandler<bool> ProfileChanged;
	}

	public enum TreeSharingOperations
	{
		Invite,
		Remove,
		RemoveAll
	}

	public class TreeSharingOperationCompletedEventArgs : EventArgs
	{
		public TreeSharingOperationCompletedEventArgs(TreeSharingOperations operation, bool success, IEnumerable<string> emails)
		{
			Operation = operation;
			Success = success;
			Emails = emails?.ToList() ?? new List<string>();
		}

		public TreeSharingOperations Operation { get; }

		public bool Success { get; }

		public IReadOnlyList<string> Emails { get; }
	}

	/// <summary>An invitation to one guest.</summary>
	public class PersonalizedInvitation
	{
		public string Email { get; set; }

		/// <summary>The guest's full name.</summary>
		public string Alias { get; set; }

		/// <summary>The subject of the invitation e-mail.</summary>
		public string Title { get; set; }

		public string Message { get; set; }

		public string Salutation { get; set; }

		public string Signature { get; set; }
	}

	/// <summary>The state reporter of the local cloud: always online.</summary>
	public class LocalCloudStateReporter : ICloudStateReporter
	{
		public bool IsOnline => true;

		public event EventHandler DocumentSharingInfoUpdated { add { } remove { } }
		public event EventHandler DocumentSharingInfoUpdatedByTimer { add { } remove { } }
		public event EventHandler ConnectedToServer { add { } remove { } }
		public event EventHandler DisconnectedFromServer { add { } remove { } }
		public event EventHandler<bool> ProfileChanged { add { } remove { } }
	}

	/// <summary>A tree in the local cloud and the guests it is shared with.</summary>
	public class LocalDocument
	{
		public string SyncId { get; set; }
		public string Owner { get; set; }
		public string DocName { get; set; }
		public DateTime CreationDate { get; set; } = DateTime.UtcNow;
		public DateTime ModifyDate { get; set; } = DateTime.UtcNow;
		public List<ViewerDocumentSharing> Viewers { get; } = new List<ViewerDocumentSharing>();
		/// <summary>The size of the tree file uploaded (bytes).</summary>
		public long TreeSize { get; set; }
	}

	public static class LocalCloudDocuments
	{
		private static readonly ConditionalWeakTable<LocalCloud, Dictionary<string, LocalDocumentCloudService>> Services = new ConditionalWeakTable<LocalCloud, Dictionary<string, LocalDocumentCloudService>>();

		/// <summary>One service a document, so all its users hear its sharing operations.</summary>
		internal static LocalDocumentCloudService ServiceOf(LocalCloud cloud, string syncId)
		{
			var services = Services.GetOrCreateValue(cloud);
			lock (services)
			{
				if (!services.TryGetValue(syncId, out var service))
					services[syncId] = service = new LocalDocumentCloudService(cloud, syncId);
				return service;
			}
		}

		/// <summary>
		/// Puts a tree of the owner into the local cloud (as an upload would) and returns it: the
		/// owner's tree of that id is kept with its guests; the id of another owner's tree is refused.
		/// The account's trees' size is the sum of their tree files' sizes.
		/// </summary>
		public static LocalDocument AddDocument(this LocalCloud cloud, string owner, string syncId, string docName, long treeSize)
		{
			return cloud.ChangeDocuments(store =>
			{
				var doc = store.FirstOrDefault(d => d.SyncId == syncId);
				if (doc == null)
				{
					store.Add(doc = new LocalDocument { SyncId = syncId, Owner = owner, DocName = docName });
				}
				else if (!string.Equals(doc.Owner, owner, StringComparison.OrdinalIgnoreCase))
				{
					throw new HttpApiException(403, "The tree belongs to another account");
				}
				doc.TreeSize = treeSize;
				SetUsedSize(cloud, owner, store);
				return doc;
			});
		}

		/// <summary>Deletes the owner's trees from the local cloud; the account's trees' size is then none.</summary>
		public static void RemoveDocuments(this LocalCloud cloud, string owner)
		{
			cloud.ChangeDocuments(store =>
			{
				int removed = store.RemoveAll(d => string.Equals(d.Owner, owner, StringComparison.OrdinalIgnoreCase));
				SetUsedSize(cloud, owner, store);
				return removed;
			});
		}

		private static void SetUsedSize(LocalCloud cloud, string owner, List<LocalDocument> store)
		{
			var account = cloud.Find(owner);
			account.DocumentsDBSize = store.Where(d => string.Equals(d.Owner, owner, StringComparison.OrdinalIgnoreCase)).Sum(d => d.TreeSize);
			cloud.Save(account);
		}
	}

	public class LocalDocumentsCloudService : IDocumentsCloudService
	{
		private readonly LocalCloud _cloud;
		private readonly string _owner;

		public LocalDocumentsCloudService(LocalCloud cloud, string owner)
		{
			_cloud = cloud;
			_owner = owner;
		}

		public IDocumentCloudService GetDocument(string syncId)
		{
			if (string.IsNullOrEmpty(syncId))
				return null;
			var doc = _cloud.Documents().FirstOrDefault(d => d.SyncId == syncId);
			if (doc == null || !string.Equals(doc.Owner, _owner, StringComparison.OrdinalIgnoreCase))
				return null;
			return LocalCloudDocuments.ServiceOf(_cloud, syncId);
		}

		public (long TreeSize, long MediaSize, int MediaCount) CalculateTreeSize(FTM.Data.NextDB.FtmStorage storage, string mediaDirectory)
		{
			long treeSize = File.Exists(storage.FileName) ? new FileInfo(storage.FileName).Length : 0;
			var media = Directory.Exists(mediaDirectory) ? new DirectoryInfo(mediaDirectory).GetFiles("*", SearchOption.AllDirectories) : new FileInfo[0];
			return (treeSize, media.Sum(f => f.Length), media.Length);
		}
	}

	public class LocalDocumentCloudService : IDocumentCloudService
	{
		private readonly LocalCloud _cloud;

		public LocalDocumentCloudService(LocalCloud cloud, string syncId)
		{
			_cloud = cloud;
			Id = syncId;
		}

		public string Id { get; }

		public event EventHandler<TreeSharingOperationCompletedEventArgs> SharingOperationCompleted;

		public async Task<bool> ShareDocument(List<PersonalizedInvitation> invitations, string docName, CancellationToken cancellationToken = default(CancellationToken))
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			var emails = invitations.Where(i => !string.IsNullOrEmpty(i?.Email)).Select(i => i.Email).ToList();
			bool success = Change(doc =>
			{
				foreach (var invitation in invitations.Where(i => !string.IsNullOrEmpty(i?.Email)))
				{
					var viewer = doc.Viewers.FirstOrDefault(v => string.Equals(v.Email, invitation.Email, StringComparison.OrdinalIgnoreCase));
					if (viewer == null)
					{
						doc.Viewers.Add(new ViewerDocumentSharing { Email = invitation.Email, Alias = invitation.Alias, Status = ViewerDocumentSharing.StatusEnum.Sharing });
					}
					else
					{
						viewer.Status = ViewerDocumentSharing.StatusEnum.Sharing;
					}
				}
			});
			SharingOperationCompleted?.Invoke(this, new TreeSharingOperationCompletedEventArgs(TreeSharingOperations.Invite, success, emails));
			return success;
		}

		public async Task<bool> StopSharing(string email, string docName, CancellationToken cancellationToken = default(CancellationToken))
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			bool success = Change(doc => doc.Viewers.RemoveAll(v => string.Equals(v.Email, email, StringComparison.OrdinalIgnoreCase)));
			SharingOperationCompleted?.Invoke(this, new TreeSharingOperationCompletedEventArgs(TreeSharingOperations.Remove, success, new[] { email }));
			return success;
		}

		public async Task<bool> StopSharingWithEveryone(string docName, CancellationToken cancellationToken = default(CancellationToken))
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			List<string> emails = null;
			bool success = Change(doc =>
			{
				emails = doc.Viewers.Select(v => v.Email).ToList();
				doc.Viewers.Clear();
			});
			SharingOperationCompleted?.Invoke(this, new TreeSharingOperationCompletedEventArgs(TreeSharingOperations.RemoveAll, success, emails));
			return success;
		}

		public async Task<SharedDocumentInfoResponse> GetDocumentSharingInfoAsync(CancellationToken cancellationToken)
		{
			await Task.Yield();
			cancellationToken.ThrowIfCancellationRequested();
			var doc = _cloud.Documents().FirstOrDefault(d => d.SyncId == Id);
			if (doc == null)
			{
				throw new HttpApiException(404, "Document not found");
			}
			return new SharedDocumentInfoResponse
			{
				SyncId = doc.SyncId,
				DocName = doc.DocName,
				CreationDate = doc.CreationDate,
				ModifyDate = doc.ModifyDate,
				OwnerName = doc.Owner,
				Viewers = doc.Viewers.Select(v => v.Copy()).ToList()
			};
		}

		private bool Change(Action<LocalDocument> change)
		{
			return _cloud.ChangeDocuments(store =>
			{
				var doc = store.FirstOrDefault(d => d.SyncId == Id);
				if (doc == null)
				{
					return false;
				}
				change(doc);
				doc.ModifyDate = DateTime.UtcNow;
				return true;
			});
		}
	}
}

namespace Sync.SMK.FTMCloud.Model
{
	public class SharedDocumentInfoResponse
	{
		public string SyncId { get; set; }
		public string DocName { get; set; }
		public DateTime? ModifyDate { get; set; }
		public DateTime? CreationDate { get; set; }
		public string OwnerName { get; set; }
		public List<ViewerDocumentSharing> Viewers { get; set; }
	}

	public class ViewerDocumentSharing
	{
		public enum StatusEnum
		{
			Sharing,
			Removed
		}

		public enum AcceptedEnum
		{
			No,
			Ok
		}

		public string Email { get; set; }
		public string Alias { get; set; }
		public DateTime? DocViewedDate { get; set; }
		public DateTime? AcceptedModify { get; set; }
		public StatusEnum? Status { get; set; }
		public AcceptedEnum? Accepted { get; set; }

		internal ViewerDocumentSharing Copy() => (ViewerDocumentSharing)MemberwiseClone();
	}
}
