using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.NextDB.Managers;
using FTM.Shared.AlbumWalk;
using FTM.Shared.AlbumWalk.Interfaces;
using FTM.Shared.TreeVault;
using FTM.UI.Common.Services;
using FTM.UI.Common.TreeVaulTreeSharingDialog;
using FTM.UI.Common.TreeVaultInviteGuest;
using FTM.UI.Common.TreeVaultInviteGuest.Controls;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels.InviteLivingRelatives;
using FTM.UI.Common.TreeVaultTreeSetup;
using MyFamily.Shared.Interfaces;
using Sync.SMK;

namespace FTM.Host
{
	/// <summary>
	/// Tree sharing and guests (G): the host registers the watcher of the open tree's TreeVault
	/// original and the sharing service, and runs the sharing jobs from the Jobs menu.
	/// </summary>
	public partial class MainForm
	{
		private void AddSharing()
		{
			TreeVaultFileWatcher watcher = new TreeVaultFileWatcher(this);
			RootWorkItem.Services.Add<IExistenceOriginalFileWatcher>(watcher);
			TreeVaultSharingService sharing = new TreeVaultSharingService(RootWorkItem);
			RootWorkItem.Services.Add<ITreeVaultSharingService>(sharing);
			RootWorkItem.Services.Add<ITreeVaultSharingBaseService>(sharing);
			RootWorkItem.Services.Add<IAlbumWalkTapFilePool>(new AlbumWalkTapFilePool());
		}

		private void AddSharingJobs(ToolStripMenuItem jobs)
		{
			ToolStripMenuItem sharing = new ToolStripMenuItem("&Sharing");
			jobs.DropDownItems.Add(sharing);
			AddJob(sharing, "Tree sharing guests (G1)", async () =>
			{
				TreeVaultSharingService service = (TreeVaultSharingService)RootWorkItem.Services.Get<ITreeVaultSharingService>();
				try
				{
					await service.Refresh(true);
					ReportStatus(service.TreeInfo == null
						? "Guests kept in the tree: " + service.Guests.Count + "; the tree is not uploaded to TreeVault (or no one is signed in)"
						: "Tree " + service.TreeInfo.Name + " shared by " + service.TreeInfo.Owner + ": " + string.Join(", ", service.Guests.Where(g => !g.IsOwner).Select(g => g.PersonEmail + " (" + g.Status + ")")));
				}
				catch (Exception ex)
				{
					ReportFailure(ex);
				}
			});
			AddJob(sharing, "Send invitation (G2)", SendInvitation);
			AddJob(sharing, "Share the tree and manage guests (G6)", ShareTree);
			AddJob(sharing, "Pick contacts (G3)", PickContacts);
			AddJob(sharing, "Invitation preview (G5)", PreviewInvitation);
			AddJob(sharing, "Customise the invitation (G5)", CustomizeInvitation);
			AddJob(sharing, "Invite living relatives (G4)", InviteLivingRelatives);
			AddJob(sharing, "AlbumWALK gallery (G9)", ShowAlbumWalkGallery);
			AddJob(sharing, "Tree sharing web page (G8)", () => new TreeVaultTreeSharingDialog(RootWorkItem).ShowDialog());
			ToolStripMenuItem wizard = new ToolStripMenuItem("Tree setup wizard (G7)");
			sharing.DropDownItems.Add(wizard);
			AddJob(wizard, "Create the TreeVault tree", () => ReportWizard(TreeSetupWizard.CreateAntennaTree(RootWorkItem)));
			AddJob(wizard, "Upgrade the TreeVault tree", () => ReportWizard(TreeSetupWizard.UpgradeAntennaTree(RootWorkItem)));
			AddJob(wizard, "Add media", () => ReportWizard(TreeSetupWizard.AddMedia(RootWorkItem)));
			AddJob(wizard, "Invite guests", () => ReportWizard(TreeSetupWizard.InviteGuests(RootWorkItem)));
		}

		/// <summary>A menu item that runs a job that awaits; a job that fails is reported in the status line.</summary>
		private void AddJob(ToolStripMenuItem menu, string text, Func<Task> job)
		{
			AddJob(menu, text, (Action)(async () =>
			{
				try
				{
					await job();
				}
				catch (Exception ex)
				{
					ReportFailure(ex);
				}
			}));
		}

