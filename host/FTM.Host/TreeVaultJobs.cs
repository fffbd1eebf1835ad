using System;
using System.Windows.Forms;
using FTM.Shared.Services;
using FTM.Shared.TreeVault;
using FTM.UI.Common;
using FTM.UI.Common.AccountOptions.View;
using FTM.UI.Common.AccountOptions.ViewModel;
using FTM.UI.Common.OAuthDialog;
using FTM.UI.Common.TreeVault;
using FTM.UI.Common.TreeVaultAccountCreate.ChangePasswordDialog;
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
			// The command the library runs to manage the subscription belongs to the full program.
			RootWorkItem.Commands["ManageTreeVaultSubscription"].ExecuteAction += (s, e) => ReportStatus("Command: ManageTreeVaultSubscription");

			ToolStripMenuItem treeVault = new ToolStripMenuItem("&TreeVault");
			jobs.DropDownItems.Add(treeVault);
			ICloudSyncService cloud = RootWorkItem.Services.Get<ICloudSyncService>();
			AddJob(treeVault, "Change password (F4)", () =>
				new ChangePasswordDlg { DataContext = new ChangePasswordVM(cloud, MessageBoxService, cloud.UserEmail) }.ShowDialog());
			AddJob(treeVault, "Create an account (F5)", () =>
				new CreateTreeVaultAccountDlg { DataContext = new CreateTreeVaultAccountVM(cloud) }.ShowDialog());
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

		private IFTMMessageBoxService MessageBoxService => RootWorkItem.Services.Get<IFTMMessageBoxService>();
	}
}
