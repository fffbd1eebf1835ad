/*
 * Base for wizard step view models. Each step reaches the shared state and work item through its
 * parent and calls Complete to raise StepCompleted, after which the parent switches to the step's
 * NextStep.
 */
using System;
using System.Windows;
using FTM.Shared;
using FTM.Shared.Logging;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;


namespace FTM.UI.Common.TreeVaultTreeSetup
{
	public abstract class TreeSetupWizardStepBase : ViewModelBase
	{
		public TreeSetupWizardStepBase(TreeSetupWizardViewModel parent)
		{
			Parent = parent;
		}
		public event EventHandler<EventArgs> StepCompleted;

		public bool UpdateInProgress
		{
			get => Get<bool>();
			protected set => Set(value);
		}

		/// <summary>
		/// Not fixed per instance: it always reports the parent's current step.
		/// </summary>
		public TreeSetupWizardSteps Identity => Parent.CurrentStep;

		/// <summary>
		/// None by default, so a completed step closes the wizard unless overridden.
		/// </summary>
		public virtual TreeSetupWizardSteps NextStep => TreeSetupWizardSteps.None;

		public TreeSetupWizardViewModel Parent { get; }

		public DataTemplate Template { get; set; }

		public virtual string Header => GlobalStrings.AntennaTreeSetupWizard_AntennaTreeSetupHeader;

		public virtual void OnAppeared()
		{
		}

		public virtual void OnDisappeared()
		{
		}

		/// <summary>
		/// Both accessors tolerate a missing parent: get yields null, and set does nothing.
		/// </summary>
		protected TreeSetupWizardState WizardState
		{
			get => Parent?.WizardState;
			set
			{
				if (Parent != null)
					Parent.WizardState = value;
			}
		}

		protected WorkItem WorkItem => Parent?.WorkItem;

		protected void Complete()
		{
			StepCompleted?.Invoke(this, EventArgs.Empty);
		}
	}
}
