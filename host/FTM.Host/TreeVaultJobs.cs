using System;
using System.Windows.Forms;
using FTM.Shared.Services;
using FTM.Shared.TreeVault;
using FTM.UI.Common;
using FTM.UI.Common.AccountOptions.View;
using FTM.UI.Common.AccountOptions.ViewModel;
using FTM.UI.Common.CompanionGuide;
using FTM.UI.Common.FenberaOffersDialog;
using FTM.UI.Common.InviteGuestIntro;
using FTM.UI.Common.OAuthDialog;
using FTM.UI.Common.StickyNotes;
using FTM.UI.Common.TreeVault;
using FTM.UI.Common.TreeVaultAccountManagerDialog;
using FTM.UI.Common.TVLoginDialog;
using Microsoft.Practices.CompositeUI;
using FTM.UI.Common.TreeVaultAccountCreate.ChangePasswordDialog;
using FTM.UI.Common.TreeVaultAccountCreate.EnterTreeVaultIDDialog;
using FTM.UI.Common.ViewModel;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.EventBroker;
using FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate;
using Sync.SMK;

namespace FTM.Host
{
	/// <summary>
	/// The TreeVault account jobs (F) of the Jobs menu, run the way the full program runs them.
	/// Their windows are WPF: where WPF can't run, the failure is reported in the status line.
	/// </summary>
	public partial class MainForm
	{
		private void AddTreeVaultJobs(ToolStripMenuItem jobs)
		{
			// The commands the library runs for the account's pages open the account manager on
			// that page; the others (registration, the cloud dashboard, unlinking a deleted tree)
			// belong to the full program.
			RootWorkItem.Commands["ManageTreeVaultSubscription"].ExecuteAction += (s, e) => ShowAccountManager(TreeVaultManagerView.Subscription);
			RootWorkItem.Commands["ManageTreeVault"].ExecuteAction += (s, e) => ShowAccountManager(TreeVaultManagerView.Account);
			RootWorkItem.EventTopics["ShowUrlOnManageTreeVaultWindow"].AddSubscription(this, nameof(OnShowUrlOnManageTreeVaultWindow), RootWorkItem, ThreadOption.UserInterface);
			foreach (string command in new[] { "RegisterTreeVault", "CloudSync", "OpenTreeDashBoard", "UnlinkTree" })
			{
				string name = command;
				RootWorkItem.Commands[name].ExecuteAction += (s, e) => ReportStatus("Command: " + name);
			}
			try
			{
				AddStickyNoteWindows();
			}
			catch (TypeLoadException ex)
			{
				// The notes windows are WPF, which doesn't load here.
				Console.Error.WriteLine("Sticky notes windows: " + ex.Message);
			}

			AddJob(jobs, "Options (D13)", () => ShowOptions(false));
			AddJob(jobs, "Sticky notes badge of the selected person (E4)", ShowStickyNotesBadge);
			ToolStripMenuItem treeVault = new ToolStripMenuItem("&TreeVault");
			jobs.DropDownItems.Add(treeVault);
			ICloudSyncService cloud = RootWorkItem.Services.Get<ICloudSyncService>();
			AddJob(treeVault, "Sign in (F1)", () => new TVLoginDialog(RootWorkItem).ShowDialog());
			AddJob(treeVault, "Account web manager (F2)", () => new TreeVaultAccountManager(RootWorkItem, TreeVaultManagerView.Account, cloud.UserEmail).ShowDialog());
			AddJob(treeVault, "Subscription page (F2)", () => new TreeVaultAccountManager(RootWorkItem, TreeVaultManagerView.Subscription, cloud.UserEmail).ShowDialog());
			AddJob(treeVault, "Account settings in Options (F3, D13)", () => ShowOptions(true));
			AddJob(treeVault, "Change password (F4)", () =>
				new ChangePasswordDlg { DataContext = new ChangePasswordVM(cloud, MessageBoxService, cloud.UserEmail) }.ShowDialog());
			AddJob(treeVault, "Forgot password by TreeVault ID (F4)", () =>
			{
				using (TreeVaultVM service = new TreeVaultVM(RootWorkItem, null, null) { OwnerHandle = Handle })
					new EnterTreeVaultIDDlg { DataContext = new EnterTreeVaultIDVM(service) }.ShowDialog();
			});
			AddJob(treeVault, "Create an account (F5)", () =>
				new CreateTreeVaultAccountDlg { DataContext = new CreateTreeVaultAccountVM(cloud) }.ShowDialog());
			AddJob(treeVault, "Choose a storage plan (F5)", () =>
			{
				CreateTreeVaultAccountVM account = new CreateTreeVaultAccountVM(cloud);
				account.CurrentPage = account.StoragePlanVM;
				new ChooseStoragePlanDlg { DataContext = account }.ShowDialog();
				ReportStatus("Storage plan: " + (account.ChosenPlan?.ToString() ?? "none"));
			});
			AddJob(treeVault, "Account options (F6)", () =>
				new AccountOptionsWindow { DataContext = new AccountOptionsVM(cloud, MessageBoxService, cloud.UserEmail) }.ShowDialog());
			AddJob(treeVault, "OAuth sign-in (F7)", () =>
			{
				OAuthDialogProcessor dialog = new OAuthDialogProcessor { Handle = Handle };
				dialog.SetContext(null, null, port => new Uri("http://localhost:" + port + "/?code=local"), true);
				ReportStatus("OAuth code: " + (dialog.GetResult() ?? "(none)"));
			});
			AddJob(treeVault, "MFA token (F8)", () =>
			{
				EnterMfaTokenDialog dialog = new EnterMfaTokenDialog();
				if (dialog.ShowDialog() == true)
					ReportStatus("Token: " + ((FTM.UI.Common.ViewModel.EnterMfaTokenVM)dialog.DataContext).Token);
			});
			AddJob(treeVault, "Enable encryption (F8)", () => ReportStatus("Enable encryption: " + new EnableEncryptionWindow().ShowDialog()));
			AddJob(treeVault, "Failed media downloads (F9)", ShowFailedMediaDownloads);
			AddJob(treeVault, "TreeVault problem media (F9)", ShowProblemMedia);
			AddJob(treeVault, "Offers page (F10)", () => new FenberaOffersView().ShowDialog());
			AddJob(treeVault, "Invite guests intro page (F10)", () =>
				new InviteGuestIntroView(RootWorkItem.Services.Get<FTM.Connectivity.IConnectionManager>(), "Invite guests").ShowDialog());
			AddJob(treeVault, "Companion Guide offer (F10)", () =>
			{
				CompanionGuideViewModel offer = new CompanionGuideViewModel { DoNotShowAgain = FTM.Shared.Settings.Default.DoNotShowCompanionGuideOffer };
				new CompanionGuideView { DataContext = offer }.ShowDialog();
				ReportStatus("Companion Guide: " + offer.Result);
			});
			AddJob(treeVault, "Check subscription expiry (F11)", async () =>
			{
				bool? expired = await new ExpirationHandler(RootWorkItem).CheckTreeVaultIsExpired(LastCheckExpirationPolicy.IgnoreCheck, userLoginAction: true);
				ReportStatus("TreeVault expired: " + (expired?.ToString() ?? "unknown (not signed in)"));
			});
			AddJob(treeVault, "Upload failed in the cloud database (F11)", () =>
			{
				if (MessageBoxService.UploadTryCompactDialog())
					ReportStatus("Compact and try again");
				else
					TreeVaultDbExceptionHelper.HandleUploadSendErrorReport(MessageBoxService, cloud, "host-upload");
			});
		}

