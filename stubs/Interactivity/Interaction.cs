// Stand-in for System.Windows.Interactivity: behaviors attached to a WPF element through the
// attached collection Interaction.Behaviors. Only the members FTM.UI.Common calls.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
	/// <summary>A behavior attached to one element.</summary>
	public abstract class Behavior : Freezable
	{
		private DependencyObject _associatedObject;

		protected DependencyObject AssociatedObjectBase
		{
			get { return _associatedObject; }
		}

		internal void Attach(DependencyObject associatedObject)
		{
			_associatedObject = associatedObject;
			OnAttached();
		}

		internal void Detach()
		{
			OnDetaching();
			_associatedObject = null;
		}

		protected virtual void OnAttached()
		{
		}

		protected virtual void OnDetaching()
		{
		}

		protected override Freezable CreateInstanceCore()
		{
			return (Freezable)Activator.CreateInstance(GetType());
		}
	}

	/// <summary>A behavior of elements of type T.</summary>
	public abstract class Behavior<T> : Behavior where T : DependencyObject
	{
		protected T AssociatedObject
		{
			get { return (T)AssociatedObjectBase; }
		}
	}

	/// <summary>The behaviors of one element: a behavior added is attached, one removed is detached.</summary>
	public sealed class BehaviorCollection : FreezableCollection<Behavior>
	{
		private readonly DependencyObject _owner;

		internal BehaviorCollection(DependencyObject owner)
		{
			_owner = owner;
			((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (Behavior behavior in e.OldItems)
					behavior.Detach();
			if (e.NewItems != null)
				foreach (Behavior behavior in e.NewItems)
					behavior.Attach(_owner);
		}

		protected override Freezable CreateInstanceCore()
		{
			return new BehaviorCollection(_owner);
		}
	}

	public static class Interaction
	{
		private static readonly DependencyProperty BehaviorsProperty =
			DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

		/// <summary>The element's behaviors, made on first use.</summary>
		public static BehaviorCollection GetBehaviors(DependencyObject obj)
		{
			BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
			if (behaviors == null)
			{
				behaviors = new BehaviorCollection(obj);
				obj.SetValue(BehaviorsProperty, behaviors);
			}
			return behaviors;
		}
	}
}
