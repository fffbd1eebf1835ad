// Stand-in for ObjectBuilder, as the Composite UI Application Block (CAB) uses it: creates objects
// through their injection constructor, fills [ServiceDependency], [Dependency] and [CreateNew]
// members, and joins [EventPublication], [EventSubscription] and [CommandHandler] members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.ObjectBuilder
{
	/// <summary>An object told when the builder has filled it and when it is torn down.</summary>
	public interface IBuilderAware
	{
		void OnBuiltUp(string id);
		void OnTearingDown();
	}
}

namespace Microsoft.Practices.CompositeUI
{
	internal static class Builder
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>What was joined for an object, so that tearing it down can undo it.</summary>
		private class Joins
		{
			public readonly List<Action> Undo = new List<Action>();
		}

		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, Joins> _joins = new System.Runtime.CompilerServices.ConditionalWeakTable<object, Joins>();

		public static object Create(Type type, WorkItem workItem)
		{
			ConstructorInfo[] constructors = type.GetConstructors();
			ConstructorInfo ctor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), false))
				?? (constructors.Length == 1 ? constructors[0] : type.GetConstructor(Type.EmptyTypes));
			if (ctor == null)
				throw new InvalidOperationException("No constructor to build " + type);
			object[] args = ctor.GetParameters().Select(p => Resolve(p.ParameterType, p, workItem, true)).ToArray();
			return ctor.Invoke(args);
		}

		private static object Resolve(Type type, ICustomAttributeProvider member, WorkItem workItem, bool isParameter)
		{
			if (member.IsDefined(typeof(CreateNewAttribute), false))
				return workItem.Items.AddNew(type, Guid.NewGuid().ToString());
			if (typeof(WorkItem).IsAssignableFrom(type) && type.IsInstanceOfType(workItem))
				return workItem;
			if (member.IsDefined(typeof(DependencyAttribute), false))
				return workItem.Items.FirstOrDefault(type.IsInstanceOfType) ?? workItem.Services.Get(type);
			// A [ServiceDependency] whose service is not in any work item up the parent chain gets
			// null here. In CAB the attribute is required by default, so a missing service throws
			// ServiceMissingException.
			if (member.IsDefined(typeof(ServiceDependencyAttribute), false) || isParameter)
				return workItem.Services.Get(type, false);
			return null;
		}

		public static void BuildUp(object item, WorkItem workItem, string id)
		{
			if (item == null)
				return;
			if (item is WorkItem child && !ReferenceEquals(child, workItem))
			{
				child.OnBuiltUp();
				return;
			}
			Type type = item.GetType();
			Joins joins = _joins.GetOrCreateValue(item);

			foreach (PropertyInfo property in type.GetProperties(Members))
			{
				if (!property.CanWrite || property.GetIndexParameters().Length > 0)
					continue;
				if (!property.IsDefined(typeof(ServiceDependencyAttribute), true) && !property.IsDefined(typeof(CreateNewAttribute), true)
					&& !property.IsDefined(typeof(DependencyAttribute), true))
					continue;
				property.SetValue(item, Resolve(property.PropertyType, property, workItem, false));
			}

			foreach (EventInfo info in type.GetEvents(Members))
			{
				foreach (EventPublicationAttribute publication in info.GetCustomAttributes(typeof(EventPublicationAttribute), true))
				{
					Delegate handler = new Publisher(workItem.EventTopics[publication.Topic], workItem, publication.Scope).For(info.EventHandlerType);
					if (handler == null)
						continue;
					info.AddEventHandler(item, handler);
					joins.Undo.Add(() => info.RemoveEventHandler(item, handler));
				}
			}

			foreach (MethodInfo method in type.GetMethods(Members))
			{
				foreach (EventSubscriptionAttribute subscription in method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
				{
					EventTopic topic = workItem.EventTopics[subscription.Topic];
					topic.AddSubscription(item, method, workItem, subscription.ThreadOption);
					joins.Undo.Add(() => topic.RemoveSubscriber(item));
				}
				foreach (CommandHandlerAttribute command in method.GetCustomAttributes(typeof(CommandHandlerAttribute), true))
				{
					EventHandler handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), item, method);
					Command target = workItem.Commands[command.CommandName];
					target.ExecuteAction += handler;
					joins.Undo.Add(() => target.ExecuteAction -= handler);
				}
			}

			if (item is Control control)
				RegisterWorkspaces(control, workItem);

			(item as IBuilderAware)?.OnBuiltUp(id);
		}

		/// <summary>The workspaces inside a view become the work item's, by their names.</summary>
		private static void RegisterWorkspaces(Control control, WorkItem workItem)
		{
			foreach (Control child in control.Controls)
			{
				if (child is IWorkspace workspace && !string.IsNullOrEmpty(child.Name))
					workItem.Workspaces.Add(workspace, child.Name);
				RegisterWorkspaces(child, workItem);
			}
		}

		public static void TearDown(object item, WorkItem workItem)
		{
			(item as IBuilderAware)?.OnTearingDown();
			if (_joins.TryGetValue(item, out Joins joins))
			{
				foreach (Action undo in joins.Undo)
					undo();
				_joins.Remove(item);
			}
		}

		/// <summary>Fires a topic when the published event is raised.</summary>
		private class Publisher
		{
			private readonly EventTopic _topic;
			private readonly WorkItem _workItem;
			private readonly PublicationScope _scope;

			public Publisher(EventTopic topic, WorkItem workItem, PublicationScope scope)
			{
				_topic = topic;
				_workItem = workItem;
				_scope = scope;
			}

			public Delegate For(Type handlerType)
			{
				// Bound by its MethodInfo: Mono binds a method by name only to a delegate of its own
				// signature, and Raise takes the EventArgs of any handler type.
				MethodInfo raise = typeof(Publisher).GetMethod(nameof(Raise), BindingFlags.Instance | BindingFlags.NonPublic);
				return Delegate.CreateDelegate(handlerType, this, raise, false);
			}

			private void Raise(object sender, EventArgs e)
			{
				_topic.Fire(sender, e, _workItem, _scope);
			}
		}
	}
}
