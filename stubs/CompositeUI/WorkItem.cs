// Stand-in for the Composite UI Application Block (CAB): the work item, its state, and the
// collections of items, services, child work items, smart parts, workspaces and commands.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI.Collections;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library;

namespace Microsoft.Practices.CompositeUI
{
	public enum WorkItemStatus
	{
		Inactive,
		Active,
		Terminated
	}

	/// <summary>Named values of a work item; a missing name reads as null.</summary>
	public class State
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public object this[string key]
		{
			get { return _values.TryGetValue(key, out object value) ? value : null; }
			set { _values[key] = value; }
		}

		public ICollection<string> Keys
		{
			get { return _values.Keys; }
		}

		public bool Contains(string key)
		{
			return _values.ContainsKey(key);
		}

		public void Remove(string key)
		{
			_values.Remove(key);
		}
	}

	/// <summary>
	/// A unit of work: it builds and holds its items, finds services and workspaces in itself or
	/// its parents, and runs, activates and terminates with its children.
	/// </summary>
	public class WorkItem
	{
		private EventTopicCollection _eventTopics;

		public WorkItem()
		{
			Items = new ManagedObjectCollection<object>(this);
			SmartParts = new ManagedObjectCollection<object>(this);
			WorkItems = new ManagedObjectCollection<WorkItem>(this);
			Services = new ServiceCollection(this);
			Workspaces = new WorkspaceCollection(this);
			Commands = new CommandCollection(this);
			State = new State();
		}

		public WorkItem Parent { get; private set; }

		public WorkItem RootWorkItem
		{
			get { return Parent == null ? this : Parent.RootWorkItem; }
		}

		public WorkItemStatus Status { get; private set; } = WorkItemStatus.Inactive;

		public State State { get; }
		public ManagedObjectCollection<object> Items { get; }
		public ManagedObjectCollection<object> SmartParts { get; }
		public ManagedObjectCollection<WorkItem> WorkItems { get; }
		public ServiceCollection Services { get; }
		public WorkspaceCollection Workspaces { get; }
		public CommandCollection Commands { get; }

		/// <summary>The topics are the application's: every work item reads the root's.</summary>
		public EventTopicCollection EventTopics
		{
			get
			{
				WorkItem root = RootWorkItem;
				return root._eventTopics ?? (root._eventTopics = new EventTopicCollection());
			}
		}

		public event EventHandler RunStarted;
		public event EventHandler Activated;
		public event EventHandler<System.ComponentModel.CancelEventArgs> Deactivating;
		public event EventHandler Deactivated;
		public event EventHandler Terminated;

		internal void SetParent(WorkItem parent)
		{
			Parent = parent;
		}

		/// <summary>Called once the builder has filled the work item's dependencies.</summary>
		protected internal virtual void OnBuiltUp()
		{
		}

		public void Run()
		{
			OnRunStarted();
		}

		protected virtual void OnRunStarted()
		{
			RunStarted?.Invoke(this, EventArgs.Empty);
		}

		public void Activate()
		{
			if (Status == WorkItemStatus.Terminated)
				throw new InvalidOperationException("The work item is terminated.");
			if (Status == WorkItemStatus.Active)
				return;
			Status = WorkItemStatus.Active;
			Services.Get<IWorkItemActivationService>()?.ChangeStatus(this);
			Activated?.Invoke(this, EventArgs.Empty);
		}

		public void Deactivate()
		{
			if (Status != WorkItemStatus.Active)
				return;
			var deactivating = new System.ComponentModel.CancelEventArgs();
			Deactivating?.Invoke(this, deactivating);
			if (deactivating.Cancel)
				return;
			Status = WorkItemStatus.Inactive;
			Services.Get<IWorkItemActivationService>()?.ChangeStatus(this);
			Deactivated?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Terminates the children, tears down the items and leaves the parent.</summary>
		public void Terminate()
		{
			if (Status == WorkItemStatus.Terminated)
				return;
			foreach (WorkItem child in new List<WorkItem>(WorkItems))
				child.Terminate();
			// The work item owns what it built: its items are torn down and disposed.
			foreach (object item in new List<object>(SmartParts))
				SmartParts.Remove(item);
			foreach (object item in new List<object>(Items))
			{
				Items.Remove(item);
				(item as IDisposable)?.Dispose();
			}
			Status = WorkItemStatus.Terminated;
			Services.Get<IWorkItemActivationService>()?.ChangeStatus(this);
			Terminated?.Invoke(this, EventArgs.Empty);
			Parent?.WorkItems.Forget(this);
		}
	}

	/// <summary>A work item whose controller is built with it and runs when it runs.</summary>
	public class ControlledWorkItem<TController> : WorkItem
	{
		public TController Controller { get; private set; }

		protected internal override void OnBuiltUp()
		{
			base.OnBuiltUp();
			Controller = Items.AddNew<TController>();
		}

		protected override void OnRunStarted()
		{
			base.OnRunStarted();
			if (Controller is WorkItemController controller)
				controller.Run();
		}
	}

	public class ServiceMissingException : Exception
	{
		public ServiceMissingException(Type type) : base("Service " + type + " is not registered.")
		{
		}
	}
}

namespace Microsoft.Practices.CompositeUI.Collections
{
	/// <summary>Objects a work item holds: what is added is built up, what is removed is torn down.</summary>
	public class ManagedObjectCollection<TItem> : IEnumerable<TItem>
	{
		private readonly WorkItem _workItem;
		private readonly List<KeyValuePair<string, TItem>> _items = new List<KeyValuePair<string, TItem>>();

