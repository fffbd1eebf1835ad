/*
 * Sorts ListView items by the web link held in each item's Tag, comparing its name or URL as
 * Column selects and negating the result for descending order.
 */
using System.Collections;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;


namespace FTM.UI.Common
{
    public class WebLinksListViewColumnSorter : IComparer
    {
        public int Column { get; set; }
        public SortOrder Order { get; set; }

        public WebLinksListViewColumnSorter()
        {
            Column = 0;
            Order = SortOrder.None;
        }

        public int Compare(object x, object y)
        {
            if (x == null || y == null) return 0;

            var objX = ((ListViewItem)x).Tag as IWebLink;
            var objY = ((ListViewItem)y).Tag as IWebLink;

            // Items with a null or non-IWebLink Tag compare as equal to everything.
            if (objX == null || objY == null)
                return 0; 

            var order = Order;
            var result = 0;
            switch (Column)
            {
                case 0:
                    result = string.Compare(objX.Name, objY.Name);
                    break;

                case 1:
                    result = string.Compare(objX.URL, objY.URL);
                    break;
            }
            // None sorts like Ascending; a Column other than 0 or 1 leaves every pair equal.
            result *= (order == SortOrder.Descending) ? -1 : 1;

            return result;
        }
    }
}
