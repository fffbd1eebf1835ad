/*
 * Attached to wizard step enum values, it pairs a view type with a view model type; the wizard
 * view model reads it by reflection to build each step.
 */
using System;

namespace FTM.UI.Common.TreeVaultTreeSetup
{
	[AttributeUsage(AttributeTargets.Field)]
	class StepDefinitionAttribute : Attribute
	{
		public StepDefinitionAttribute(Type viewType, Type viewModelType)
		{
			ViewType = viewType;
			ViewModelType = viewModelType;
		}

		public Type ViewType { get; }
		public Type ViewModelType { get; }
	}
}
