/*
 * Person data source for the filter dialog with initialization state: IsInitializing and
 * IsInitilized flags plus a ServiceInitilized event, a DescriptionLoading event, synchronous
 * lookup by ID, and asynchronous sorting and name search.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Services.Interface
{
    public interface IPersonService
    {
        bool IsInitilized { get; }
        bool IsInitializing { get; }

        event EventHandler ServiceInitilized;
        event EventHandler<DescriptionLoadingArgs> DescriptionLoading;

        void Clear();
        void LoadAllPersons();
        IPerson GetPersonById(int id);
        Task<IList<int>> GetSortedPersonAll();
        /// <summary>
        /// Takes a caller-supplied ID list, whereas GetSortedPersonAll takes no input.
        /// </summary>
        Task<IList<int>> GetSortedPeopleList(IList<int> Ids);
        Task<int> GetNextSearchPerson(string searchName, int index);
        Task<int> GetPreviousSearchPerson(string searchName, int index);
        Task<int> GetFirstSearchPerson(string searchName);
    }
}
