using System;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A batch of changes to the open tree: the tree's background work (its autosave) waits while
	/// the batch runs and goes on when the context is disposed.
	/// </summary>
	public sealed class BackgroundWorkerContext : IDisposable
	{
		public enum SuspendType
		{
			Default
		}

		private IDataService _dataService;

		public BackgroundWorkerContext(WorkItem workItem, SuspendType suspendType)
		{
			_dataService = workItem?.RootWorkItem?.Services.Get<IDataService>();
			_dataService?.SuspendAutoSaveAllChanges();
		}

		public void Dispose()
		{
			_dataService?.ResumeAutoSaveAllChanges();
			_dataService = null;
		}
	}
}