		/// <summary>
		/// The failed media downloads popup: the sync engine downloads from the cloud the
		/// tree's media missing from its media folder, and the popup lists those that failed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowFailedMediaDownloads()
		{
			FTM.Data.DataManager tree = (FTM.Data.DataManager)RootWorkItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>();
			FTM.Sync.Composite.SyncManager sync = new FTM.Sync.Composite.SyncManager(new LocalCloud().Folder, tree.MediaDirectory);
			foreach (MyFamily.Shared.Interfaces.IMedia media in tree.Media)
			{
				if (!System.IO.File.Exists(System.IO.Path.Combine(tree.MediaDirectory, media.Filename)))
					sync.DownloadMedia((int)media.ID, media.Filename);
			}
			FTM.UI.Common.ProblematicMedia.ViewModels.ProblematicMediaViewModel failed = new FTM.UI.Common.ProblematicMedia.ViewModels.ProblematicMediaViewModel(sync, (MyFamily.Shared.MediaManager)tree.Media);
			ReportStatus("Failed media downloads: " + failed.MediaItems.Count);
			new System.Windows.Window
			{
				Title = "Failed media downloads",
				SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
				Content = new FTM.UI.Common.ProblematicMedia.ProblematicMedia { DataContext = failed }
			}.ShowDialog();
		}

