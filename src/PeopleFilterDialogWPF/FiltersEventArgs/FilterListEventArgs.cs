/*
 * Event data passing a list of IFactTypeModel items as ListFilters. The reference given to the
 * constructor is stored without copying the list.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using System;
using System.Collections.Generic;

namespace FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs
{
    public class FilterListEventArgs: EventArgs
    {

        public IList<IFactTypeModel> ListFilters { get; private set; }

        public FilterListEventArgs(IList<IFactTypeModel> list)
        {
            ListFilters = list;
        }
    }
}
