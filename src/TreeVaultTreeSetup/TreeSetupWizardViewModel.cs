/*
 * Runs the wizard as a state machine keyed on CurrentStep. Each change detaches and notifies the
 * old step, then either requests closing (for None) or builds the next step view model from the
 * StepDefinitionAttribute on that enum value. When that step completes, the wizard advances to the
 * step's NextStep.
 */
using System;
using System.Linq;
using FTM.Shared;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using System.Windows;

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
				// Runs on every assignment, even of the same value, so setting the current step
				// again rebuilds its view model.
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
			TreeSetupWizardStepBase existing = this.Content;
			if (existing != null)
			{
				// The handler is removed before OnDisappeared so that a late Complete from the old
				// step cannot move the wizard.
				existing.StepCompleted -= this.OnCurrentStepCompleted;
				existing.OnDisappeared();
			}

			// If the current step is none, that means we have to complete the wizard. 
			if (this.CurrentStep == TreeSetupWizardSteps.None)
			{
				this.OnComplete();
				return;
			}

			// Initialize new data context
			var model = this.GetStepViewModel(this.CurrentStep);
			// Content is assigned only after OnAppeared has started; an async OnAppeared may still
			// be running at that point.
			model.StepCompleted += this.OnCurrentStepCompleted;
			model.OnAppeared();
			this.Content = model;
		}

		private TreeSetupWizardStepBase GetStepViewModel(TreeSetupWizardSteps step)
		{
			if (step == TreeSetupWizardSteps.None)
			{
				return null;
			}

			// Reads the attribute from the enum field that matches the step's name; a value
			// without the attribute throws.
			var enumFieldOfCurrentStep = step.GetType().GetField(step.ToString());
			var attr = (StepDefinitionAttribute)enumFieldOfCurrentStep.GetCustomAttributes(typeof(StepDefinitionAttribute), false)?.FirstOrDefault();
			if (attr == null)
			{
				throw new InvalidOperationException($"Cannot create a ViewModel for the specified step: '{step}'. Make sure you have placed the {nameof(StepDefinitionAttribute)} attribute onto the current enum value.");
			}

			var viewModelType = attr.ViewModelType;
			if (viewModelType == null || !typeof(TreeSetupWizardStepBase).IsAssignableFrom(viewModelType))
			{
				throw new InvalidOperationException($"Cannot create a viewmodel for the specified step: '{step}'. Specify the correct type of viewmodel derived from {nameof(TreeSetupWizardStepBase)}");
			}

			// A null ViewType also fails this check and throws.
			if (!typeof(FrameworkElement).IsAssignableFrom(attr.ViewType))
			{
				throw new InvalidOperationException($"Cannot create a view for the specified step: '{step}'. Specify the correct type of view derived from {nameof(FrameworkElement)}");
			}

			// The step is constructed with this wizard as its single argument; a DataTemplate is
			// built from the step's view type so the view can render it.
			var ctx = (TreeSetupWizardStepBase)Activator.CreateInstance(attr.ViewModelType, this);
			ctx.Template = new DataTemplate
			{
				DataType = attr.ViewModelType,
				VisualTree = new FrameworkElementFactory(attr.ViewType)
			};
			return ctx;
		}

		private void OnCurrentStepCompleted(object sender, EventArgs e)
		{
			this.CurrentStep = ((TreeSetupWizardStepBase)sender).NextStep;
		}

		private void OnComplete()
		{
			this.CloseRequest?.Invoke(this, null);
		}

		public nint OwnerHandle { get; set; }

		public nint Handle { get; set; }

		public event EventHandler<bool?> CloseRequest;

		public event EventHandler<Action> InvokeInUIThreadRequest;

		/// <summary>
		/// Builds the first step only when none was set before the dialog was shown.
		/// </summary>
		void IDialogViewModel.OnDialogShown()
		{
			if (this.Content == null)
			{
				this.OnCurrentStepChanged();
			}
		}

		void IDialogViewModel.OnDialogClosed()
		{
			Content?.OnDisappeared();
		}
	}
}
