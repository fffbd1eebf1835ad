using System;

namespace FTM.Shared
{
	/// <summary>
	/// Event arguments that carry one value.
	/// </summary>
	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T data)
		{
			Data = data;
		}

		public T Data { get; }
	}

	public static class EventArgsExtensions
	{
		/// <summary>
		/// Calls the handlers, if any, with the sender and the arguments.
		/// </summary>
		public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, EventArgs<T> args)
		{
			handler?.Invoke(sender, args);
		}

		/// <summary>
		/// Wraps the value in EventArgs&lt;T&gt; and calls the handlers, if any.
		/// </summary>
		public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, T data)
		{
			handler?.Invoke(sender, new EventArgs<T>(data));
		}
	}
}
