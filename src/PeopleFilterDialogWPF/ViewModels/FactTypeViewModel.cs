using FTM.Shared.ViewModels;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;


namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    /// <summary>
    /// View Model class for  vital, other and all filters. This class represents a filter  'Birth Date', 'Race', 'Surname' etc...
    /// </summary>
    public class FactTypeViewModel : PeopleFilterViewModelBase<IFactTypeModel>
    {
        /// <summary>
        /// Class constructor. Initialize a model field
        /// </summary>
        public FactTypeViewModel(IFactTypeModel model)
            :base(model)
        {
        }

        /// <summary>
        /// Return item in "Filter" combo box 
        /// </summary>
        public string Name
        {
            get
            {
                return this.Model.Label;
            }
        }
    }
}
