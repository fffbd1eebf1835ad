/*
 * Event data passing a list of IFilterModel filters. The caller's list reference is kept as is,
 * and only this class can replace it.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using System;
using System.Collections.Generic;


namespace FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs
{
    public class FilterListArgs : EventArgs
    {
        public IList<IFilterModel> Filters { get; private set; }

        public FilterListArgs(IList<IFilterModel> models)
        {
            Filters = models;
        }

    }
}
