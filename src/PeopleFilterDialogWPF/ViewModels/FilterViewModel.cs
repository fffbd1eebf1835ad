using FTM.Shared.ViewModels;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    /// <summary>
    /// View Model class for Saved filters listbox items. This class implements the handling the listbox items
    /// </summary>
    public class FilterViewModel : PeopleFilterViewModelBase<IFilterModel>
    {
        /// <summary>
        /// Class constructor. Initialize the Model field
        /// </summary>
        public FilterViewModel(IFilterModel model)
            :base(model)
        {
        }

        /// <summary>
        /// Returns the saved filter name
        /// </summary>
        public string FilterName
        {
            get
            {
                return this.Model.Name;
            }
        }

        /// <summary>
        /// Returns the filter ID
        /// </summary>
        public int FilterID
        {
            get
            {
                return this.Model.ID;
            }
        }

        /// <summary>
        /// Returns 'Delete' command target is the context menu in the listbox item
        /// </summary>
        public DelegateCommand ContentMenuDeleteFilterCommand 
        {
            get
            {
                // A new command is made on each read; it calls the model's Delete with no
                // confirmation here.
                return new DelegateCommand(
                    this.Model.Delete
                    );
            }
        }
    }
}
