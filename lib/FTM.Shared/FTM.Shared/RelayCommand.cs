/*
 * Provides ICommand types that pass Execute and CanExecute on to delegates given at construction,
 * one without a parameter and one typed by T. Each keeps its own list of CanExecuteChanged
 * subscribers as well as hooking them into WPF's RequerySuggested, so RaiseCanExecuteChanged can
 * notify them directly.
 */
using System;
using System.Windows.Input;

namespace FTM.Shared
{
	/// <summary>
	/// Command that calls the given delegates. WPF asks CanExecute again on its own requery and
	/// when RaiseCanExecuteChanged is called.
	/// </summary>
	public class RelayCommand : ICommand
	{
		private readonly Action _execute;
		private readonly Func<bool> _canExecute;
		private EventHandler _canExecuteChanged;

		public RelayCommand(Action execute)
			: this(execute, null)
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute)
		{
			_execute = execute ?? throw new ArgumentNullException(nameof(execute));
			_canExecute = canExecute;
		}

		/// <summary>
		/// Each handler goes both to the private delegate, which RaiseCanExecuteChanged invokes,
		/// and to RequerySuggested, which WPF raises on its own requery. Remove must undo both, or
		/// the handler keeps being called.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
				_canExecuteChanged += value;
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				_canExecuteChanged -= value;
				CommandManager.RequerySuggested -= value;
			}
		}

		public bool CanExecute(object parameter)
		{
			// Without a predicate, the command can always run.
			return _canExecute == null || _canExecute();
		}

		public void Execute(object parameter)
		{
			_execute();
		}

		public void RaiseCanExecuteChanged()
		{
			_canExecuteChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Command with a parameter of type T; a parameter of another type is passed as default(T).
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		private readonly Action<T> _execute;
		private readonly Func<T, bool> _canExecute;
		private EventHandler _canExecuteChanged;

		public RelayCommand(Action<T> execute)
			: this(execute, null)
		{
		}

		public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
		{
			_execute = execute ?? throw new ArgumentNullException(nameof(execute));
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add
			{
				_canExecuteChanged += value;
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				_canExecuteChanged -= value;
				CommandManager.RequerySuggested -= value;
			}
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute(Convert(parameter));
		}

		public void Execute(object parameter)
		{
			_execute(Convert(parameter));
		}

		public void RaiseCanExecuteChanged()
		{
			_canExecuteChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A null parameter, or one of another type, becomes default(T). For example, a
		/// RelayCommand&lt;int&gt; passed the string "5" gets 0, and both CanExecute and Execute
		/// see that value.
		/// </summary>
		private static T Convert(object parameter)
		{
			return parameter is T ? (T)parameter : default(T);
		}
	}
}
