/*
 * Extends IDTOFilter with a Delete action and an event reporting executed content commands.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using System;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface
{
    public interface IFilterModel : IDTOFilter
    {
        event EventHandler<FilterContentActionAgrs> ContentCommandExecuted;

        void Delete();
    }
}
