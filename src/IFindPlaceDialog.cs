using System.Collections.Generic;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common {
    /// <summary>The find place view as its presenter holds it.</summary>
    public interface IFindPlaceDialog {
        /// <summary>Shows the places, their IDs sorted by name.</summary>
        void RefreshPlaceList(List<PlaceID> PlaceList);
    }
}
