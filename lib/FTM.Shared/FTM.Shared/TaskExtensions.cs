using System.Threading.Tasks;

namespace FTM.Shared
{
	public static class TaskExtensions
	{
		/// <summary>Observes the task's fault or cancellation, so that it is not raised as unobserved; returns the task.</summary>
		public static Task IgnoreExceptions(this Task task)
		{
			task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
			return task;
		}

		/// <summary>Lets a task run on without waiting for it; a fault it ends with is observed, not raised.</summary>
		public static void Forget(this Task task) => task.IgnoreExceptions();
	}
}
