using System;
using System.Threading.Tasks;

namespace FTM.Shared.Tasks
{
	/// <summary>Runs tasks one after another: a task starts only when the one before it has ended.</summary>
	public class OneByOneTaskContinuation
	{
		private readonly object _lock = new object();
		private Task _last = Task.CompletedTask;

		/// <summary>The state is kept for the caller; the queue doesn't use it.</summary>
		public OneByOneTaskContinuation(object state)
		{
			State = state;
		}

		public object State { get; }

		/// <summary>Queues the work after the running and queued ones.</summary>
		public Task Continue(Func<Task> work)
		{
			lock (_lock)
			{
				Task previous = _last;
				Task next = RunAfter(previous, work);
				_last = next;
				return next;
			}
		}

		/// <summary>The running or queued work when there is any, else the work started now.</summary>
		public Task ExecuteOrCurrent(Func<Task> work)
		{
			lock (_lock)
			{
				if (!_last.IsCompleted)
					return _last;
				_last = work();
				return _last;
			}
		}

		private static async Task RunAfter(Task previous, Func<Task> work)
		{
			try
			{
				await previous;
			}
			catch (Exception)
			{
				// the failure of the one before belongs to its caller
			}
			await work();
		}
	}
}
