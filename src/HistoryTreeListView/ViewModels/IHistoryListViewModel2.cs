using System.Collections.ObjectModel;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.Common.HistoryTreeListView.ViewModels
{
    public interface IHistoryListViewModel2 : IHistoryListViewModel
    {
	    ObservableCollection<HistoryEntryEx> HistoryEntries { get; }

		/// <summary>
		/// do not use this method to handle changes to the history entries collection after this call.
		/// this method is called in the application cache thread context, the changes to the collection is not synchronized with the ui thread.
		/// different approach needs to be taken if the history list view is wired up to received changes made to the history entries collection.
		/// </summary>
		void OnHistoryEntriesInitialized();

		/// <summary>
		/// Rebuilds the list from the current history entries.
		/// </summary>
		void Refresh();

		/// <summary>
		/// Lets the view model drop entries tied to a database that is no longer open.
		/// </summary>
		void OnDatabaseClosed();
    }
}
