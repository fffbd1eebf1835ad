using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>
    /// Simple group header item to distinguish when its caption is clicked
    /// </summary>
    public class GroupHeaderItem : ListViewItem
    {
        /// <summary>
        /// Drawing checks for this type to paint header rows in the item's own colours.
        /// </summary>
        public GroupHeaderItem(string text) : base(text) { }
    }
}
