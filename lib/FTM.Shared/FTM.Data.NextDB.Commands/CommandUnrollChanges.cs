using System;

namespace FTM.Data.NextDB.Commands
{
	/// <summary>Undoes the change log from one entry to the newest, newest first.</summary>
	public class CommandUnrollChanges : IDisposable
	{
		private readonly TreeDb _db;
		private readonly long _fromMacroCommandId;
		private bool _cancelled;

		public CommandUnrollChanges(TreeDb db, long fromMacroCommandId)
		{
			_db = db;
			_fromMacroCommandId = fromMacroCommandId;
		}

		public void Execute()
		{
			if (!_cancelled)
				_db.Unroll(_fromMacroCommandId);
		}

		public void CancelCommand() => _cancelled = true;

		public void Dispose() { }
	}
}
