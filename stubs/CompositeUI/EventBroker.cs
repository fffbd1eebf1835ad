// Stand-in for the Composite UI Application Block (CAB): the event broker. Publications and
// subscriptions are joined by topic name; a topic fires its subscribers in the scope given.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
	public enum ThreadOption
	{
		Publisher,
		Background,
		UserInterface
	}

	public enum PublicationScope
	{
		Global,
		WorkItem,
		Descendants
	}

	[AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
	public sealed class EventPublicationAttribute : Attribute
	{
		public EventPublicationAttribute(string topic) : this(topic, PublicationScope.Global)
		{
		}

		public EventPublicationAttribute(string topic, PublicationScope scope)
		{
			Topic = topic;
			Scope = scope;
		}

		public string Topic { get; }
		public PublicationScope Scope { get; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class EventSubscriptionAttribute : Attribute
	{
		public EventSubscriptionAttribute(string topic)
		{
			Topic = topic;
		}

		public EventSubscriptionAttribute(string topic, ThreadOption threadOption) : this(topic)
		{
			ThreadOption = threadOption;
		}

		public string Topic { get; }
		public ThreadOption ThreadOption { get; set; }
	}

	/// <summary>One named topic and the handlers subscribed to it.</summary>
	public class EventTopic
	{
		private class Subscription
		{
			public object Subscriber;
			public MethodInfo Method;
			public WorkItem WorkItem;
			public ThreadOption ThreadOption;
			public SynchronizationContext Context;
		}

		private readonly List<Subscription> _subscriptions = new List<Subscription>();

		public EventTopic(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public int SubscriptionCount
		{
			get { lock (_subscriptions) return _subscriptions.Count; }
		}

		public void AddSubscription(object subscriber, string handlerMethodName, WorkItem workItem, ThreadOption threadOption)
		{
			MethodInfo method = subscriber.GetType().GetMethod(handlerMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
				throw new ArgumentException("No method " + handlerMethodName + " on " + subscriber.GetType());
			AddSubscription(subscriber, method, workItem, threadOption);
		}

		internal void AddSubscription(object subscriber, MethodInfo method, WorkItem workItem, ThreadOption threadOption)
		{
			lock (_subscriptions)
			{
				// An object registered under two names (a service and its base) is subscribed once.
				if (_subscriptions.Exists(s => ReferenceEquals(s.Subscriber, subscriber) && s.Method == method))
					return;
				_subscriptions.Add(new Subscription
				{
					Subscriber = subscriber,
					Method = method,
					WorkItem = workItem,
					ThreadOption = threadOption,
					Context = SynchronizationContext.Current
				});
			}
		}

		public void RemoveSubscription(object subscriber, string handlerMethodName)
		{
			lock (_subscriptions)
				_subscriptions.RemoveAll(s => ReferenceEquals(s.Subscriber, subscriber) && s.Method.Name == handlerMethodName);
		}

		internal void RemoveSubscriber(object subscriber)
		{
			lock (_subscriptions)
				_subscriptions.RemoveAll(s => ReferenceEquals(s.Subscriber, subscriber));
		}

		/// <summary>Calls each subscriber in the scope, on the thread its subscription asks for.</summary>
		public void Fire(object sender, EventArgs e, WorkItem workItem, PublicationScope scope)
		{
			List<Subscription> targets;
			lock (_subscriptions)
				targets = _subscriptions.FindAll(s => InScope(s.WorkItem, workItem, scope));
			foreach (Subscription s in targets)
			{
				object[] args = s.Method.GetParameters().Length == 2 ? new object[] { sender, e } : new object[0];
				SendOrPostCallback call = _ => Invoke(s, args);
				switch (s.ThreadOption)
				{
					case ThreadOption.Background:
						ThreadPool.QueueUserWorkItem(_ => Invoke(s, args));
						break;
					case ThreadOption.UserInterface when s.Context != null && s.Context != SynchronizationContext.Current:
						s.Context.Send(call, null);
						break;
					default:
						Invoke(s, args);
						break;
				}
			}
		}

		/// <summary>
		/// An exception from a subscriber run inline is rethrown as itself and ends Fire, so later
		/// subscribers are not called. CAB instead calls every subscriber and then throws one
		/// EventTopicException that holds the exceptions.
		/// </summary>
		private static void Invoke(Subscription s, object[] args)
		{
			try
			{
				s.Method.Invoke(s.Subscriber, args);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		private static bool InScope(WorkItem subscriberItem, WorkItem publisherItem, PublicationScope scope)
		{
			switch (scope)
			{
				case PublicationScope.WorkItem:
					return subscriberItem == publisherItem;
				case PublicationScope.Descendants:
					for (WorkItem w = subscriberItem; w != null; w = w.Parent)
						if (w == publisherItem)
							return true;
					return false;
				default:
					return true;
			}
		}
	}

	/// <summary>The topics of an application, shared by all its work items; a topic is made when first named.</summary>
	public class EventTopicCollection
	{
		private readonly Dictionary<string, EventTopic> _topics = new Dictionary<string, EventTopic>();

		public EventTopic this[string name]
		{
			get
			{
				lock (_topics)
				{
					if (!_topics.TryGetValue(name, out EventTopic topic))
						_topics[name] = topic = new EventTopic(name);
					return topic;
				}
			}
		}

		public bool Contains(string name)
		{
			lock (_topics)
				return _topics.ContainsKey(name);
		}

		internal IEnumerable<EventTopic> All
		{
			get { lock (_topics) return new List<EventTopic>(_topics.Values); }
		}
	}
}
