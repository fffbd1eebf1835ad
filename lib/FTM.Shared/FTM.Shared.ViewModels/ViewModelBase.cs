using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace FTM.Shared.ViewModels
{
	/// <summary>
	/// Base of the view models: property values kept by name, change notification, and commands
	/// created once and kept under the name of the property that returns them.
	/// </summary>
	public class ViewModelBase : INotifyPropertyChanged
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The value stored under the name, or default(T) when none is stored or the stored value
		/// is not a T.
		/// </summary>
		protected T Get<T>([CallerMemberName] string propertyName = null)
		{
			object value;
			if (propertyName != null && _values.TryGetValue(propertyName, out value) && value is T)
			{
				return (T)value;
			}

			return default(T);
		}

		/// <summary>
		/// Stores the value and raises PropertyChanged. Returns false, and raises nothing, when the
		/// stored value already equals it.
		/// </summary>
		protected bool Set<T>(T value, [CallerMemberName] string propertyName = null)
		{
			object oldValue;
			if (_values.TryGetValue(propertyName, out oldValue) && Equals(oldValue, value))
			{
				return false;
			}

			_values[propertyName] = value;
			RaisePropertyChanged(propertyName);
			return true;
		}

		protected RelayCommand CreateCommand(Action execute, [CallerMemberName] string propertyName = null)
		{
			return CreateCommand(execute, null, propertyName);
		}

		protected RelayCommand CreateCommand(Action execute, Func<bool> canExecute, [CallerMemberName] string propertyName = null)
		{
			var command = new RelayCommand(execute, canExecute);
			_values[propertyName] = command;
			return command;
		}

		protected RelayCommand<T> CreateCommand<T>(Action<T> execute, [CallerMemberName] string propertyName = null)
		{
			return CreateCommand(execute, null, propertyName);
		}

		protected RelayCommand<T> CreateCommand<T>(Action<T> execute, Func<T, bool> canExecute, [CallerMemberName] string propertyName = null)
		{
			var command = new RelayCommand<T>(execute, canExecute);
			_values[propertyName] = command;
			return command;
		}

		/// <summary>
		/// An empty or null name tells bindings that every property may have changed.
		/// </summary>
		protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			if (!string.IsNullOrEmpty(propertyName) && Dependents(GetType()).TryGetValue(propertyName, out var dependents))
			{
				foreach (string dependent in dependents)
				{
					RaisePropertyChanged(dependent);
				}
			}
		}

		private static readonly ConcurrentDictionary<Type, Dictionary<string, string[]>> _dependents = new ConcurrentDictionary<Type, Dictionary<string, string[]>>();

		/// <summary>The properties marked [DependsOn(name)], by that name.</summary>
		private static Dictionary<string, string[]> Dependents(Type type)
			=> _dependents.GetOrAdd(type, t => t.GetProperties()
				.SelectMany(p => p.GetCustomAttributes(typeof(DependsOnAttribute), true).Cast<DependsOnAttribute>().Select(a => new { a.Name, Dependent = p.Name }))
				.GroupBy(x => x.Name, x => x.Dependent)
				.ToDictionary(g => g.Key, g => g.ToArray()));

		protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			var member = propertyExpression.Body as MemberExpression;
			if (member == null)
			{
				throw new ArgumentException("The expression does not name a property.", nameof(propertyExpression));
			}

			RaisePropertyChanged(member.Member.Name);
		}
	}

	/// <summary>The property's value is worked out from the named one: a change of that one is told for this one too.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public sealed class DependsOnAttribute : Attribute
	{
		public DependsOnAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
