using System;
using FTM.Data;
using FTM.Shared.Commands;

namespace FTM.Shared
{
	/// <summary>
	/// The changes made to the open tree from its creation to its disposal are one transaction: kept when
	/// Complete was called, undone otherwise. Scopes inside another are savepoints of it. A scope made with
	/// withoutChangeLog keeps its changes out of the change log.
	/// </summary>
	public class FtmTransactionScope : IDisposable
	{
		private readonly TreeDb _db;
		private readonly bool _withoutChangeLog;
		private bool _completed;
		private bool _disposed;

		public FtmTransactionScope(bool withoutChangeLog)
		{
			_db = CommandManager.Current?.DataManager.Db;
			_withoutChangeLog = withoutChangeLog;
			_db?.BeginTransaction();
			if (_withoutChangeLog)
				_db?.PauseRecording();
		}

		public void Complete() => _completed = true;

		public void Dispose()
		{
			if (_disposed || _db == null)
				return;
			_disposed = true;
			if (_withoutChangeLog)
				_db.ResumeRecording();
			if (_completed)
				_db.CommitTransaction();
			else
				_db.RollbackTransaction();
		}
	}

	/// <summary>A transaction over the tree's kinship data; the data service offers it.</summary>
	public interface IKinshipManagerTransactionService
	{
		void BeginTransaction();
		void CommitTransaction();
		void RollbackTransaction();
	}
}
