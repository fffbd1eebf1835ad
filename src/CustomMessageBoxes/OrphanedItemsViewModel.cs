/*
 * A view model with no logic of its own. Each count and flag is stored and read through
 * ViewModelBase's Get and Set. Nothing in the class links a count to its flag or one flag to
 * another, so whatever builds the box sets the counts and decides how to act on the flags.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    using FTM.Shared.Services.MessageBoxService;
    using FTM.Shared.ViewModels;

    /// <summary>
    /// Footer of the delete-person box: the counts of the person's source citations, sources,
    /// media and tasks, and whether each is to be deleted with the person.
    /// </summary>
    public class OrphanedItemsViewModel : ViewModelBase, IMessageBoxContentViewModel
    {
        public int CitationsCount
        {
            get { return this.Get<int>(); }
            set { this.Set(value); }
        }

        /// <summary>
        /// This is the count of sources, paired with IsCheckedSources.
        /// </summary>
        public int MasterSourcesCount
        {
            get { return this.Get<int>(); }
            set { this.Set(value); }
        }

        public int MediaCount
        {
            get { return this.Get<int>(); }
            set { this.Set(value); }
        }

        public int TaskCount
        {
            get { return this.Get<int>(); }
            set { this.Set(value); }
        }

        public bool IsCheckedSourceCitations
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public bool IsCheckedSources
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public bool IsCheckedMedia
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        /// <summary>
        /// This flag is kept apart from IsCheckedMedia; nothing here requires IsCheckedMedia to be
        /// set for it to be true.
        /// </summary>
        public bool IsCheckedMediaToRecycleBin
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public bool IsCheckedTasks
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }
    }
}
