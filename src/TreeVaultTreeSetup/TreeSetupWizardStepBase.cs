/*
 * Base for every wizard step view model. It ties the step to the parent wizard for shared state
 * and the work item. Complete signals the parent, which then moves to NextStep.
 */
using System.Windows;
using FTM.Shared;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
    public abstract class TreeSetupWizardStepBase : ViewModelBase
    {
        public event System.EventHandler<System.EventArgs> StepCompleted;

        public TreeSetupWizardStepBase(TreeSetupWizardViewModel parent)
        {
            Parent = parent;
        }

        public bool UpdateInProgress
        {
            get => Get<bool>();
            protected set => Set(value);
        }

        /// <summary>
        /// This is read live from the parent, so it equals the step this model was created for only
        /// while that step is current.
        /// </summary>
        public TreeSetupWizardSteps Identity => Parent.CurrentStep;

        /// <summary>
        /// The default of None makes completing the step close the wizard.
        /// </summary>
        public virtual TreeSetupWizardSteps NextStep => TreeSetupWizardSteps.None;

        public TreeSetupWizardViewModel Parent { get; }

        public DataTemplate Template { get; set; }

        public virtual string Header => GlobalStrings.AntennaTreeSetupWizard_AntennaTreeSetupHeader;

        public virtual void OnAppeared() { }

        public virtual void OnDisappeared() { }

        /// <summary>
        /// Reads and writes go through the parent, so every step shares one state object; without a
        /// parent, the getter returns null and the setter does nothing.
        /// </summary>
        protected TreeSetupWizardState WizardState
        {
            get => Parent?.WizardState;
            set
            {
                if (Parent != null)
                {
                    Parent.WizardState = value;
                }
            }
        }

        protected WorkItem WorkItem => Parent?.WorkItem;


        /// <summary>
		/// Called when the user completes the current wizard step.
        /// Raises StepCompleted event
		/// </summary>
        protected void Complete()
        {
            StepCompleted?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
