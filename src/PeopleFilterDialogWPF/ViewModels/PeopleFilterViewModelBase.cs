using FTM.Shared.ViewModels;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    /// <summary>
    /// Common base class for all ViewModel.
    /// </summary>
    public abstract class PeopleFilterViewModelBase<T> : ViewModelBase
    {
        /// <summary>
        /// Reference model.
        /// </summary>
        public T Model 
        {
            get;
            private set;
        }

        public PeopleFilterViewModelBase(T model)
        {
            this.Model = model;
        }
    }
}
