/*
 * Contract for the people-filter dialog model: InitFilterAndLoadData takes a filter name, per-ID
 * and bulk include, exclude, ancestor and descendant methods change the filter, and four events
 * report list resets and description loading to the UI.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface
{
    public interface IPeopleFilterModel
    {
        UIElement View { get; set; }

        event EventHandler<PersonsListArgs> ResetFilteredPersonList;
        event EventHandler<FilterListArgs> ResetFiltersList;
        event EventHandler<PersonsListArgs> ResetPersonsList;
        event EventHandler<ListLoadingStateArgs> DescriprionLoading;

        void InitFilterAndLoadData(string filterName);
        void Cancel(bool all);
        void Apply();
        void Help();
        void Include(int id);
        void FilterIn();
        void Descendants(int id);
        void IncludeAll();
        void Ancestors(int id);
        void Exclude(int id);
        void ExcludeAll();
        void FilterOut();
        IPersonModel GetNewPersonModel(int personID);

        string RootFilterName { get; set; }
        /// <summary>
        /// The three search methods are asynchronous; each takes the search text, and the previous
        /// and next methods also take the current index to search from.
        /// </summary>
        Task<int> GetPreviousItem(string searchName, int index);
        Task<int> GetNextItem(string searchName, int index);
        Task<int> GetFirstItem(string searchName);
    }
}