		/// <summary>
		/// The invitation of the first guest kept in the tree, sent by the home person, in the
		/// customise window (its preview shows the HTML); the invitation is sent through the sharing
		/// service.
		/// </summary>
		private async Task CustomizeInvitation()
		{
			IDataService tree = RootWorkItem.Services.Get<IDataService>();
			IPerson sender = tree.People.Get(((DataManager)tree).HomePerson);
			string guest = RootWorkItem.Services.Get<ITreeVaultSharingService>().Guests.FirstOrDefault(g => !g.IsOwner)?.PersonEmail;
			InvitationEmail email = new InvitationEmail(Path.GetFileNameWithoutExtension(tree.FileName), guest, sender);
			InvitationEmailCustomizeViewModel viewModel = new InvitationEmailCustomizeViewModel(sender, guest == null ? null : new EmailAddressViewModel(guest), email, RootWorkItem) { OwnerHandle = Handle };
			if (new InvitationEmailCustomizeWindow { DataContext = viewModel }.ShowDialog() == true)
				await Invite(new PersonalizedInvitation { Email = viewModel.EmailAddress, Title = email.Subject, Salutation = email.Salutation, Message = email.PersonalMessage, Signature = email.Signature });
		}

		/// <summary>
		/// The living relatives of the open tree to invite, their addresses from the contact books;
		/// the addresses of the people checked are invited, each with the person's name.
		/// </summary>
		private async Task InviteLivingRelatives()
		{
			ImportedContactCollection contacts = new ImportedContactCollection(RootWorkItem, new Contacter(RootWorkItem), FTM.UI.Common.ContactGrouping.Default);
			contacts.LoadDefaultContacts();
			InviteLivingRelativesViewModel viewModel = new InviteLivingRelativesViewModel(RootWorkItem, contacts) { OwnerHandle = Handle };
			if (new InviteLivingRelativesDialog { DataContext = viewModel }.ShowDialog() == true)
				await Invite(viewModel.Persons.Where(p => p.IsChecked).SelectMany(p => p.Emails.Where(e => !string.IsNullOrEmpty(e?.Email)).Select(e => new PersonalizedInvitation { Email = e.Email, Alias = p.Name })).ToArray());
		}

		/// <summary>The AlbumWALK gallery of the signed-in account; the album chosen for import in the status line.</summary>
		private void ShowAlbumWalkGallery()
		{
			FTM.UI.Common.AlbumWalkGallery.AlbumWalkDialogViewModel viewModel = new FTM.UI.Common.AlbumWalkGallery.AlbumWalkDialogViewModel(RootWorkItem);
			viewModel.Load();
			if (new FTM.UI.Common.AlbumWalkGallery.AlbumWalkDialog { DataContext = viewModel }.ShowDialog() == true)
				ReportStatus("AlbumWALK import: " + viewModel.SelectedAlbumItem?.DisplayName + ", " + viewModel.SelectedAlbumItem?.Stories.Count + " stories");
		}

		/// <summary>
		/// The choices the tree setup wizard returns, in the status line; an upload chosen is done,
		/// and the guests are chosen: addresses entered in the invitation dialog, or the living
		/// relatives; with the current list the tree's guests stay as they are.
		/// </summary>
		public async Task ReportWizard(TreeSetupWizardState state)
		{
			ReportStatus("Tree setup: create " + (state.CreateAntennaTree?.ToString() ?? "-") + ", media " + (state.IncludeMedia?.ToString() ?? "-") + ", guests " + (state.GuestListAction?.ToString() ?? "-"));
			if (state.CreateAntennaTree == true)
				UploadTree();
			if (state.GuestListAction == GuestListActions.EnterEmails)
				await SendInvitation();
			else if (state.GuestListAction == GuestListActions.Generate)
				await InviteLivingRelatives();
		}

