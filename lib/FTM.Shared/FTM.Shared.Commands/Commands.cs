using System;
using System.Collections.Generic;
using FTM.Data;
using FTM.Shared;

namespace FTM.Shared.Commands
{
	/// <summary>What a change log entry is about; stored in MacroCommand.OwnerType.</summary>
	public enum CommandOwner
	{
		Empty = 0,
		Person = 1,
		Relationship = 2,
		Place = 3,
		Child = 4,
		Citation = 5,
		Source = 6,
		Repository = 7,
		Media = 8,
		Task = 9,
		FactType = 10,
		Category = 11,
		TaskView = 12,
		Fact = 13,
		WebLink = 14,
		Note = 15,
		DynamicFilter = 16
	}

	/// <summary>The kind of change; stored in MacroCommand.OperationType. All is no kind in particular.</summary>
	public enum CommandOperationType
	{
		All = 0,
		Add = 1,
		Modify = 2,
		Delete = 3
	}

	/// <summary>A change as the change log names it.</summary>
	public abstract class FTMCommand
	{
		protected FTMCommand(string description, CommandOwner owner, long ownerId, CommandOperationType operationType)
		{
			Description = description;
			Owner = owner;
			OwnerId = ownerId;
			OperationType = operationType;
		}

		public string Description { get; protected set; }
		public CommandOwner Owner { get; protected set; }
		public long OwnerId { get; protected set; }
		public CommandOperationType OperationType { get; }

		public override string ToString() => Description;
	}

	/// <summary>
	/// The commands of the open tree. Every row change made to the tree between the creation and the
	/// disposal of a <see cref="CommandBoundary"/> is one entry of its change log.
	/// </summary>
	public class CommandManager
	{
		private readonly DataManager _dataManager;

		public CommandManager(DataManager dataManager)
		{
			_dataManager = dataManager;
			dataManager.Db.CommandStored += id => CommandAdded?.Invoke(this, new EventArgs<FTMCommand>(LoggedCommand.Read(dataManager.Db, id)));
			dataManager.Db.Unrolled += id => CommandUnexecuted?.Invoke(this, new EventArgs<FTMCommand>(new LoggedCommand("Rollback", CommandOwner.Empty, id, CommandOperationType.All)));
		}

		/// <summary>An entry was added to the change log.</summary>
		public event EventHandler<EventArgs<FTMCommand>> CommandAdded;

		/// <summary>
		/// A command of the log was run again. Every edit of this tree is stored when it ends (CommandAdded)
		/// and nothing here runs a logged command again, so nothing raises it.
		/// </summary>
		public event EventHandler<EventArgs<FTMCommand>> CommandExecuted;

		/// <summary>Entries of the change log were undone; the command's OwnerId is the first entry undone.</summary>
		public event EventHandler<EventArgs<FTMCommand>> CommandUnexecuted;

		/// <summary>The command manager of the tree opened last; null when none is open.</summary>
		public static CommandManager Current { get; internal set; }

		public DataManager DataManager => _dataManager;

		internal bool Begin(FTMCommand command)
			=> _dataManager.Db.BeginCommand(command.Description, (int)command.Owner, command.OwnerId, (int)command.OperationType);

		internal void UpdateOwner(FTMCommand command)
			=> _dataManager.Db.UpdateCommand(command.Description, (int)command.Owner, command.OwnerId);

		internal void End() => _dataManager.Db.EndCommand();

		internal void Cancel() => _dataManager.Db.CancelCommand();
	}

	/// <summary>A change log entry as it is stored.</summary>
	public class LoggedCommand : FTMCommand
	{
		public LoggedCommand(string description, CommandOwner owner, long ownerId, CommandOperationType operationType)
			: base(description, owner, ownerId, operationType) { }

		internal static LoggedCommand Read(TreeDb db, long macroCommandId)
		{
			var r = db.Row("MacroCommand", macroCommandId);
			return new LoggedCommand(Row.S(r, "Description"), (CommandOwner)Row.L(r, "OwnerType"), Row.L(r, "OwnerID"), (CommandOperationType)Row.L(r, "OperationType"));
		}
	}

	/// <summary>
	/// One change log entry: the row changes made to the open tree from its creation to its disposal
	/// are recorded as the micro commands of one macro command. Boundaries inside another join it.
	/// </summary>
	public class CommandBoundary : FTMCommand, IDisposable
	{
		private readonly CommandManager _manager;
		private readonly List<FTMCommand> _commands = new List<FTMCommand>();
		private readonly bool _started;
		private bool _disposed;

		public CommandBoundary(string description, CommandOwner owner, object ownerId = null, CommandOperationType operationType = CommandOperationType.All)
			: base(description, owner, ownerId == null ? 0 : Convert.ToInt64(ownerId), operationType)
		{
			_manager = CommandManager.Current;
			_started = _manager?.Begin(this) ?? false;
		}

		/// <summary>The commands added to this entry.</summary>
		public IList<FTMCommand> Commands => _commands;

		public void Add(FTMCommand command) => _commands.Add(command);

		/// <summary>Names the record the entry is about once it is known (a new record has its ID only after it is stored).</summary>
		protected void SetOwner(CommandOwner owner, long ownerId, string description = null)
		{
			Owner = owner;
			OwnerId = ownerId;
			if (description != null)
				Description = description;
			if (_started)
				_manager.UpdateOwner(this);
		}

		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			_manager?.End();
		}

		/// <summary>Ends the entry and undoes the row changes made in it; nothing is left in the change log.</summary>
		public void CancelCommand()
		{
			if (_disposed)
				return;
			_disposed = true;
			_manager?.Cancel();
		}
	}
}
