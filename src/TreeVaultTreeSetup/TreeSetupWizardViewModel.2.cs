/*
 * Runs the wizard as a state machine over TreeSetupWizardSteps. Assigning CurrentStep retires the
 * old step and builds the new one's view model, plus a DataTemplate for its view, from the
 * StepDefinitionAttribute on the enum value, then shows it as Content. A completed step's NextStep
 * becomes the new CurrentStep, and reaching None raises CloseRequest. All steps write into the one
 * WizardState object that the caller reads afterwards.
 */
using System;
using System.Linq;
using System.Windows;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Logging;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using FTM.UI.Common.Services.SyncedDataManagers;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.Collections;
using MyFamily.Shared;
using Sync.SMK;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
	public class TreeSetupWizardViewModel : ViewModelBase, IDialogViewModel
	{
		public TreeSetupWizardViewModel(WorkItem workItem)
		{
			WizardState = new TreeSetupWizardState();
			WorkItem = workItem;
		}

		public TreeSetupWizardState WizardState { get; set; }

		public TreeSetupWizardSteps CurrentStep
		{
			get => Get<TreeSetupWizardSteps>();
			set
			{
				Set(value);
				// Every assignment runs the transition.
				OnCurrentStepChanged();
			}
		}

		public TreeSetupWizardStepBase Content
		{
			get => Get<TreeSetupWizardStepBase>();
			private set => Set(value);
		}

		internal WorkItem WorkItem { get; }

		private void OnCurrentStepChanged()
		{
			var currentStepViewModel = Content;
			if (currentStepViewModel != null)
			{
				// Unsubscribing first stops the old step from advancing the wizard again.
				currentStepViewModel.StepCompleted -= OnCurrentStepCompleted;
				currentStepViewModel.OnDisappeared();
			}

			// None closes the wizard; Content keeps the last step rather than being cleared.
			if (CurrentStep == TreeSetupWizardSteps.None)
			{
				OnComplete();
				return;
			}

			currentStepViewModel = GetStepViewModel(CurrentStep);
			currentStepViewModel.StepCompleted += OnCurrentStepCompleted;
			// OnAppeared runs before Content is assigned. In async steps it returns at its first
			// await, and the checks finish later.
			currentStepViewModel.OnAppeared();
			Content = currentStepViewModel;
		}

		private TreeSetupWizardStepBase GetStepViewModel(TreeSetupWizardSteps step)
		{
			if (step == TreeSetupWizardSteps.None)
				return null;

			// Looks up the enum field whose name matches the value and takes its
			// StepDefinitionAttribute; a missing attribute throws below.
			var stepDefinition = step.GetType().GetField(step.ToString()).GetCustomAttributes(typeof(StepDefinitionAttribute), false)?.FirstOrDefault() as StepDefinitionAttribute;
			if (stepDefinition == null)
				throw new InvalidOperationException($"Cannot create a ViewModel for the specified step: '{step}'. Make sure you have placed the {nameof(StepDefinitionAttribute)} attribute onto the current enum value.");

			var viewModelType = stepDefinition.ViewModelType;
			if (viewModelType == null || !typeof(TreeSetupWizardStepBase).IsAssignableFrom(viewModelType))
				throw new InvalidOperationException($"Cannot create a viewmodel for the specified step: '{step}'. Specify the correct type of viewmodel derived from {nameof(TreeSetupWizardStepBase)}");

			if (!typeof(FrameworkElement).IsAssignableFrom(stepDefinition.ViewType))
				throw new InvalidOperationException($"Cannot create a view for the specified step: '{step}'. Specify the correct type of view derived from {nameof(FrameworkElement)}");

			// The view model type must have a constructor taking this wizard view model as its
			// only argument.
			var stepViewModel = (TreeSetupWizardStepBase)Activator.CreateInstance(stepDefinition.ViewModelType, this);
			stepViewModel.Template = new DataTemplate
			{
				DataType = stepDefinition.ViewModelType, 
				VisualTree = new FrameworkElementFactory(stepDefinition.ViewType)
			};
			return stepViewModel;
		}

		private void OnCurrentStepCompleted(object sender, System.EventArgs e)
		{
			// The completing step chooses the next one; for example, AddMedia in the
			// UpgradeAntennaTree flow yields InviteGuests.
			CurrentStep = ((TreeSetupWizardStepBase)sender).NextStep;
		}

		private void OnComplete()
		{
			CloseRequest?.Invoke(this, null);
		}

		public IntPtr OwnerHandle { get; set; }

		public IntPtr Handle { get; set; }

		public event EventHandler<bool?> CloseRequest;
		

		public event EventHandler<Action> InvokeInUIThreadRequest;

		void IDialogViewModel.OnDialogShown()
		{
			// Builds the first step only if no CurrentStep was assigned before the dialog showed.
			if (Content == null)
				OnCurrentStepChanged();
		}

		void IDialogViewModel.OnDialogClosed()
		{
			// Lets the showing step cancel pending work when the dialog closes.
			Content?.OnDisappeared();
		}
	}
}
