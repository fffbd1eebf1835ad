using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.Common.HistoryTreeListView.ViewModels
{
    /// <summary>
    /// Flags, so grouping by object and by date can be combined.
    /// </summary>
    [Flags]
    public enum GroupHistoryEnum
    {
        None = 0,
        ByObject = 1,
        ByDate = 2
    }

    /// <summary>
    /// Flags; powers of two so change kinds can be combined.
    /// </summary>
    [Flags]
    public enum GroupChangesEnum
    {
        None = 0,
        ByAddChanges = 1,
        ByDeleteChanges = 2,
        ByEditChanges = 4
    }

    /// <summary>
    /// Grouping and sort state that the history list view binds to.
    /// </summary>
    public interface IHistoryListViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// Instance of history tree
        /// </summary>
        HistoryViewModel  TreeHistory { get; }
		/// <summary>
		/// Currently selected item
		/// </summary>
		HistoryEntryEx SelectedItem { get; set; }
        /// <summary>
        /// Grouping options setting 
        /// </summary>
        GroupHistoryEnum GroupedByHistory { get; set; }
        /// <summary>
        /// Grouping changes by 
        /// </summary>
        CommandOperationType GroupedByChanges { get; set; }
        /// <summary>
        /// Should columns be sorted by date?
        /// </summary>
        bool SortByDateEnabled { get; }
        /// <summary>
        /// Sort by date Ascending?
        /// </summary>
        bool SortByDateAscending { get; set; }
        /// <summary>
        /// Are changes list grouped
        /// </summary>
        bool IsGrouped { get;}
        /// <summary>
        /// Column 2 name
        /// </summary>
        string ColumnHeaderName { get; }
        /// <summary>
        /// Column 3 name
        /// </summary>
        string ColumnHeaderDate { get; }
        /// <summary>
        /// Context menu manipulation property
        /// </summary>
        Visibility  ContextMenuVisibility { get; }
        /// <summary>
        /// Context Menu command interactions
        /// </summary>
        IEnumerable<Tuple<string, System.Windows.Input.ICommand>> ContextMenu { get; }
    }
}
