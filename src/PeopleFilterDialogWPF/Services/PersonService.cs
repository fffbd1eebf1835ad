/*
 * Loads every person once, in the background, into a sorted list, then serves ordered id lists,
 * filtered id lists, person lookups and name searches from it. LoadAllPersons must finish first.
 * Until its continuation sets the initialised flag and raises ServiceInitilized, the query methods
 * return null or 0. Progress text is reported through DescriptionLoading at each step, and Clear
 * cancels a pending load and disposes the held list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Services.Interface;
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Settings = FTM.Shared.Settings;
using Strings = FTM.Shared.GlobalStrings;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Services
{
    public class PersonService : IPersonService
    {
        private readonly PersonManager _personManager;
        /// <summary>
        /// Sorted list produced by LoadAllPersons; it stays null until the first load completes and
        /// is disposed by Clear.
        /// </summary>
        private Data.Sort.IFtmPersonSortedList _personSortedList;
        private Task _loadingTask;

        private CancellationTokenSource tokenSource;
        private CancellationToken cancellationToken;

        public PersonService(IDataService _dataManager)
        {
            _personManager = _dataManager.People;
            // There is one token source per service instance: Clear cancels it, and the load
            // continuation reads its token.
            tokenSource = new CancellationTokenSource();
            cancellationToken = tokenSource.Token;
        }

        public bool IsInitilized { get; private set; }
        public bool IsInitializing { get; private set; }

        /// <summary>
        /// Both events start with empty handlers, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler ServiceInitilized = (a, b) => { };
        public event EventHandler<DescriptionLoadingArgs> DescriptionLoading = (a, b) => { };
        public async void LoadAllPersons()
        {
            IsInitializing = true;
            // If any of the AKA, title or married-name options is on, the order is
            // FirstNameFirstH; with all three off, it is FirstNameFirst.
            Data.FtmPersonSortOrder sortBy = Settings.Default.NameOptionsUseAKA || Settings.Default.NameOptionsUseTitle || Settings.Default.NameOptionsUseMarriedName ? Data.FtmPersonSortOrder.FirstNameFirstH : Data.FtmPersonSortOrder.FirstNameFirst;
            OnLoadedState("Started loading the task from PersonManager");
            try
            {
                // The continuation gets CancellationToken.None, so it always runs and checks
                // cancellation itself. It is scheduled on the caller's synchronization context, so
                // the flags are set and ServiceInitilized is raised on that context.
                await _personManager.GetSortedBySortOrder(sortBy, Data.FtmSortDirection.Descending, PersonFormatInfo.Default)
                   .ContinueWith(r =>
                   {
                       // A load that finishes after Clear is disposed instead of stored, which
                       // leaves the service uninitialised.
                       if (cancellationToken.IsCancellationRequested)
                       {
                           r.Result.Dispose();
                           return;
                       }

                       _personSortedList = r.Result;
                       IsInitilized = true;
                       IsInitializing = false;
                       OnServiceInitilized();
                   }, CancellationToken.None,
                   TaskContinuationOptions.None,
                   TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (TaskCanceledException)
            {
                // A cancelled load ends the method quietly.
                return;
            }
        }
        public async Task<IList<int>> GetSortedPersonAll()
        {
            // Before initialisation, this returns null, not an empty list.
            if (!IsInitilized)
            {
                return null;
            }
            OnLoadedState("Started loading all persons...");
            return await GetSortedList();
        }
        public async Task<IList<int>> GetSortedPeopleList(IList<int> Ids)
        {
            if (!IsInitilized)
            {
                return null;
            }
            OnLoadedState("Apply filter");
            // The given ids are applied to the sorted list before its order is read back.
            await _personSortedList.SetFilteredIds(Ids);
            OnLoadedState("Started loading persons");
            return await GetSortedList();
        }

        public void Clear()
        {
            // The flag is cleared before disposing so that the guarded methods stop using the
            // list, and ?. covers a Clear that runs before any load has stored one.
            tokenSource.Cancel();
            IsInitilized = false;
            _personSortedList?.Dispose();
        }

        public IPerson GetPersonById(int id)
        {
            if (!IsInitilized) return null;

            return _personManager.Get(id);
        }
        public async Task<int> GetNextSearchPerson(string searchName, int index) 
        {
            if (!IsInitilized) return 0;

            // The search runs on a thread-pool thread; when the service is uninitialised, 0 is
            // returned above without searching.
            var index1 = await Task.Run(() => _personSortedList.FindNextIndexAmongName(searchName, index, false));
            return index1;
        }
        public async Task<int> GetPreviousSearchPerson(string searchName, int index)
        {
            if (!IsInitilized) return 0;
            var index1 = await Task.Run(() => _personSortedList.FindPrevIndexAmongName(searchName, index, false));
            return index1;
        }
        public async Task<int> GetFirstSearchPerson(string searchName)
        {
            if (!IsInitilized) return 0;
            var index1 = await Task.Run(() => _personSortedList.FindFirstIndexAmongName(searchName, false));
            return index1;
        }

        #region private

        /// <summary>
        /// Return sorted List
        /// </summary>
        /// <returns>IList of ints</returns>
        private async Task<IList<int>> GetSortedList()
        {
            if (!IsInitilized) return null;
            OnLoadedState("Reading data from source...");
            // Reading the ordered ids runs on a thread-pool thread, so the caller's thread is not
            // blocked.
            return await Task.Run(() => _personSortedList.GetOrderedIDs());
        }

        /// <summary>
        /// Event Handler
        /// </summary>
        private void OnServiceInitilized()
        {
            ServiceInitilized(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event Handler
        /// </summary>
        private void OnLoadedState(string dicripton)
        {
            DescriptionLoading(this, new DescriptionLoadingArgs(dicripton));
        }
        #endregion
    }
}
