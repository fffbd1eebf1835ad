/*
 * Event data that carries a changed filter item to a handler and lets the handler send back a
 * cancel flag and a resulting list.
 */
using System;
using System.Collections.Generic;
using FTM.UI.Common.PeopleCollection.Views;

namespace FTM.UI.Common.PeopleCollection
{
    public class ShowPeopleFilterDialogEventArgs : EventArgs
    {
        public ShowPeopleFilterDialogEventArgs(FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem filter)
        {
            Filter = filter;
        }

        public FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem Filter { get; }
        public bool IsCancel { get; set; }
        /// <summary>
        /// Stays null unless a handler assigns it.
        /// </summary>
        public List<int> ResultFilteredList { get; set; }
    }
}
