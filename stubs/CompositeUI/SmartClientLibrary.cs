// Stand-in for the Smart Client Library that runs on the Composite UI Application Block (CAB):
// presenters, work item controllers, work item activation and the module base class.
using System;
using System.Configuration;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.SmartClient.Library
{
	/// <summary>A presenter of a view; the view hands itself over through View.</summary>
	public abstract class Presenter<TView> : IBuilderAware, IDisposable
	{
		private TView _view;

		[ServiceDependency]
		public WorkItem WorkItem { get; set; }

		public TView View
		{
			get { return _view; }
			set
			{
				_view = value;
				OnViewSet();
			}
		}

		protected virtual void OnViewSet()
		{
		}

		public virtual void OnBuiltUp(string id)
		{
		}

		public virtual void OnTearingDown()
		{
		}

		public virtual void Dispose()
		{
		}
	}

	/// <summary>The controller of a ControlledWorkItem: it runs when its work item runs.</summary>
	public abstract class WorkItemController : IBuilderAware
	{
		[ServiceDependency]
		public WorkItem WorkItem { get; set; }

		public virtual void Run()
		{
		}

		protected virtual void OnBuiltUp()
		{
		}

		void IBuilderAware.OnBuiltUp(string id)
		{
			OnBuiltUp();
		}

		void IBuilderAware.OnTearingDown()
		{
		}
	}

	public interface IWorkItemActivationService
	{
		/// <summary>The active work item; the root while no other is.</summary>
		WorkItem ActiveWorkItem { get; }

		void ChangeStatus(WorkItem item);
	}

	/// <summary>Keeps one work item active: activating one deactivates the one before.</summary>
	public class WorkItemActivationService : IWorkItemActivationService
	{
		private WorkItem _active;

		[ServiceDependency]
		public WorkItem RootWorkItem { get; set; }

		/// <summary>The active work item; the root while no other is.</summary>
		public WorkItem ActiveWorkItem
		{
			get { return _active ?? RootWorkItem; }
		}

		public void ChangeStatus(WorkItem item)
		{
			if (item.Status == WorkItemStatus.Active && item != _active)
			{
				WorkItem previous = _active;
				_active = item;
				previous?.Deactivate();
			}
			else if (item.Status != WorkItemStatus.Active && item == _active)
			{
				_active = null;
				if (item.Status == WorkItemStatus.Terminated && item.Parent != null && item.Parent.Status != WorkItemStatus.Terminated)
					item.Parent.Activate();
			}
		}
	}

	/// <summary>A module of the application: built with the root work item, then loaded.</summary>
	public abstract class MyModule
	{
		protected readonly WorkItem _rootWorkItem;

		protected MyModule(WorkItem rootWorkItem)
		{
			_rootWorkItem = rootWorkItem;
		}

		public virtual void Load()
		{
		}

		/// <summary>The settings the module keeps; the host saves them when it closes.</summary>
		public virtual ApplicationSettingsBase[] Settings
		{
			get { return new ApplicationSettingsBase[0]; }
		}
	}
}
