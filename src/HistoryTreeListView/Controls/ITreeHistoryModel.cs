/*
 * Supplies hierarchical history for a tree list: the children of each parent, whether it has any,
 * the flat history list and the current selection, with change notifications.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using FTM.Shared;

namespace FTM.UI.Common.HistoryTreeListView.Controls
{
    public interface ITreeHistoryModel: INotifyPropertyChanged
    {
        IEnumerable GetChildren(IHistoryItem parent);
        bool HasChildrens(IHistoryItem parent);
		IHistoryItem CurrentSelectedItem { get; set; }
		IList<IHistoryItem> HistoryList { get; }
	}
}
