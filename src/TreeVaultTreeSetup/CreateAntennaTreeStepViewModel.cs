/*
 * Drives the wizard step that offers to upload the tree to the cloud. On appearing, it refreshes
 * the user's profile, checks whether media is allowed and how the tree's document size compares
 * with the soft and hard limits, and sets StepType and IncludeMedia from that. UploadCommand
 * copies these choices into the shared wizard state before completing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using FTM.Data;
using FTM.Data.DB;
using FTM.Shared;
using MyFamily.Shared.LocationConfiguration;
using Sync.SMK;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
	public class CreateAntennaTreeStepViewModel : TreeSetupWizardStepBase
	{
		public CreateAntennaTreeStepViewModel(TreeSetupWizardViewModel parent) : base(parent) { }

		public override async void OnAppeared()
		{
			// Reset first, so IncludeMedia stays false if a service is missing, media is not
			// allowed, or the checks throw.
			IncludeMedia = false;

			var cloudService = WorkItem?.RootWorkItem?.Services?.Get<ICloudSyncService>();
			var dataManager = WorkItem?.RootWorkItem?.Services?.Get<MyFamily.Shared.Interfaces.IDataService>() as DataManager;
			if (dataManager == null)
			{
				return;
			}
			var userProfileService = cloudService?.GetUserProfileService();

			if (userProfileService == null)
			{
				return;
			}

			try
			{
				UpdateInProgress = true;
				await userProfileService?.UpdateIsExpired(System.Threading.CancellationToken.None);

				// A null IsMediaAllowed counts as not allowed.
				if (userProfileService.IsMediaAllowed != true)
				{
					this.StepType = CreateAntennaTreeStepType.MediaNotAllowed;
					return;
				}

				var (_, softLimit, hardLimit) = await userProfileService.GetUserSizeInKbAsync(TimeSpan.Zero, System.Threading.CancellationToken.None);
				var (_, documentsSize, _) = cloudService.Documents.CalculateTreeSize(dataManager.NextDB.Storage, dataManager.MediaDirectory);
				// Only the local tree's documents count here, with no cloud used size added; e.g.
				// documentsSize 1024000 gives 1000, which is Default under a soft limit of 8000.
				var docTotalSizeInKb = Math.Max(1, documentsSize / 1024);

				// All three size cases turn media on; only StepType differs, and the hard limit is
				// tested first.
				if (docTotalSizeInKb >= hardLimit)
				{
					this.StepType = CreateAntennaTreeStepType.MediaSizeDeadLimit;
					this.IncludeMedia = true;
				}
				else if (docTotalSizeInKb >= softLimit)
				{
					this.StepType = CreateAntennaTreeStepType.MediaSizeLimit;
					this.IncludeMedia = true;
				}
				else
				{
					this.StepType = CreateAntennaTreeStepType.Default;
					this.IncludeMedia = true;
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

		public override void OnDisappeared() { }

		public CreateAntennaTreeStepType StepType
		{
			get => Get<CreateAntennaTreeStepType>();
			set => Set(value);
		}

		public bool IncludeMedia
		{
			get => Get<bool>();
			set => Set(value);
		}

		public ICommand HelpCommand => Get<ICommand>() ?? CreateCommand(() => {
			HelpUtility.ShowHelpTopic("/c_Plan/To_upload_a_tree_to_TreeVault.htm");
		});

		public ICommand StartLiveChatCommand => Get<ICommand>() ?? CreateCommand(() => {
			Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultInitialUploadStartLiveChatURL.AbsoluteUri);
		});

		/// <summary>
		/// Marks the tree for creation and completes; NextStep is None, so the wizard then closes.
		/// </summary>
		public ICommand UploadCommand => Get<ICommand>() ?? CreateCommand(() => {
			WizardState.IncludeMedia = IncludeMedia;
			WizardState.CreateAntennaTree = true;
			this.Complete();
		});

		/// <summary>
		/// Completes without touching the wizard state, so CreateAntennaTree stays null for the
		/// caller.
		/// </summary>
		public ICommand CancelCommand => Get<ICommand>() ?? CreateCommand(() => {
			this.Complete();
		});

		public ICommand SubscribeCommand => Get<ICommand>() ?? CreateCommand(() => {
			if (WorkItem == null)
			{
				return;
			}

			try
			{
				WorkItem.Commands["ManageTreeVaultSubscription"].Execute();
				this.OnAppeared();
			}
			catch (Exception)
			{

			}
		});

		public RelayCommand LearnMoreCommand => Get<RelayCommand>() ?? CreateCommand(LearnMoreExecute);

		private void LearnMoreExecute()
		{
			Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultLearnMoreAboutSubscription.AbsoluteUri);
		}
	}
}