		/// <summary>
		/// The upload as the cloud stand-in does it: the open tree is put in the local cloud for the
		/// signed-in account, its sync id kept in the tree, and the watcher announces it.
		/// </summary>
		public void UploadTree()
		{
			LocalCloudSyncService cloud = (LocalCloudSyncService)RootWorkItem.Services.Get<ICloudSyncService>();
			DataManager tree = (DataManager)RootWorkItem.Services.Get<IDataService>();
			if (!cloud.IsLoggedIn)
			{
				ReportStatus("Upload: no one is signed in to TreeVault");
				return;
			}
			string syncId = (tree.NextDB.TreeVaultJournalJournalProvider.SyncId ?? Guid.NewGuid()).ToString();
			tree.NextDB.DbSettingsManager.Set(TreeVaultJournalProvider.SyncIdSetting, syncId);
			cloud.Cloud.AddDocument(cloud.UserEmail, syncId, Path.GetFileNameWithoutExtension(tree.FileName), new FileInfo(tree.FileName).Length);
			((TreeVaultFileWatcher)RootWorkItem.Services.Get<IExistenceOriginalFileWatcher>()).Announce();
		}

		/// <summary>
		/// The invitation dialog as the share window opens it; each address is invited through the
		/// sharing service, and those sent in the status line.
		/// </summary>
		private async Task SendInvitation()
		{
			SendInvitationEmailViewModel viewModel = new SendInvitationEmailViewModel(RootWorkItem) { OwnerHandle = Handle };
			if (new SendInvitationEmailDialog { DataContext = viewModel }.ShowDialog() == true)
				await Invite(viewModel.Emails.Where(e => !string.IsNullOrEmpty(e?.Email)).Select(e => new PersonalizedInvitation { Email = e.Email, Alias = e.Name, Title = viewModel.Subject, Message = viewModel.PersonalMessage }).ToArray());
		}

		/// <summary>
		/// Sends the invitations through the sharing service; the addresses sent, or its failure, in
		/// the status line. While the TreeVault subscription is expired nothing is sent (the share
		/// window's Add guests is disabled then), and the status line says so.
		/// </summary>
		public async Task Invite(params PersonalizedInvitation[] invitations)
		{
			if (RootWorkItem.Services.Get<ICloudSyncService>()?.IsSubscriptionExpired ?? false)
			{
				ReportStatus("Invitation not sent: the TreeVault subscription has expired");
				return;
			}
			ITreeVaultSharingService sharing = RootWorkItem.Services.Get<ITreeVaultSharingService>();
			var sent = new System.Collections.Generic.List<string>();
			foreach (PersonalizedInvitation invitation in invitations)
			{
				if (await sharing.SendInvitation(invitation))
					sent.Add(invitation.Email);
			}
			ReportStatus(sent.Count == invitations.Length ? "Invitation sent to " + string.Join(", ", sent) : "Invitation not sent to " + string.Join(", ", invitations.Select(i => i.Email).Except(sent)));
		}

		/// <summary>
		/// The share window of the shared open tree; its result (stopped, done, cancelled) in the
		/// status line. For a tree not shared, the status line says so.
		/// </summary>
		private async Task ShareTree()
		{
			ITreeVaultSharingService sharing = RootWorkItem.Services.Get<ITreeVaultSharingService>();
			await ((TreeVaultSharingService)sharing).Refresh(true);
			if (sharing.TreeInfo == null)
			{
				ReportStatus("Tree sharing: the tree is not shared in TreeVault (or no one is signed in)");
				return;
			}
			ShowShareWindow();
		}

		/// <summary>The share window (WPF, apart so the check above runs where WPF doesn't load).</summary>
		private void ShowShareWindow()
		{
			bool? result = new TreeShareWindow { DataContext = new TreeShareWindowViewModel(RootWorkItem) { Handle = Handle } }.ShowDialog();
			ReportStatus("Tree sharing: " + (result == true ? "stopped" : result == false ? "done" : "cancelled"));
		}

		/// <summary>The contact picker as the invitation dialog opens it, its Windows book loaded.</summary>
		private void PickContacts()
		{
			ImportedContactCollection contacts = new ImportedContactCollection(RootWorkItem, new Contacter(RootWorkItem), FTM.UI.Common.ContactGrouping.Default);
			contacts.LoadDefaultContacts();
			ContactListDialog dialog = new ContactListDialog { DataContext = new ContactListDialogViewModel(contacts, false) { OwnerHandle = Handle } };
			if (dialog.ShowDialog() == true)
				ReportStatus("Contacts: " + string.Join(", ", contacts.Items.Where(i => i.IsSelected).Select(i => i.Address)));
		}

