using System;
using System.Collections.Generic;
using System.ComponentModel;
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
		}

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
}
