/*
 * Holds a list of IFilterCriteria operations. Unlike the other argument types here, it does not
 * derive from EventArgs, and code in the same assembly may replace the list.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using System.Collections.Generic;

namespace FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs
{
    public class FilterOperationsArgs
    {

        public FilterOperationsArgs(IList<IFilterCriteria> filterOperationModels)
        {
            FilterOperationModels = filterOperationModels;
        }

        public IList<IFilterCriteria> FilterOperationModels { get; internal set; }
    }
}
