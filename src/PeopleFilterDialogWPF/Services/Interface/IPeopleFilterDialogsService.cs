/*
 * Shows the retrieve-filters dialog for a given view model and returns a bool result.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.ViewModels;
using FTM.UI.Common.StatusMessage;
using System.Windows;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Services.Interface
{
    public interface IPeopleFilterDialogsService
    {
        bool ShowRetrieveFilters(RetrieveFiltersViewModel vm);
    }
}