		/// <summary>The invitation's preview of the cloud's mail template, from the invitation dialog's view model; its result in the status line.</summary>
		private void PreviewInvitation()
		{
			InvitationEmailPreviewViewModel preview = new SendInvitationEmailViewModel(RootWorkItem) { OwnerHandle = Handle }.EmailPreview;
			preview.LoadEmailTemplate();
			bool? result = new InvitationEmailPreviewWindow { DataContext = preview }.ShowDialog();
			ReportStatus("Invitation preview of " + preview.TreeName + " by " + preview.CreatorName + ": " + (result == true ? "applied" : "cancelled"));
		}

		/// <summary>
		/// Watches whether the open tree's original is in TreeVault: it is when the tree's TreeVault
		/// journal names a document of the signed-in account in the cloud. The state is read when
		/// asked; a change of sign-in or an upload is announced.
		/// </summary>
		internal class TreeVaultFileWatcher : IExistenceOriginalFileWatcher
		{
			private readonly MainForm _host;

			public TreeVaultFileWatcher(MainForm host)
			{
				_host = host;
				Cloud.LoginStateChanged += (s, e) => Announce();
			}

			/// <summary>Announces the state of the open tree's original.</summary>
			public void Announce() => OriginalFileStatusChanged?.Invoke(this, OriginalFileStatus);

			private ICloudSyncService Cloud => _host.RootWorkItem.Services.Get<ICloudSyncService>();

			private DataManager Tree => _host.RootWorkItem.Services.Get<IDataService>() as DataManager;

			private string SyncId => Tree?.NextDB.TreeVaultJournalJournalProvider.SyncId?.ToString();

			private bool InCloud => SyncId != null && Cloud.Documents?.GetDocument(SyncId) != null;

			public OriginalFileStatus OriginalFileStatus => Tree == null ? OriginalFileStatus.NotSet : InCloud ? OriginalFileStatus.Exists : OriginalFileStatus.NotExists;

			public string OriginalFilePath => InCloud ? Tree.FileName : null;

			public string OriginalFileSyncId => InCloud ? SyncId : null;

			public DocumentInfo? DocumentInfo
			{
				get
				{
					if (!InCloud)
						return null;
					DataManager tree = Tree;
					IPerson home = tree.People.Get(tree.HomePerson);
					return new DocumentInfo
					{
						SyncId = SyncId,
						DocName = Path.GetFileNameWithoutExtension(tree.FileName),
						HomePerson = home?.Name?.ToString("R", null) ?? string.Empty,
						HomePersonSex = home?.Sex ?? Sex.Unknown,
						PersonsCount = tree.People.Count,
						CreateDate = File.GetCreationTime(tree.FileName),
						ModifyDate = File.GetLastWriteTime(tree.FileName)
					};
				}
			}

			public bool IsCheckInProgress => false;

			public Task CheckExistenceImmediately() => Task.CompletedTask;

			public event EventHandler<OriginalFileStatus> OriginalFileStatusChanged;

			public event EventHandler<(string ExistingId, string CurrentId)> TreeOnServerIsChanged { add { } remove { } }
		}

		/// <summary>
		/// The AlbumWALK gallery's tap files, as the player (not in this program) would hold them:
		/// a tap file for each built tap's media id, with its story's data from its album.
		/// </summary>
		internal class AlbumWalkTapFilePool : IAlbumWalkTapFilePool
		{
			private readonly System.Collections.Generic.Dictionary<string, IAlbumWalkTapFile> _taps = new System.Collections.Generic.Dictionary<string, IAlbumWalkTapFile>();

			public IAlbumWalkTapFile CreateTemporary(string mediaId, IAWTapAlbum album, System.Collections.Generic.IReadOnlyList<Task<IAlbumWalkTapFile>> albumTaps, int index)
			{
				IAlbumWalkTapFile tap = new AlbumWalkTapFile(mediaId, album?.Taps.FirstOrDefault(t => t.TapFile.ServerId == mediaId));
				_taps[mediaId] = tap;
				return tap;
			}

			public void Clear(string mediaId) => _taps.Remove(mediaId);

			private class AlbumWalkTapFile : IAlbumWalkTapFile
			{
				public AlbumWalkTapFile(string mediaId, AWTapData tapData)
				{
					MediaId = mediaId;
					TapData = tapData;
				}

				public string MediaId { get; }

				public AWTapData TapData { get; }

				public bool AutoPlay { get; set; }
			}
		}
	}
}
