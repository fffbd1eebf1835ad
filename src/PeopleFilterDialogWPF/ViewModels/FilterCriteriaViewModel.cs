using FTM.Shared.ViewModels;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    /// <summary>
    /// View model class for FilterCriterionParts. This class represents the filter criterion part like 'is', 'is not', 'contains' etc...
    /// </summary>
    public class FilterCriteriaViewModel : PeopleFilterViewModelBase<IFactTypePartModel>
    {
        /// <summary>
        /// Class constructor. Initialize a model field
        /// </summary>
        public FilterCriteriaViewModel(IFactTypePartModel model)
            : base(model)
        {
        }

        /// <summary>
        /// Return item in "Criterion" combo box 
        /// </summary>
        public string Name
        {
            get
            {
                return this.Model.Name;
            }
        }
    }
}
