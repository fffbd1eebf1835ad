/*
 * Shows the retrieve-filters window as a modal dialog owned by the native window handle given at
 * construction, and reports whether it closed with a true result.
 */
using System;
using System.Windows.Interop;
using FTM.UI.Common.PeopleFilterDialogWPF.Services.Interface;
using FTM.UI.Common.PeopleFilterDialogWPF.ViewModels;
using FTM.UI.Common.PeopleFilterDialogWPF.Views;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Services
{
    public class PeopleFilterDialogsService : IPeopleFilterDialogsService
    {
        public readonly IntPtr _currentWnd;
        public PeopleFilterDialogsService(IntPtr currentWnd)
        {
            _currentWnd = currentWnd;
        }
        #region RetrieveFilters additional modals

        public bool ShowRetrieveFilters(RetrieveFiltersViewModel vm)
        {

            var wnd = new RetrieveFilters(vm);
            new WindowInteropHelper(wnd).Owner = _currentWnd;
            // ShowDialog returns a nullable bool, and both null and false map to false here.
            return wnd.ShowDialog() == true;
        }

        #endregion
    }
}
