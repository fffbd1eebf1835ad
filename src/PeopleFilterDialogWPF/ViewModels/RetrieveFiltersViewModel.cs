/*
 * Lets the user pick one of a set of dynamic person groups. The constructor wraps each
 * IPersonGroupInfo in a FilterItem, OK is allowed only once a filter is selected, and ExecuteOK
 * only invokes OKCloseWindow so the host can close the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data;
using FTM.Shared.ViewModels;
using FTM.UI.Common.PeopleCollection;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    public class RetrieveFiltersViewModel : ViewModelBase
    {
        #region private
        private FilterItem _selectedFilter;
        #endregion

        public RetrieveFiltersViewModel(IDataService dataService, IEnumerable<MyFamily.Shared.Interfaces.IPersonGroupInfo> dynamicFilters)
        {
            if (dataService == null)
            {
                throw new ArgumentNullException("dataService");
            }
            if (dynamicFilters == null)
            {
                throw new ArgumentNullException("dynamicFilters");
            }

            // This is a deferred LINQ query, so each enumeration of Filters creates new FilterItem
            // objects.
            Filters = dynamicFilters.Select(df => new FilterItem(df));
        }

        #region dependency injection & event handlers
        /// <summary>
        /// Assigned by the host; while it is null, ExecuteOK does nothing.
        /// </summary>
        public Action OKCloseWindow { get; set; }
        #endregion

        #region Properties
        public IEnumerable<FilterItem> Filters { get; }

        public FilterItem SelectedFilter
        {
            get
            {
                return _selectedFilter;
            }
            set
            {
                _selectedFilter = value;
                RaisePropertyChanged(nameof(SelectedFilter));
            }
        }
        #endregion

        #region Execlusive

        public void ExecuteOK()
        {
            OKCloseWindow?.Invoke();
        }

        public bool CanExecuteOK()
        {
            return SelectedFilter != null;
        }
        #endregion
    }
}
