// Stand-in for the Composite UI Application Block (CAB): named commands, their handlers, their
// invokers (UI elements whose event runs the command) and their status.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.Practices.CompositeUI.Commands
{
	public enum CommandStatus
	{
		Enabled,
		Disabled,
		Unavailable
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class CommandHandlerAttribute : Attribute
	{
		public CommandHandlerAttribute(string commandName)
		{
			CommandName = commandName;
		}

		public string CommandName { get; }
	}

	public class Command
	{
		private readonly List<KeyValuePair<object, EventInfo>> _invokers = new List<KeyValuePair<object, EventInfo>>();
		private CommandStatus _status = CommandStatus.Enabled;

		public Command(string name)
		{
			Name = name;
		}

		public string Name { get; }

		/// <summary>Raised by Execute while the command is enabled.</summary>
		public event EventHandler ExecuteAction;

		public event EventHandler Changed;

		public CommandStatus Status
		{
			get { return _status; }
			set
			{
				if (_status == value)
					return;
				bool touchVisible = _status == CommandStatus.Unavailable || value == CommandStatus.Unavailable;
				_status = value;
				foreach (var invoker in _invokers)
					ApplyStatus(invoker.Key, touchVisible);
				Changed?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Execute()
		{
			if (_status == CommandStatus.Enabled)
				ExecuteAction?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Runs the command whenever the invoker raises the named event.</summary>
		public void AddInvoker(object invoker, string eventName)
		{
			EventInfo info = invoker.GetType().GetEvent(eventName);
			if (info == null)
				throw new ArgumentException("No event " + eventName + " on " + invoker.GetType());
			info.AddEventHandler(invoker, Delegate.CreateDelegate(info.EventHandlerType, this, nameof(OnInvoked)));
			_invokers.Add(new KeyValuePair<object, EventInfo>(invoker, info));
			ApplyStatus(invoker, _status == CommandStatus.Unavailable);
		}

		public void RemoveInvoker(object invoker, string eventName)
		{
			int i = _invokers.FindIndex(p => ReferenceEquals(p.Key, invoker) && p.Value.Name == eventName);
			if (i < 0)
				return;
			EventInfo info = _invokers[i].Value;
			info.RemoveEventHandler(invoker, Delegate.CreateDelegate(info.EventHandlerType, this, nameof(OnInvoked)));
			_invokers.RemoveAt(i);
		}

		private void OnInvoked(object sender, EventArgs e)
		{
			Execute();
		}

		private void ApplyStatus(object invoker, bool touchVisible)
		{
			bool enabled = _status == CommandStatus.Enabled;
			bool visible = _status != CommandStatus.Unavailable;
			if (invoker is ToolStripItem item)
			{
				item.Enabled = enabled;
				if (touchVisible)
					item.Visible = visible;
			}
			else if (invoker is Control control)
			{
				control.Enabled = enabled;
				if (touchVisible)
					control.Visible = visible;
			}
		}
	}
}
