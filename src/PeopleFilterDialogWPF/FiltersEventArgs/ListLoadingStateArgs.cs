/*
 * Extends DescriptionLoadingArgs with the LoadingLists value a loading state refers to.
 * LoadingList is LoadingLists.None when the caller leaves it out.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;

namespace FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs
{
    public class ListLoadingStateArgs : DescriptionLoadingArgs
    {
        public LoadingLists LoadingList { get; private set; }

        public ListLoadingStateArgs(string description,
            LoadingLists loadingList = LoadingLists.None) : base(description)
        {
            LoadingList = loadingList;
        }
    }
}
