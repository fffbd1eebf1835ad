using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Host;
using FTM.Shared.TreeVault;
using FTM.UI.Common.Services;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using FTM.UI.Common.TreeVaultTreeSetup;
using MyFamily.Shared.Contacts;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class SharingTests
	{
		// TreeInfoViewModel holds a WPF bitmap, and the import of contacts as guests reads their
		// WPF pictures, which don't load under Mono: the guests of a tree in the cloud and the
		// import are followed through the code; the guests kept in the tree are run here.
		private static PersonViewModel Guest(string name, string email, string phone = null)
			=> new PersonViewModel(null) { PersonName = name, PersonEmail = email, PersonPhone = phone, IsEditable = true };

		[Fact]
		public void GuestsAreKeptInTheTreeDedupedByTheirKeyAndRemoved()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			using (MainForm host = new MainForm())
			{
				host.OpenTree(path);
				ITreeVaultSharingService sharing = host.RootWorkItem.Services.Get<ITreeVaultSharingService>();
				Assert.Same(sharing, host.RootWorkItem.Services.Get<ITreeVaultSharingBaseService>());

				// The same name twice is one guest (one detail) with two e-mails.
				sharing.SaveGuests(new[] { Guest("Ann Lee", "ann@example.org"), Guest("Ann Lee", "ann.lee@example.org") });
				Assert.Equal(new[] { "ann.lee@example.org", "ann@example.org" }, sharing.Guests.Select(g => g.PersonEmail).OrderBy(e => e));
				Assert.Single(sharing.Guests.Select(g => g.ContactDetailRecordId).Distinct());
				Assert.True(sharing.ContainsGuest("ANN@example.org"));
				Assert.True(((ITreeVaultSharingBaseService)sharing).HasLocalGuests);

				// Removing guests never invited drops them from the tree.
				sharing.RemoveGuests(sharing.Guests.ToList());
				Assert.Empty(sharing.Guests);
				Assert.False(((ITreeVaultSharingBaseService)sharing).HasLocalGuests);
				host.CloseTree();
			}
			File.Delete(path);
		}

		// The wizard, the invitation dialog and the share window are WPF (followed through the
		// code), and so is the tree's card the sharing service lists the guests with: the chain
		// below them, the host's upload and invitations and the service's stop, is run here.
		[Fact]
		public void AnUploadedTreeIsSharedWithTheGuestsInvitedUntilSharingStops()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			string before = Environment.GetEnvironmentVariable("FTM_CLOUD");
			Environment.SetEnvironmentVariable("FTM_CLOUD", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
			SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
			try
			{
				using (MainForm host = new MainForm())
				using (new ThisThreadPosts(host))
				{
					host.OpenTree(path);
					var cloud = (global::Sync.SMK.LocalCloudSyncService)host.RootWorkItem.Services.Get<global::Sync.SMK.ICloudSyncService>();
					Pump(cloud.SSORegisterAsync("ann@example.org", "Ann", "Lee", "secret123", new DateTime(1970, 1, 1), "US", "AR", "", "en", CancellationToken.None));
					Pump(cloud.SSOLoginAsync("ann@example.org", "secret123", CancellationToken.None));
					host.UploadTree();
					var document = cloud.Documents.GetDocument(host.RootWorkItem.Services.Get<IExistenceOriginalFileWatcher>().OriginalFileSyncId);

					// The unpaid plan invites no one; a paid one (set here) invites.
					var bob = new global::Sync.SMK.PersonalizedInvitation { Email = "bob@example.org" };
					var cy = new global::Sync.SMK.PersonalizedInvitation { Email = "cy@example.org" };
					Pump(host.Invite(bob, cy));
					Assert.Equal("Invitation not sent: the TreeVault subscription has expired", host.StatusText);
					Assert.Empty(Pump(document.GetDocumentSharingInfoAsync(CancellationToken.None)).Viewers);
					cloud.SetPaidPlanForTest(true);
					Pump(host.Invite(bob, cy));
					Assert.Equal("Invitation sent to bob@example.org, cy@example.org", host.StatusText);
					Assert.Equal(new[] { "bob@example.org", "cy@example.org" }, Pump(document.GetDocumentSharingInfoAsync(CancellationToken.None)).Viewers.Select(v => v.Email));
					host.CloseTree();
				}

				// A restart: a second host on the same cloud folder and tree finds the tree in the cloud
				// (the sharing service's uploaded original is the open tree) with its two guests, and
				// the chain goes on there.
				using (MainForm host = new MainForm())
				using (new ThisThreadPosts(host))
				{
					host.OpenTree(path);
					var cloud = (global::Sync.SMK.LocalCloudSyncService)host.RootWorkItem.Services.Get<global::Sync.SMK.ICloudSyncService>();
					TreeVaultSharingService sharing = (TreeVaultSharingService)host.RootWorkItem.Services.Get<ITreeVaultSharingService>();
					Pump(cloud.SSOLoginAsync("ann@example.org", "secret123", CancellationToken.None));
					Assert.True(sharing.IsOriginalUploadedTVFileOpenNow);
					var document = cloud.Documents.GetDocument(host.RootWorkItem.Services.Get<IExistenceOriginalFileWatcher>().OriginalFileSyncId);
					Assert.Equal(new[] { "bob@example.org", "cy@example.org" }, Pump(document.GetDocumentSharingInfoAsync(CancellationToken.None)).Viewers.Select(v => v.Email));

					// Uploaded again, the tree keeps its guests, and the used size is the tree file's.
					host.UploadTree();
					long size = new FileInfo(path).Length;
					Assert.Equal(2, Pump(document.GetDocumentSharingInfoAsync(CancellationToken.None)).Viewers.Count);
					Assert.Equal(size / 1024, Pump(cloud.GetUserProfileService().GetUserSizeInKbAsync(TimeSpan.Zero)).UsedSize);
					Assert.True(Pump(sharing.StopSharing("bob@example.org")));
					Assert.Equal(new[] { "cy@example.org" }, Pump(document.GetDocumentSharingInfoAsync(CancellationToken.None)).Viewers.Select(v => v.Email));

					// Another account's upload of the tree doesn't take it over.
					Pump(cloud.SSOLogoutAsync());
					Pump(cloud.SSORegisterAsync("dan@example.org", "Dan", "Lee", "secret123", new DateTime(1970, 1, 1), "US", "AR", "", "en", CancellationToken.None));
					Pump(cloud.SSOLoginAsync("dan@example.org", "secret123", CancellationToken.None));
					Assert.Throws<global::Sync.SMK.Services.GeneralClient.HttpApiException>(() => host.UploadTree());
					Assert.Equal("ann@example.org", Pump(document.GetDocumentSharingInfoAsync(CancellationToken.None)).OwnerName);
					host.CloseTree();
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("FTM_CLOUD", before);
				File.Delete(path);
			}
		}

		// The wizard and the dialogs its guest choices open are WPF (followed through the code): the
		// host's answer to each choice is run here, where the view model of the dialog it opens
		// can't load.
		[Fact]
		public void TheWizardsGuestChoiceOpensItsDialogOrKeepsTheTreesGuests()
		{
			using (MainForm host = new MainForm())
			{
				Assert.Contains(".SendInvitationEmailViewModel:", host.ReportWizard(new TreeSetupWizardState { GuestListAction = GuestListActions.EnterEmails }).Exception.InnerException.Message);
				Assert.Contains(".InviteLivingRelativesViewModel:", host.ReportWizard(new TreeSetupWizardState { GuestListAction = GuestListActions.Generate }).Exception.InnerException.Message);
				Assert.Null(host.ReportWizard(new TreeSetupWizardState { GuestListAction = GuestListActions.UseCurrent }).Exception);
			}
		}

		/// <summary>Runs this thread's messages until the task (whose awaits come back here) ends.</summary>
		private static T Pump<T>(Task<T> task)
		{
			Pump((Task)task);
			return task.Result;
		}

		private static void Pump(Task task)
		{
			while (!task.IsCompleted)
				System.Windows.Forms.Application.DoEvents();
			task.GetAwaiter().GetResult();
		}

		[Fact]
		public void AGuestsPhonesAreSplitAtCommasTrimmedAndKeptOnce()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			using (MainForm host = new MainForm())
			{
				host.OpenTree(path);
				TreeVaultSharingService sharing = (TreeVaultSharingService)host.RootWorkItem.Services.Get<ITreeVaultSharingService>();
				sharing.SaveGuests(new[] { Guest("Bob Ray", "bob@example.org", "555-1, 555-2,,555-1") });
				PersonViewModel bob = sharing.Guests.Single();
				Assert.Equal(new[] { "555-1", "555-2" }, sharing.GetGuestPhones(bob).OrderBy(p => p));
				host.CloseTree();
			}
			File.Delete(path);
		}

		[Fact]
		public void TheContacterLoadsAnAddressBooksContactsWithTheirGroups()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "windows.csv"), "Name,Email,Group,Phone,Id\nCarl Berg,carl@example.org,Family,555-7,c1\nDora Holm,dora@example.org;dora@work.example.org,Family,,d1\n");
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			string before = Environment.GetEnvironmentVariable("FTM_CONTACTS");
			Environment.SetEnvironmentVariable("FTM_CONTACTS", folder);
			try
			{
				using (MainForm host = new MainForm())
				{
					host.OpenTree(path);
					TreeVaultSharingService sharing = (TreeVaultSharingService)host.RootWorkItem.Services.Get<ITreeVaultSharingService>();

					// The picker's default source: the Windows book, loaded by the contacter.
					Contacter contacter = new Contacter(host.RootWorkItem);
					// Started with no context, it reports on a pool thread, waited for here.
					SynchronizationContext context = SynchronizationContext.Current;
					SynchronizationContext.SetSynchronizationContext(null);
					contacter.GetWindowsContacts();
					SynchronizationContext.SetSynchronizationContext(context);
					SpinWait.SpinUntil(() => contacter.HasWindowsContacts, 60000);
					var contacts = contacter.WindowsContacts.OfType<IContact>().ToList();
					Assert.Equal(new[] { "Carl Berg", "Dora Holm" }, contacts.Select(c => c.Name.DisplayName));
					Assert.Equal("Family", contacts[1].Memberships.Single().Name);

					host.CloseTree();
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("FTM_CONTACTS", before);
				File.Delete(path);
				Directory.Delete(folder, true);
			}
		}

		// The invitation dialog and its chip input are WPF (followed through the code): the rule
		// its addresses are checked by is run here.
		[Theory]
		[InlineData("a@b.com", true)]
		[InlineData("ann.lee@mail.example.org", true)]
		[InlineData("a@b", false)]
		[InlineData("a b@c.com", false)]
		[InlineData("a@b.com;c@d.com", false)]
		[InlineData("", false)]
		public void AnInvitationAddressIsNameAtDomainWithoutSeparators(string email, bool valid)
		{
			Assert.Equal(valid, FTM.UI.Common.ValidationRules.EmailValidationRule.IsEmailAddressValid(email));
		}

		[Fact]
		public void AddingGuestsIsDisabledWhileTheSubscriptionIsExpired()
		{
			using (MainForm host = new MainForm())
			{
				var cloud = (global::Sync.SMK.LocalCloudSyncService)host.RootWorkItem.Services.Get<global::Sync.SMK.ICloudSyncService>();
				Assert.False(new TreeShareWindowViewModel(host.RootWorkItem).AddGuestsCommand.CanExecute(null));
				cloud.SetPaidPlanForTest(true);
				Assert.True(new TreeShareWindowViewModel(host.RootWorkItem).AddGuestsCommand.CanExecute(null));
			}
		}

		// The sharing page is a WebView2 window (followed through the code): its scripting
		// object, the view model the page calls, is run here; its token renewal answers through
		// a WPF dispatcher (Mono's lacks Invoke) and is followed through the code.
		[Fact]
		public async Task TheSharingPageGetsTheSignedInSessionsToken()
		{
			var cloud = new global::Sync.SMK.LocalCloudSyncService(new global::Sync.SMK.LocalCloud(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
			var workItem = new Microsoft.Practices.CompositeUI.WorkItem();
			workItem.Services.Add<global::Sync.SMK.ICloudSyncManagementService>(cloud);
			var page = new FTM.UI.Common.TreeVaulTreeSharingDialog.TreeVaultTreeSharingViewModel(workItem);
			Assert.Equal(MyFamily.Shared.LocationConfiguration.LocationProvider.Current.TreeVaultTreeSharingURL, page.Url);
			Assert.Null(page.GetToken());

			await cloud.SSORegisterAsync("ann@example.org", "Ann", "Lee", "secret123", new DateTime(1970, 1, 1), "US", "AR", "", "en", CancellationToken.None);
			await cloud.SSOLoginAsync("ann@example.org", "secret123", CancellationToken.None);
			string token = page.GetToken();
			Assert.NotNull(token);
			await cloud.UpdateSessionToken(CancellationToken.None);
			Assert.NotEqual(token, page.GetToken());
		}

		// The customise window, its view model (its contact list is a WPF collection view) and the
		// HTML preview are WPF (followed through the code): the invitation they edit and show is
		// run here.
		[Fact]
		public async Task TheInvitationFillsTheTemplatesTagsWithTheGuestTreeAndUsersTexts()
		{
			var email = new FTM.UI.Common.TreeVaultInviteGuest.InvitationEmail("Lee <Family>", "ann@example.org", null);
			email.PersonalMessage = "See you & yours";
			email.Signature = "Bob";
			string html = await email.GetHTMLAsync(CancellationToken.None);
			Assert.Contains("<p>Dear ann@example.org,</p>", html);
			Assert.Contains("the family tree Lee &lt;Family&gt;.", html);
			Assert.Contains("<p>See you &amp; yours</p><p>Bob</p>", html);
		}
			// The invite living relatives dialog and its view model are WPF (followed through the
		// code): the people its list is made of are run here.
		[Fact]
		public void TheRelativesToInviteAreLivingAdultsOrHaveAnEmailAndNewOnesAreMarkedOnce()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			using (var tree = FTM.Data.DataManager.CreateSample(path))
			{
				// The sample's people are dead or born too long ago; Ann has no birth, Tom is a child, Eve a child with an e-mail.
				tree.Db.Execute("INSERT INTO Person (ID, Sex, GivenName, FamilyName) VALUES (8, 2, 'Ann', 'Lee'), (9, 1, 'Tom', 'Lee'), (10, 2, 'Eve', 'Lee')");
				tree.Db.Execute("INSERT INTO Fact (PersonID, FactTypeID, Date) VALUES (9, 3, '2020'), (10, 3, '2021')");
				tree.Db.Execute("INSERT INTO Fact (PersonID, FactTypeID, Text) VALUES (10, $p0, 'eve@example.org')", (int)FactTypeID.Email);
				var people = (FTM.Data.IFtmPersonManagerForMerge)tree.People;
				var listed = people.GetAdultLivingOrHasEmail(p => true).ToArray();
				Assert.Equal(new[] { 8, 10 }, listed.Select(p => (int)p.ID));
				Assert.Equal(new[] { 8, 10 }, people.FilterChangedAdultLivingOrHasEmail(listed).Select(id => (int)id));
				Assert.Empty(people.FilterChangedAdultLivingOrHasEmail(listed));
			}
			File.Delete(path);
		}
	}
}