		/// <summary>
		/// The media TreeVault can't take: the stand-in's plan is unpaid and allows no media, so
		/// these are all the tree's media; the plan can be upgraded.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowProblemMedia()
		{
			FTM.Data.DataManager tree = (FTM.Data.DataManager)RootWorkItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>();
			System.Collections.Generic.List<long> media = new System.Collections.Generic.List<long>();
			foreach (MyFamily.Shared.Interfaces.IMedia item in tree.Media)
				media.Add((int)item.ID);
			new FTM.UI.Common.TVProblematicMedia.TVProblematicMediaView
			{
				DataContext = new FTM.UI.Common.TVProblematicMedia.ViewModels.TVProblematicMediaViewModel(true, (MyFamily.Shared.MediaManager)tree.Media, media, RootWorkItem)
			}.ShowDialog();
		}

		/// <summary>The account manager window on the page the library asks for; where it can't open, the failure is reported.</summary>
		private void ShowAccountManager(TreeVaultManagerView page)
		{
			Action show = () => new TreeVaultAccountManager(RootWorkItem, page, RootWorkItem.Services.Get<ICloudSyncService>().UserEmail).ShowDialog();
			try
			{
				show();
			}
			catch (Exception ex)
			{
				ReportFailure(ex);
			}
		}

		/// <summary>The TreeVault problem media's Upgrade asks for a page of the account manager.</summary>
		private void OnShowUrlOnManageTreeVaultWindow(object sender, EventArgs<TreeVaultManagerView> e)
		{
			ShowAccountManager(e.Data);
		}

		/// <summary>The windows of a person's sticky notes, which the notes badge opens.</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddStickyNoteWindows()
		{
			RootWorkItem.Services.Add<IStickyNoteWindowsService>(new StickyNoteWindowsService(RootWorkItem));
		}

		/// <summary>
		/// The sticky notes badge of the selected person, as the person's views host it (an
		/// ElementHost); a click on it opens the notes window through the registered service.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowStickyNotesBadge()
		{
			System.Windows.Forms.Integration.ElementHost host = new System.Windows.Forms.Integration.ElementHost { Dock = DockStyle.Fill };
			using (FTM.UI.Common.StickyNotes.SimpleStickyNotesPopup.StickyNotesWidgetViewModel badge = new FTM.UI.Common.StickyNotes.SimpleStickyNotesPopup.StickyNotesWidgetViewModel(host))
			using (Form form = new Form { Text = "Sticky notes", ClientSize = new System.Drawing.Size(160, 60) })
			{
				badge.StickyNoteWindowsService = RootWorkItem.Services.Get<IStickyNoteWindowsService>();
				badge.SetSelectedPerson(RootWorkItem.State["SelectedPerson"] as MyFamily.Shared.IStickyNoteContainer);
				host.Child = new FTM.UI.Common.StickyNotes.SimpleStickyNotesPopup.SimpleStickyNotesPopup { DataContext = badge };
				form.Controls.Add(host);
				form.ShowDialog(this);
			}
		}

		/// <summary>The Options dialog in a work item of its own, on its TreeVault tab where asked.</summary>
		private void ShowOptions(bool treeVaultTab)
		{
			// Its TreeVault tab holds a WPF control in an ElementHost: where WPF doesn't load, the
			// dialog can't be built, and that is reported before it opens.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ProgramSettingsTreeVaultBackupTab).TypeHandle);
			WorkItem options = RootWorkItem.WorkItems.AddNew<WorkItem>();
			try
			{
				ProgramSettingsView view = options.SmartParts.AddNew<ProgramSettingsView>();
				view.ActivateTreeVault = treeVaultTab;
				options.Workspaces["ModalWindows"].Show(view);
			}
			finally
			{
				options.Terminate();
			}
		}

		private IFTMMessageBoxService MessageBoxService => RootWorkItem.Services.Get<IFTMMessageBoxService>();
	}
}
