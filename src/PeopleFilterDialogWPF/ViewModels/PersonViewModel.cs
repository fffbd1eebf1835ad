/*
 * Read-only row view model that exposes an IPersonModel's name, birth text and person ID for the
 * people lists built by PeopleFilterViewModel.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Collections.Interfaces;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    public class PersonViewModel : PeopleFilterViewModelBase<IPersonModel>, IViewModelItem
    {
        public PersonViewModel(IPersonModel model)
            : base(model)
        {
        }

        public string Name => Model.Name;
        public string Birth => Model.Birth;
        public int PersonId => Model.PersonId;
    }
}
