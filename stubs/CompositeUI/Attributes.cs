// Stand-in for the Composite UI Application Block (CAB) and ObjectBuilder: the attributes that
// mark what the work item builds and joins. Only the members FTM.UI.Common uses.
using System;

namespace Microsoft.Practices.CompositeUI
{
	/// <summary>A property or parameter filled from the work item's services (the work item itself for WorkItem).</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
	public sealed class ServiceDependencyAttribute : Attribute
	{
	}
}

namespace Microsoft.Practices.ObjectBuilder
{
	/// <summary>The constructor the builder calls.</summary>
	[AttributeUsage(AttributeTargets.Constructor)]
	public sealed class InjectionConstructorAttribute : Attribute
	{
	}

	/// <summary>A property or parameter filled with a new object, built into the work item's items.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
	public sealed class CreateNewAttribute : Attribute
	{
	}

	/// <summary>A property or parameter filled from the work item's items or services.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
	public sealed class DependencyAttribute : Attribute
	{
	}
}

namespace Microsoft.Practices.CompositeUI.SmartParts
{
	/// <summary>Marks a view that a work item shows in a workspace.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SmartPartAttribute : Attribute
	{
	}
}

namespace Microsoft.Practices.CompositeUI.Utility
{
	/// <summary>Event data carrying one value.</summary>
	public class DataEventArgs<T> : EventArgs
	{
		public DataEventArgs(T data)
		{
			Data = data;
		}

		public T Data { get; }
	}
}
