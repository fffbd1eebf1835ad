/*
 * Drives the wizard step that asks whether media goes along with the tree. On appearing, it
 * refreshes the user's profile and, when media is allowed, compares the tree's document size plus
 * the user's used cloud size against the soft and hard limits to set Warning. IncludeMediaCommand
 * re-checks the profile: if media is allowed it records IncludeMedia and completes the step,
 * otherwise it offers a subscription dialog. One cancellation source is shared so that
 * CancelCommand and leaving the step stop a pending profile refresh.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using FTM.Data;
using FTM.Data.DB;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.UI.Common.Services;
using MyFamily.Shared.LocationConfiguration;
using Sync.SMK;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
	public enum AddMediaStepWarningType
	{
		None,
		MediaSizeLimit,
		MediaSizeDeadLimit,
	}

	public class AddMediaStepViewModel : TreeSetupWizardStepBase
	{
		/// <summary>
		/// Holds the source for the profile refresh started by IncludeMediaCommand; it is replaced,
		/// and the old one cancelled, only through ResetUpdateCancellationTokenSource.
		/// </summary>
		private System.Threading.CancellationTokenSource _updateCts;

		public AddMediaStepViewModel(TreeSetupWizardViewModel parent) : base(parent)
		{
			Warning = AddMediaStepWarningType.None;
		}

		public AddMediaStepWarningType Warning
		{
			get => Get<AddMediaStepWarningType>();
			private set => Set(value);
		}

		/// <summary>
		/// On completion, the UpgradeAntennaTree flow moves on to InviteGuests; every other flow
		/// returns None, which makes the parent close the wizard.
		/// </summary>
		public override TreeSetupWizardSteps NextStep => IsUpgradeAntennaTreeFlow ? TreeSetupWizardSteps.InviteGuests : TreeSetupWizardSteps.None;

		/// <summary>
		/// Identity reads the parent's CurrentStep, so this is true only while the parent sits on
		/// UpgradeAntennaTree.
		/// </summary>
		public bool IsUpgradeAntennaTreeFlow => Identity == TreeSetupWizardSteps.UpgradeAntennaTree;

		public override string Header => IsUpgradeAntennaTreeFlow ? base.Header : GlobalStrings.AntennaTreeSetupWizard_AddMediaHeader;

		public ICommand HelpCommand => Get<ICommand>() ?? CreateCommand(() => {
			try
			{
				HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "c_Plan/Adding_media_to_Antenna_tree.htm");
			}
			catch (Exception)
			{ }
		});

		public ICommand StartLiveChatCommand => Get<ICommand>() ?? CreateCommand(() => {
			Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultInitialUploadStartLiveChatURL.AbsoluteUri);
		});

		/// <summary>
		/// The UpdateInProgress guard drops clicks while a refresh is running, including one
		/// started by OnAppeared.
		/// </summary>
		public ICommand IncludeMediaCommand => Get<ICommand>() ?? CreateCommand(async () => {
			if (UpdateInProgress)
			{
				return;
			}

			var cloudService = WorkItem?.RootWorkItem?.Services?.Get<ICloudSyncService>();
			var userProfileService = cloudService?.GetUserProfileService();

			if (userProfileService == null)
			{
				return;
			}

			// Cancels any earlier refresh and stores the new source, so CancelCommand or
			// OnDisappeared can stop this refresh; cancellation then returns silently without
			// completing the step.
			var cts = ResetUpdateCancellationTokenSource(new CancellationTokenSource());

			try
			{
				try
				{
					UpdateInProgress = true;
					await userProfileService.UpdateIsExpired(cts);
				}
				catch (OperationCanceledException)
				{
					return;
				}
				finally
				{
					UpdateInProgress = false;
				}

				// IsMediaAllowed is a nullable bool, so null counts the same as false and leads to
				// the dialog.
				if (userProfileService.IsMediaAllowed == true)
				{
					WizardState.IncludeMedia = true;
					this.Complete();
				}
				else
				{
					// The dialog returns true only when its Learn more button was clicked; only
					// then is the subscription command run on the root work item.
					var hasSubscription = ShowMediaSubscriptionRequiredDialog();
					if (hasSubscription)
					{
						WorkItem.RootWorkItem.Commands["ManageTreeVaultSubscription"].Execute();
					}
				}
			}
			catch (Exception)
			{ }
		});

		public ICommand CancelCommand => Get<ICommand>() ?? CreateCommand(() => {
			this.ResetUpdateCancellationTokenSource(null);
			WizardState.IncludeMedia = false;
			this.Complete();
		});

		public RelayCommand LearnMoreCommand => Get<RelayCommand>() ?? CreateCommand(LearnMoreExecute);

		private void LearnMoreExecute()
		{
			Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultLearnMoreAboutSubscription.AbsoluteUri);
		}

		public ICommand SubscribeCommand => Get<ICommand>() ?? CreateCommand(() => {
			if (WorkItem == null)
			{
				return;
			}

			try
			{
				WorkItem.Commands["ManageTreeVaultSubscription"].Execute();
				// Re-runs OnAppeared so the warning reflects any subscription change made through
				// the command.
				this.OnAppeared();
			}
			catch (Exception)
			{

			}
		});

		private bool ShowMediaSubscriptionRequiredDialog()
		{
			var learnMoreButtonInfo = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.LearnMoreLargeEllipsis, null, MessageBoxService.ButtonInfo.HorizontalAlignment.Right);
			var cancelButtonInfo = MessageBoxPredefinedButtonInfoFactory.CreateCancel(null, MessageBoxService.ButtonInfo.HorizontalAlignment.Right);
			var buttons = new MessageBoxService.ButtonInfo[] { learnMoreButtonInfo, cancelButtonInfo };
			var buttonClicked = WorkItem.Services.Get<IFTMMessageBoxService>().CreateStandardDialog(GlobalStrings.TreeVaultCloudServices, GlobalStrings.UploadingTVMediaNotAllowedTitle, GlobalStrings.UploadingTVMediaNotAllowedMessage, MessageBoxService.Image.Alert, buttons, learnMoreButtonInfo, Process.GetCurrentProcess().MainWindowHandle).ShowDialog();
			// The dialog returns a nullable button index; the result is true only for a non-null
			// index inside the array that refers to the Learn more button, so closing the dialog
			// or pressing Cancel gives false.
			return buttonClicked != null && buttonClicked.GetValueOrDefault() >= 0 && buttonClicked.GetValueOrDefault() < buttons.Length && buttons[buttonClicked.GetValueOrDefault()] == learnMoreButtonInfo;
		}

		/// <summary>
		/// The refresh uses CancellationToken.None, so it is not cut short by OnDisappeared. When
		/// media is not allowed, Warning keeps its earlier value.
		/// </summary>
		public override async void OnAppeared()
		{
			var cloudService = WorkItem?.RootWorkItem?.Services?.Get<ICloudSyncService>();
			var userProfileService = cloudService?.GetUserProfileService();

			if (userProfileService == null)
			{
				return;
			}

			try
			{
				UpdateInProgress = true;
				await userProfileService?.UpdateIsExpired(CancellationToken.None);

				if (userProfileService.IsMediaAllowed != true)
				{
					return;
				}

				var dataManager = WorkItem?.RootWorkItem?.Services?.Get<MyFamily.Shared.Interfaces.IDataService>() as DataManager;
				if (dataManager == null)
				{
					return;
				}

				var (usedSize, softLimit, hardLimit) = await userProfileService.GetUserSizeInKbAsync(TimeSpan.Zero, CancellationToken.None);
				var (_, documentsSize, _) = cloudService.Documents.CalculateTreeSize(dataManager.NextDB.Storage, dataManager.MediaDirectory);
				// The tree's documentsSize is divided by 1024 and raised to at least 1, then the
				// cloud used size is added; e.g. documentsSize 2048 gives 2, plus usedSize 8000
				// gives 8002, and with soft limit 8000 and hard limit 10000 the result is
				// MediaSizeLimit.
				var docTotalSizeInKb = Math.Max(1, documentsSize / 1024) + usedSize;

				// The hard limit is tested first, so a total at or above both limits yields
				// MediaSizeDeadLimit.
				if (docTotalSizeInKb >= hardLimit)
				{
					this.Warning = AddMediaStepWarningType.MediaSizeDeadLimit;
				}
				else if (docTotalSizeInKb >= softLimit)
				{
					this.Warning = AddMediaStepWarningType.MediaSizeLimit;
				}
				else
				{
					this.Warning = AddMediaStepWarningType.None;
				}
			}
			catch (OperationCanceledException)
			{
				// ignore if it's cancelled
			}
			catch (Exception)
			{
				// ignore any exceptions in this call
			}
			finally
			{
				UpdateInProgress = false;
			}
		}

		public override void OnDisappeared()
		{
			ResetUpdateCancellationTokenSource();
		}

		/// <summary>
		/// Cancels the current source, if there is one, before replacing it; with no argument this
		/// only cancels. It returns the new token, or CancellationToken.None when the new source is
		/// null.
		/// </summary>
		private CancellationToken ResetUpdateCancellationTokenSource(CancellationTokenSource newCts = null)
		{
			this._updateCts?.Cancel();
			this._updateCts = newCts;

			return this._updateCts?.Token ?? CancellationToken.None;
		}
	}
}
