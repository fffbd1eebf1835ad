/*
 * Supplies the link dialog's data. LoadPeople starts a sorted person load and records whether the
 * current sort puts last names first. LoadPlaces returns places ordered by name, and Cancel stops
 * the pending people continuation. LastPersonLinked reads the person the controller stored in root
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.Sort;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    public class MediaLinkToPersonPlaceDialogPresenter : Microsoft.Practices.SmartClient.Library.Presenter<IMediaLinkToPersonPlaceDialog>
    {
        /// <summary>
        /// Replaced on each LoadPeople call, so Cancel reaches only the most recent load.
        /// </summary>
        System.Threading.CancellationTokenSource _cancelSource;
        bool _isReverseNameUsed;

        public IPerson LastPersonLinked
        {
            get
            {
                return (IPerson)WorkItem.RootWorkItem.State["LastPersonLinked"];
            }
        }

        public Task<IFtmPersonSortedList> LoadPeople()
        {
            var pm = (FtmPersonManager)WorkItem.Services.Get<IDataService>().People;

            var sortTask = pm.GetSorted();
            var sortedOrder = pm.GetCurrentSortedOrder();
            // Set from the sort order at call time, before the sort finishes; both last-name-first
            // variants count as reversed.
            _isReverseNameUsed = sortedOrder.Item1 == FtmPersonSortOrder.LastNameFirst
                || sortedOrder.Item1 == FtmPersonSortOrder.LastNameFirstH;

            _cancelSource = new System.Threading.CancellationTokenSource();

            // A faulted or canceled sort yields null rather than an exception. Cancelling the
            // token before the continuation runs makes the returned task itself canceled.
            return sortTask.ContinueWith(t =>
            {
                IFtmPersonSortedList sorted = null;

                if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                {
                    sorted = t.Result;
                }
                
                return sorted;
            }, _cancelSource.Token);
        }

        /// <summary>
        /// The tree's places, sorted by name, for the place list.
        /// </summary>
        public async Task<List<IPlace>> LoadPlaces()
        {
            var dataService = WorkItem.Services.Get<IDataService>();
            // The casts throw InvalidCastException when the data service is not a DataManager.
            var sorted = await ((FTM.Data.NextDB.IDbManagersProvider)((DataManager)dataService).NextDB).DbPlaceManager.GetSortedByName(ascending: true);
            // Each ID is looked up one at a time, keeping the name order of the sorted list.
            return sorted.GetOrderedIDs().Select(id => dataService.Places.Get((PlaceID)id)).ToList();
        }

        public void Cancel()
        {
            // Null until LoadPeople has run, so calling Cancel first does nothing.
            if (_cancelSource != null)
            {
                _cancelSource.Cancel();
            }
        }

        public bool IsReverseNameUsed
        {
            get
            {
                return _isReverseNameUsed;
            }
        }
    }
}