		internal ManagedObjectCollection(WorkItem workItem)
		{
			_workItem = workItem;
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public TItem this[string id]
		{
			get { return Get(id); }
		}

		public TTypeToBuild AddNew<TTypeToBuild>() where TTypeToBuild : TItem
		{
			return AddNew<TTypeToBuild>(Guid.NewGuid().ToString());
		}

		public TTypeToBuild AddNew<TTypeToBuild>(string id) where TTypeToBuild : TItem
		{
			return (TTypeToBuild)AddNew(typeof(TTypeToBuild), id);
		}

		public TItem AddNew(Type typeToBuild, string id)
		{
			object item = Builder.Create(typeToBuild, _workItem);
			Insert(id, (TItem)item);
			return (TItem)item;
		}

		public void Add(TItem item)
		{
			Add(item, Guid.NewGuid().ToString());
		}

		public void Add(TItem item, string id)
		{
			if (Contains(item))
				return;
			Insert(id, item);
		}

		private void Insert(string id, TItem item)
		{
			_items.Add(new KeyValuePair<string, TItem>(id, item));
			if (item is WorkItem child && child.Parent == null && !ReferenceEquals(child, _workItem))
				child.SetParent(_workItem);
			Builder.BuildUp(item, _workItem, id);
		}

		public bool Contains(object item)
		{
			return _items.Exists(p => ReferenceEquals(p.Value, item));
		}

		public TItem Get(string id)
		{
			int i = _items.FindIndex(p => p.Key == id);
			return i < 0 ? default(TItem) : _items[i].Value;
		}

		public ICollection<T> FindByType<T>()
		{
			var found = new List<T>();
			foreach (var pair in _items)
				if (pair.Value is T t)
					found.Add(t);
			return found;
		}

		public void Remove(TItem item)
		{
			if (!Forget(item))
				return;
			if (item is WorkItem child)
				child.Terminate();
			else
				Builder.TearDown(item, _workItem);
		}

		internal bool Forget(object item)
		{
			int i = _items.FindIndex(p => ReferenceEquals(p.Value, item));
			if (i < 0)
				return false;
			_items.RemoveAt(i);
			return true;
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			foreach (var pair in _items.ToArray())
				yield return pair.Value;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>Services by the type they are registered as; a work item finds its parents' too.</summary>
	public class ServiceCollection
	{
		private readonly WorkItem _workItem;
		private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

		internal ServiceCollection(WorkItem workItem)
		{
			_workItem = workItem;
		}

		public event EventHandler<Utility.DataEventArgs<object>> Added;
		public event EventHandler<Utility.DataEventArgs<object>> Removed;

		public TService Get<TService>()
		{
			return (TService)Get(typeof(TService), false);
		}

		public TService Get<TService>(bool ensureExists)
		{
			return (TService)Get(typeof(TService), ensureExists);
		}

		public object Get(Type serviceType, bool ensureExists = false)
		{
			for (WorkItem w = _workItem; w != null; w = w.Parent)
				if (w.Services._services.TryGetValue(serviceType, out object service))
					return service;
			if (ensureExists)
				throw new ServiceMissingException(serviceType);
			return null;
		}

		public bool Contains<TService>()
		{
			return Get(typeof(TService)) != null;
		}

		public void Add<TService>(TService service)
		{
			Add(typeof(TService), service);
		}

		public void Add(Type serviceType, object service)
		{
			if (_services.ContainsKey(serviceType))
				throw new ArgumentException("A service of type " + serviceType + " is already registered.");
			_services[serviceType] = service;
			Builder.BuildUp(service, _workItem, serviceType.FullName);
			Added?.Invoke(this, new Utility.DataEventArgs<object>(service));
		}

		public TService AddNew<TService>()
		{
			return AddNew<TService, TService>();
		}

		public TRegisterAs AddNew<TService, TRegisterAs>() where TService : TRegisterAs
		{
			object service = Builder.Create(typeof(TService), _workItem);
			Add(typeof(TRegisterAs), service);
			return (TRegisterAs)service;
		}

		public void Remove<TService>()
		{
			Remove(typeof(TService));
		}

		public void Remove(Type serviceType)
		{
			if (!_services.TryGetValue(serviceType, out object service))
				return;
			_services.Remove(serviceType);
			Removed?.Invoke(this, new Utility.DataEventArgs<object>(service));
		}
	}

	/// <summary>Workspaces by name; a work item finds its parents' too.</summary>
	public class WorkspaceCollection
	{
		private readonly WorkItem _workItem;
		private readonly Dictionary<string, IWorkspace> _workspaces = new Dictionary<string, IWorkspace>();

		internal WorkspaceCollection(WorkItem workItem)
		{
			_workItem = workItem;
		}

		public IWorkspace this[string name]
		{
			get
			{
				for (WorkItem w = _workItem; w != null; w = w.Parent)
					if (w.Workspaces._workspaces.TryGetValue(name, out IWorkspace workspace))
						return workspace;
				return null;
			}
		}

		public void Add(IWorkspace workspace, string name)
		{
			_workspaces[name] = workspace;
		}

		public bool Contains(string name)
		{
			return this[name] != null;
		}
	}

	/// <summary>Commands by name: found in the work item or its parents, else made in the work item.</summary>
	public class CommandCollection
	{
		private readonly WorkItem _workItem;
		private readonly Dictionary<string, Command> _commands = new Dictionary<string, Command>();

		internal CommandCollection(WorkItem workItem)
		{
			_workItem = workItem;
		}

		public Command this[string name]
		{
			get
			{
				for (WorkItem w = _workItem; w != null; w = w.Parent)
					if (w.Commands._commands.TryGetValue(name, out Command command))
						return command;
				Command created = new Command(name);
				_commands[name] = created;
				return created;
			}
		}

		public bool Contains(string name)
		{
			for (WorkItem w = _workItem; w != null; w = w.Parent)
				if (w.Commands._commands.ContainsKey(name))
					return true;
			return false;
		}
	}
}
