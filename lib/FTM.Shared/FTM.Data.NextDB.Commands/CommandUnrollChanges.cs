using System;
using FTM.Shared;
using FTM.Data.NextDB.Managers;
using FTM.Shared.Commands;

namespace FTM.Data.NextDB.Commands
{
	/// <summary>Undoes the change log from one entry to the newest, newest first.</summary>
	public class CommandUnrollChanges : IDisposable
	{
		private readonly TreeDb _db;
		private readonly long _fromMacroCommandId;
		private readonly IRunWithProgressService _runService;
		private readonly bool _ignoreErrors;
		private bool _cancelled;

		/// <summary>With a run service the unroll runs under its progress display and can be cancelled there; with ignoreErrors row changes that can't be undone are passed over.</summary>
		public CommandUnrollChanges(TreeDb db, long fromMacroCommandId, IRunWithProgressService runService = null, bool ignoreErrors = false)
		{
			_db = db;
			_fromMacroCommandId = fromMacroCommandId;
			_runService = runService;
			_ignoreErrors = ignoreErrors;
		}

		public void Execute()
		{
			if (_cancelled)
				return;
			if (_runService == null)
				_db.Unroll(_fromMacroCommandId, ignoreErrors: _ignoreErrors);
			else
				_runService.RunWithProgress(context => _db.Unroll(_fromMacroCommandId, context.Progress, context.CancellationToken, _ignoreErrors), "Rolling back changes", !_ignoreErrors);
		}

		public void CancelCommand() => _cancelled = true;

		public void Dispose() { }
	}

	/// <summary>Hiding (or showing again) an entry of the change log; the entry stays and can still be undone.</summary>
	public class CommandHideChangeLogEntry : FTMCommand
	{
		private readonly long _macroCommandId;
		private readonly bool _hide;
		private readonly IDbChangeLogManager _manager;

		public CommandHideChangeLogEntry(long macroCommandId, bool hide, IDbChangeLogManager manager)
			: base(hide ? "Hide change log entry" : "Show change log entry", CommandOwner.Empty, 0, CommandOperationType.Modify)
		{
			_macroCommandId = macroCommandId;
			_hide = hide;
			_manager = manager;
		}

		/// <summary>Shows the entry again (hides it again when the command showed it).</summary>
		public bool Undo() => _manager.HideMacroCommandById(_macroCommandId, !_hide);
	}
}
