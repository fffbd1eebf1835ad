using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace FTM.Shared.ViewModels
{
	/// <summary>
	/// View model that runs work on the dispatcher of the thread that created it (the UI thread).
	/// </summary>
	public class BaseViewModelWithDispatcher : ViewModelBase
	{
		private readonly Dispatcher _dispatcher;

		public BaseViewModelWithDispatcher()
		{
			_dispatcher = Dispatcher.CurrentDispatcher;
		}

		protected Dispatcher Dispatcher => _dispatcher;

		/// <summary>
		/// Runs the action now when called on the dispatcher's thread, otherwise queues it there and
		/// returns without waiting.
		/// </summary>
		protected void Execute(Action action)
		{
			if (_dispatcher.CheckAccess())
			{
				action();
			}
			else
			{
				_dispatcher.BeginInvoke(action);
			}
		}

		protected Task ExecuteTask(Action action)
		{
			return ExecuteTask(action, CancellationToken.None);
		}

		/// <summary>
		/// Runs the action on the dispatcher's thread; the task completes when it has run, fails
		/// with its exception, or is cancelled when the token is cancelled before it starts.
		/// </summary>
		protected Task ExecuteTask(Action action, CancellationToken cancellationToken)
		{
			if (_dispatcher.CheckAccess())
			{
				cancellationToken.ThrowIfCancellationRequested();
				action();
				return Task.CompletedTask;
			}

			return _dispatcher.InvokeAsync(action, DispatcherPriority.Normal, cancellationToken).Task;
		}
	}
}
