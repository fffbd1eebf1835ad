using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FTM.Shared;
using FTM.Shared.Commands;

namespace FTM.Data.NextDB.Managers
{
	/// <summary>A manager that belongs to a tree's NextDB.</summary>
	public interface IDbDataManager
	{
		IFtmDatabaseNext NextDB { get; }
	}

	/// <summary>One entry of the change log.</summary>
	public class MacroCommand
	{
		public long? Id { get; set; }
		public DateTime CreateDate { get; set; }
		/// <summary>The entry as the change log shows it, e.g. "Add person John Smith".</summary>
		public string Title { get; set; }
		public string Description { get; set; }
		/// <summary>The kind of record the entry is about; null when it is about none.</summary>
		public CommandOwner? Owner { get; set; }
		public int? OwnerId { get; set; }
		public CommandOperationType Type { get; set; }
		public bool IsHidden { get; set; }
	}

	public interface IDbChangeLogManager
	{
		int MacroCommandCount { get; }
		IList<MacroCommand> ReadMacroCommandsWithoutCommands();
		/// <summary>Hides or shows the entry; false when there is no such entry.</summary>
		bool HideMacroCommandById(long id, bool hide);
		Commands.CommandUnrollChanges GetUnrollCommand(long fromMacroCommandId, IRunWithProgressService runService = null, bool ignoreErrors = false);
		/// <summary>Forgets the given number of the oldest entries (they can no longer be undone).</summary>
		void ReduceChangeLogSize(long count, IProgress<double> progress, CancellationToken ct);
	}

	public class DbChangeLogManager : IDbChangeLogManager, IDbDataManager, IDetailedMicroCommandInfoProvider
	{
		private readonly TreeDb _db;

		public DbChangeLogManager(TreeDb db, IFtmDatabaseNext nextDb)
		{
			_db = db;
			NextDB = nextDb;
		}

		public IFtmDatabaseNext NextDB { get; }

		public int MacroCommandCount => Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM MacroCommand"));

		/// <summary>The entries, newest first.</summary>
		public IList<MacroCommand> ReadMacroCommandsWithoutCommands()
			=> _db.Query("SELECT * FROM MacroCommand ORDER BY ID DESC").Select(r => new MacroCommand
			{
				Id = Row.L(r, "ID"),
				CreateDate = DateTime.Parse(Row.S(r, "Date")),
				Title = Row.S(r, "Description"),
				Description = Row.S(r, "Description"),
				Owner = Row.L(r, "OwnerType") == 0 ? (CommandOwner?)null : (CommandOwner)Row.L(r, "OwnerType"),
				OwnerId = Row.L(r, "OwnerID") == 0 ? (int?)null : (int)Row.L(r, "OwnerID"),
				Type = (CommandOperationType)Row.L(r, "OperationType"),
				IsHidden = Row.L(r, "Hidden") != 0
			}).ToList();

		public bool HideMacroCommandById(long id, bool hide) => _db.Execute("UPDATE MacroCommand SET Hidden = $p0 WHERE ID = $p1", hide ? 1 : 0, id) > 0;

		public Commands.CommandUnrollChanges GetUnrollCommand(long fromMacroCommandId, IRunWithProgressService runService = null, bool ignoreErrors = false)
			=> new Commands.CommandUnrollChanges(_db, fromMacroCommandId, runService, ignoreErrors);

		/// <summary>Forgets the oldest entries one by one, in one transaction: progress goes from 0 to 1, a cancel forgets none.</summary>
		public void ReduceChangeLogSize(long count, IProgress<double> progress, CancellationToken ct)
		{
			var ids = _db.Query("SELECT ID FROM MacroCommand ORDER BY ID LIMIT $p0", count).Select(r => Row.L(r, "ID")).ToList();
			_db.BeginTransaction();
			try
			{
				for (int i = 0; i < ids.Count; i++)
				{
					ct.ThrowIfCancellationRequested();
					_db.Execute("DELETE FROM MicroCommand WHERE MacroCommandID = $p0", ids[i]);
					_db.Execute("DELETE FROM MacroCommand WHERE ID = $p0", ids[i]);
					progress?.Report((i + 1) / (double)ids.Count);
				}
				_db.CommitTransaction();
			}
			catch
			{
				_db.RollbackTransaction();
				throw;
			}
		}

		#region IDetailedMicroCommandInfoProvider

		private int MicroCount(long macroCommandId) => Convert.ToInt32(_db.Scalar("SELECT COUNT(*) FROM MicroCommand WHERE MacroCommandID = $p0", macroCommandId));

		public bool MacroCommandHasDetailedCommands(long macroCommandId) => MicroCount(macroCommandId) > 0;

		public bool MacroCommandHasAtLeastTwoDetailedCommands(long macroCommandId) => MicroCount(macroCommandId) >= 2;

		public bool MacroCommandHasDetailedCommands(long macroCommandId, out long? singleMicroCommandId)
		{
			var ids = GetDetailedCommandIdentifiersByMacroCommandId(macroCommandId, CancellationToken.None);
			singleMicroCommandId = ids.Count == 1 ? ids[0] : (long?)null;
			return ids.Count > 0;
		}

		/// <summary>"Added", "Changed" or "Deleted", the table and the row's key, e.g. "Changed Fact 12".</summary>
		public CommandInfo GetDetailedCommandInfo(long microCommandId)
		{
			var r = _db.Row("MicroCommand", microCommandId);
			if (r == null)
				return null;
			string action = Row.L(r, "Action") == 1 ? "Added" : Row.L(r, "Action") == 2 ? "Changed" : "Deleted";
			return new CommandInfo(microCommandId, Row.L(r, "MacroCommandID"), action + " " + Row.S(r, "TableName") + " " + Row.L(r, "RowID"));
		}

		public IList<long> GetDetailedCommandIdentifiersByMacroCommandId(long macroCommandId, CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();
			return _db.Query("SELECT ID FROM MicroCommand WHERE MacroCommandID = $p0 ORDER BY ID", macroCommandId).Select(r => Row.L(r, "ID")).ToList();
		}

		#endregion
	}
}
