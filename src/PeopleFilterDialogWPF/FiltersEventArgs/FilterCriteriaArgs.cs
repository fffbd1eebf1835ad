/*
 * Event data wrapping a list of IFactTypePartModel criteria. The list reference is stored as
 * given, so handlers see any later changes made to that list.
 */
using System;
using System.Collections.Generic;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;

namespace FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs
{
    public class FilterCriteriaArgs : EventArgs
    {
        public IList<IFactTypePartModel> FilterCriteria { get; private set; }

        public FilterCriteriaArgs(IList<IFactTypePartModel> listFilterCriteria)
        {
            FilterCriteria = listFilterCriteria;
        }
    }
}
