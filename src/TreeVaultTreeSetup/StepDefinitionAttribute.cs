using System;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
    /// <summary>
    /// Marks the current enum value for defining the view and viewmodel types for the step.
    /// Both view and viewmodel are going to be created using default constructors with single parameter
    /// 'TreeSetupWizardViewModel' - the parent viewmodel for the entire wizard scope.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal class StepDefinitionAttribute : Attribute
    {
        /// <summary>
        /// ViewType must derive from FrameworkElement and ViewModelType from
        /// TreeSetupWizardStepBase. The wizard checks both when it creates the step and throws if
        /// either is wrong.
        /// </summary>
        public StepDefinitionAttribute(Type viewType, Type viewModelType)
        {
            this.ViewType = viewType;
            this.ViewModelType = viewModelType;
        }

        public Type ViewType { get; }

        public Type ViewModelType { get; }
    }
}
