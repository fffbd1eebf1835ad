/*
 * Wizard step that decides whether media goes to the cloud with the tree. When it appears, it
 * refreshes the user profile and, if media is allowed, compares the local tree's media plus the
 * space already used against the account limits to choose a Warning. IncludeMediaCommand checks
 * the profile again. It then either records IncludeMedia = true and completes the step, or offers
 * a subscription upgrade. CancelCommand records false and completes. A single cancellation source,
 * swapped by ResetUpdateCancellationTokenSource, lets a new include request, Cancel or leaving the
 * step cancel a pending include check.
 */
using System;
using System.Threading;
using System.Windows.Input;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Services;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;
using FTM.Shared.ViewModels;
using FTM.UI.Common.Services;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using MyFamily.Shared.LocationConfiguration;
using Sync.SMK;
using Utils = FTM.Shared.Utils;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
	public class AddMediaStepViewModel : TreeSetupWizardStepBase
	{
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
		/// After completing in the UpgradeAntennaTree flow the wizard moves on to InviteGuests;
		/// otherwise None makes the parent close the wizard.
		/// </summary>
		public override TreeSetupWizardSteps NextStep =>
			IsUpgradeAntennaTreeFlow
				? TreeSetupWizardSteps.InviteGuests
				: TreeSetupWizardSteps.None;

		/// <summary>
		/// Identity is the parent's current step, so this is true whenever the wizard is currently
		/// on UpgradeAntennaTree.
		/// </summary>
		public bool IsUpgradeAntennaTreeFlow => Identity == TreeSetupWizardSteps.UpgradeAntennaTree;

		public override string Header =>
			IsUpgradeAntennaTreeFlow
				? base.Header
				: GlobalStrings.AntennaTreeSetupWizard_AddMediaHeader;


		public ICommand HelpCommand => Get<ICommand>() ?? CreateCommand(() =>
		{
			try
			{
				var helpFile = Utils.GetHelpFilePath();
				FTM.Shared.HelpUtility.ShowHelp(helpFile, System.Windows.Forms.HelpNavigator.Topic, "c_Plan/Adding_media_to_Antenna_tree.htm");
			}
			catch (Exception ex)
			{
				// eat it
			}
		});

		public ICommand StartLiveChatCommand => Get<ICommand>() ?? CreateCommand(() =>
		{
			Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultInitialUploadStartLiveChatURL.AbsoluteUri);
		});

		public ICommand IncludeMediaCommand => Get<ICommand>() ?? CreateCommand(async () => 
		{
			// UpdateInProgress is also set by OnAppeared, so a click while either check runs is
			// ignored.
			if (UpdateInProgress)
				return;

			var syncService = WorkItem?.RootWorkItem?.Services?.Get<ICloudSyncService>();
			var userProfile = syncService?.GetUserProfileService();
			if (userProfile == null)
				return;

			// Cancels the previous include check's source and installs a fresh one whose token is
			// passed to the update.
			var cancellationToken = ResetUpdateCancellationTokenSource(new CancellationTokenSource());
			try
			{
				try
				{
					UpdateInProgress = true;
					await userProfile.UpdateIsExpired(cancellationToken);
				}
				catch (OperationCanceledException)
				{
					// A cancelled check ends here without completing the step or prompting; the
					// finally block still clears UpdateInProgress.
					return;
				}
				finally
				{
					UpdateInProgress = false;
				}

				// Anything other than exactly true leads to the upgrade prompt, and the step stays
				// open.
				if (userProfile.IsMediaAllowed == true)
				{
					WizardState.IncludeMedia = true;
					Complete();
				}
				else
				{
					// The subscription command is run from the root work item only when the user
					// chose the upgrade button.
					if (ShowMediaSubscriptionRequiredDialog())
						WorkItem.RootWorkItem.Commands["ManageTreeVaultSubscription"].Execute();
				}
			}
			catch (Exception)
			{
				// eat it
			}

		});

		public ICommand CancelCommand => Get<ICommand>() ?? CreateCommand(() =>
		{
			// Cancels the token of any pending IncludeMediaCommand check before the step
			// completes.
			ResetUpdateCancellationTokenSource();

			WizardState.IncludeMedia = false;
			Complete();
		});

		public RelayCommand LearnMoreCommand => Get<RelayCommand>() ?? CreateCommand(LearnMoreExecute);

		private void LearnMoreExecute()
		{
			Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultLearnMoreAboutSubscription.AbsoluteUri);
		}
		public ICommand SubscribeCommand => Get<ICommand>() ?? CreateCommand(() =>
		{
			if (WorkItem == null)
				return;

			try
			{
				// After the subscription command returns, OnAppeared reruns the checks so Warning
				// reflects any change to the account.
				WorkItem.Commands["ManageTreeVaultSubscription"].Execute();
				OnAppeared();
			}
			catch (Exception ex)
			{
				// eat it
			}
		});
		/// <summary>
		/// Shows a warning dialog with Upgrade and Cancel buttons, with Upgrade as the default, and
		/// returns true only when the chosen index maps to the upgrade button.
		/// </summary>
		private bool ShowMediaSubscriptionRequiredDialog()
		{
			var upgradeButton = FTM.Shared.Helpers.MessageBoxButtonFactory.CreateClosingButton(
				GlobalStrings.UpgradeLink,
				null,
				MessageBoxService.ButtonInfo.HorizontalAlignment.Left
			);

			var buttons = new[]
			{
				upgradeButton,
				FTM.Shared.Helpers.MessageBoxPredefinedButtonInfoFactory.CreateCancel(
					null,
					MessageBoxService.ButtonInfo.HorizontalAlignment.Left
				),
			};

			var result = WorkItem.Services.Get<IFTMMessageBoxService>().CreateStandardDialog(
				GlobalStrings.TreeVaultCloudServices,
				GlobalStrings.UploadingTVMediaNotAllowedTitle,
				GlobalStrings.UploadingTVMediaNotAllowedMessage,
				MessageBoxService.Image.WarningSign,
				buttons,
				upgradeButton,
				System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle
			).ShowDialog();

			// A null result fails the lifted comparison; for example, result 0 selects
			// upgradeButton and gives true, and 1 gives false.
			return result >= 0 &&
				result < buttons.Length &&
				buttons[result.Value] == upgradeButton;
		}

		/// <summary>
		/// async void, so every failure is caught here. The early returns for no profile, media not
		/// allowed or no DataManager leave Warning at its previous value.
		/// </summary>
		public override async void OnAppeared()
		{
			var serviceCollection = WorkItem?.RootWorkItem?.Services;
			var cloudSyncService = serviceCollection?.Get<ICloudSyncService>();
			var userProfile = cloudSyncService?.GetUserProfileService();
			if (userProfile == null)
				return;

			try
			{
				UpdateInProgress = true;

				await userProfile?.UpdateIsExpired(default(CancellationToken));
				if (userProfile.IsMediaAllowed != true)
					return;

				var dataManager = serviceCollection?.Get<MyFamily.Shared.Interfaces.IDataService>() as DataManager;
				if (dataManager == null)
					return;

				var (usedMediaSizeInKB, remainingMediaSizeInKB, deadLimitInKB) = await userProfile.GetUserSizeInKbAsync(TimeSpan.Zero);
				var (_, treeMediaSizeInBytes, _) = cloudSyncService.Documents.CalculateTreeSize(dataManager.NextDB.Storage, dataManager.MediaDirectory);

				// Local media is counted as at least 1 KB and added to the space already used. For
				// example, 3072 KB of local media plus 2000 KB used is 5072 KB, which gives
				// MediaSizeDeadLimit when deadLimitInKB is 5000.
				var mediaSizeInKb = Math.Max(1, treeMediaSizeInBytes / 1024) + usedMediaSizeInKB;
				// The dead limit is tested first, so it wins when both limits are reached.
				if (mediaSizeInKb >= deadLimitInKB)
				{
					Warning = AddMediaStepWarningType.MediaSizeDeadLimit;
					return;
				}
				else if (mediaSizeInKb >= remainingMediaSizeInKB)
				{
					Warning = AddMediaStepWarningType.MediaSizeLimit;
					return;
				}

				Warning = AddMediaStepWarningType.None;
			}
			catch (OperationCanceledException)
			{
				return;
			}
			catch (Exception exc)
			{
				// ignore
				return;
			}
			finally
			{
				UpdateInProgress = false;
			}
		}

		public override void OnDisappeared()
		{
			// Leaving the step cancels a pending include check.
			ResetUpdateCancellationTokenSource();
		}

		CancellationTokenSource _updateCts = null;
		/// <summary>
		/// Cancels the current source, if any, and stores newCts. With no argument it clears the
		/// field and returns CancellationToken.None.
		/// </summary>
		private CancellationToken ResetUpdateCancellationTokenSource(CancellationTokenSource newCts = null)
		{
			_updateCts?.Cancel();
			_updateCts = newCts;
			return _updateCts?.Token ?? CancellationToken.None;
		}
	}
}
