/*
 * Wizard step that offers to create the cloud tree and upload it, optionally with media. When it
 * appears, it refreshes the profile and sets StepType to MediaNotAllowed, MediaSizeDeadLimit,
 * MediaSizeLimit or Default from the local media size against the account limits. UploadCommand
 * writes the IncludeMedia choice and CreateAntennaTree = true into the shared wizard state before
 * completing. NextStep is not overridden, so completing in any way closes the wizard.
 */
using System;
using System.Threading;
using System.Windows.Input;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using MyFamily.Shared.LocationConfiguration;
using Sync.SMK;
using Utils = FTM.Shared.Utils;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
	public class CreateAntennaTreeStepViewModel : TreeSetupWizardStepBase
	{

		public CreateAntennaTreeStepViewModel(TreeSetupWizardViewModel parent) : base(parent)
		{
		}
		/// <summary>
		/// If the DataManager or the profile is missing, or a call throws, StepType keeps its
		/// previous value.
		/// </summary>
		public override async void OnAppeared()
		{
			var serviceCollection = WorkItem?.RootWorkItem?.Services;
			var dataManager = serviceCollection?.Get<MyFamily.Shared.Interfaces.IDataService>() as DataManager;
			if (dataManager == null)
				return;

			var cloudSyncService = serviceCollection?.Get<ICloudSyncService>();
			var userProfile = cloudSyncService?.GetUserProfileService();
			if (userProfile == null)
				return;

			try
			{
				UpdateInProgress = true;

				await userProfile?.UpdateIsExpired(default(CancellationToken));
				if (userProfile.IsMediaAllowed == true)
				{
					var (_, remainingMediaSizeInKB, deadLimitInKB) = await userProfile.GetUserSizeInKbAsync(TimeSpan.Zero);
					var (_, treeMediaSizeInBytes, _) = cloudSyncService.Documents.CalculateTreeSize(dataManager.NextDB.Storage, dataManager.MediaDirectory);

					// Unlike the add-media step, space already used in the cloud is not added;
					// only local media is compared, counted as at least 1 KB.
					var mediaSizeInKb = Math.Max(1, treeMediaSizeInBytes / 1024);
					// The dead limit is checked first, so it takes priority over the
					// remaining-space limit.
					if (mediaSizeInKb >= deadLimitInKB)
					{
						StepType = CreateAntennaTreeStepType.MediaSizeDeadLimit;
					}
					else if (mediaSizeInKb >= remainingMediaSizeInKB)
					{
						StepType = CreateAntennaTreeStepType.MediaSizeLimit;
					}
					else
					{
						StepType = CreateAntennaTreeStepType.Default;
					}
				}
				else
				{
					StepType = CreateAntennaTreeStepType.MediaNotAllowed;
				}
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
		}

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
		public ICommand HelpCommand => Get<ICommand>() ?? CreateCommand(() =>
		{
			FTM.Shared.HelpUtility.ShowHelpTopic("/c_Plan/To_upload_a_tree_to_TreeVault.htm");
		});

		public ICommand StartLiveChatCommand => Get<ICommand>() ?? CreateCommand(() =>
		{
			Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultInitialUploadStartLiveChatURL.AbsoluteUri);
		});

		public ICommand UploadCommand => Get<ICommand>() ?? CreateCommand(() =>
		{
			WizardState.IncludeMedia = IncludeMedia;
			WizardState.CreateAntennaTree = true;
			Complete();
		});

		/// <summary>
		/// Completing without writing state leaves CreateAntennaTree and IncludeMedia null for the
		/// caller.
		/// </summary>
		public ICommand CancelCommand => Get<ICommand>() ?? CreateCommand(() =>
		{
			Complete();
		});

		public ICommand SubscribeCommand => Get<ICommand>() ?? CreateCommand(() =>
		{
			if (WorkItem == null)
				return;

			try
			{
				WorkItem.Commands["ManageTreeVaultSubscription"].Execute();
				// Reruns the checks so StepType reflects any subscription change.
				OnAppeared();
			}
			catch (Exception ex)
			{
				// eat it
			}
		});
		public RelayCommand LearnMoreCommand => Get<RelayCommand>() ?? CreateCommand(LearnMoreExecute);

		private void LearnMoreExecute()
		{
			Utils.OpenUrlInBrowser(LocationProvider.Current.TreeVaultLearnMoreAboutSubscription.AbsoluteUri);
		}
	}
}
