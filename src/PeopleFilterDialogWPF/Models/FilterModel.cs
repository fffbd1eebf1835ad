/*
 * A named filter entry whose Delete removes nothing itself. It raises ContentCommandExecuted with
 * FilterContentCommand.Remove for a subscriber to act on.
 */
using System;
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models
{
    public class FilterModel : DTOFilter, IFilterModel
    {
        public event EventHandler<FilterContentActionAgrs> ContentCommandExecuted = delegate { };

        /// <summary>
        /// Only the ID and Name of the given DTO are carried over.
        /// </summary>
        public FilterModel(IDTOFilter dto) : base(dto.ID, dto.Name)
        {
        }

        public FilterModel(int id, string name) : base(id, name)
        {
        }

        public void Delete()
        {
            OnContentCommmadExecuted(FilterContentCommand.Remove);
        }


        private void OnContentCommmadExecuted(FilterContentCommand commandType)
        {
            ContentCommandExecuted.Invoke(this, new FilterContentActionAgrs(commandType));
        }
    }
}
