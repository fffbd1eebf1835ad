/*
 * Supplies the place dialog with the IDs of all places sorted by name ascending, and turns single
 * IDs back into places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.NextDB.Sort;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common {
    public class FindPlaceDialogPresenter : Presenter<IFindPlaceDialog> {
        private IDataService _dataManager;
        private List<PlaceID> _placeList; //each element is the ID of a place

        [ServiceDependency]
        public IDataService DataService {
            set { _dataManager = value; }
        }

        /// <summary>
        /// The sorted ID list is loaded once and cached, yet every call still pushes it to the view
        /// through RefreshPlaceList before returning it. A failed load is written to the console
        /// and replaced by an empty list, which leaves the dialog's OK disabled.
        /// </summary>
        public async Task<List<PlaceID>> GetPlaceList() {
            if (_placeList == null) {
                try {
                    Task<ISortedList<FTM.Data.DB.IDbPlace>> placeListTask = ((FTM.Data.NextDB.IDbManagersProvider)((DataManager)(object)_dataManager).NextDB).DbPlaceManager
                                                                                                                               .GetSortedByName(ascending: true);
                    await placeListTask;
                    _placeList = placeListTask.Result
                                              .GetOrderedIDs().ToList().ConvertAll((int id) => { return (PlaceID)id; });
                } catch (Exception e) {
                    Console.WriteLine(e);
                    _placeList = new List<PlaceID>();
                }
            }
            View.RefreshPlaceList(_placeList);

            return _placeList;
        }

        internal IPlace GetPlace(PlaceID placeID) {
            // Looks up one place through the data service's place manager; the dialog calls this
            // for each row it shows and each row it searches.
            IPlace p = ((MyFamily.Shared.Manager2<PlaceID, IPlace, MyFamily.Shared.Place>)_dataManager.Places).Get(placeID);
            return p;
        }
    }
}
