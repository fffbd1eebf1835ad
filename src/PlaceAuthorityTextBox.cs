using System.ComponentModel;
using MyFamily.Shared;

namespace FTM.UI.Common
{
    /// <summary>
    /// The place entry box of the multi-place list: a place name box whose suggestions are the
    /// catalogue's places. IncludePlacesInFile tells whether the tree's own places are offered too;
    /// the multi-place list takes catalogue places alone.
    /// </summary>
    [ToolboxItem(false)]
    public class PlaceAuthorityTextBox : PlaceNameWithIconControl
    {
        public PlaceAuthorityTextBox()
        {
            this.PlaceTextBox.EntryList = new PlaceAuthority().FindPlaces(string.Empty);
        }

        public bool IncludePlacesInFile { get; set; }
    }
}
