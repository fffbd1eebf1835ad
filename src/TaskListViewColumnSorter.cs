using MyFamily.Shared.Interfaces;
using System.Collections;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>
    /// Orders ListView items whose Tag holds an ITask by the chosen column and direction.
    /// </summary>
    public class TaskListViewColumnSorter : IComparer
    {
        public int Column { get; set; }
        public SortOrder Order { get; set; }

        public TaskListViewColumnSorter()
        {
            Column = 0;
            Order = SortOrder.None;
        }

        public int Compare(object x, object y)
        {
            // Null items compare as equal, and so do items whose Tag is not an ITask.
            if (x == null || y == null)
            {
                return 0;
            }

            int compareResult = 0;
            ITask taskX = (x as ListViewItem).Tag as ITask;
            ITask taskY = (y as ListViewItem).Tag as ITask;

            if (taskX == null || taskY == null)
            {
                return 0;
            }

            SortOrder order = Order;
            switch (Column)
            {
                case 0:
                    compareResult = taskX.IsComplete.CompareTo(taskY.IsComplete);
                    break;

                case 1:
                    compareResult = taskX.Text.CompareTo(taskY.Text);
                    break;

                case 2:
                    // Column 2 sorts on the shown categories of sub-item 2.
                    string subX = (x as ListViewItem).SubItems[2].Text;
                    string subY = (y as ListViewItem).SubItems[2].Text;
                    compareResult = subX.CompareTo(subY);
                    break;

                case 3:
                    // Tasks without a due date come after those with one.
                    compareResult = taskX.DueDate.HasValue ? (taskY.DueDate.HasValue ? taskX.DueDate.Value.CompareTo(taskY.DueDate.Value) : -1) : (taskY.DueDate.HasValue ? 1 : 0);
                    break;

                case 4:
                    compareResult = taskX.CreateDate.CompareTo(taskY.CreateDate);
                    break;

                default:
                    break;
            }

            // Ties fall through completion, then priority, then text. The completion and text steps
            // are skipped for their own columns (priority too for the text column), and any step
            // taken forces ascending, so tie-breaks never follow the column's direction.
            if (compareResult == 0 && Column != 0)
            {
                compareResult = taskX.IsComplete.CompareTo(taskY.IsComplete);
                order = SortOrder.Ascending;  // don't change order
            }

            if (compareResult == 0 && Column != 1)
            {
                compareResult = taskX.Priority.CompareTo(taskY.Priority);
                order = SortOrder.Ascending;  // don't change order
            }

            if (compareResult == 0 && Column != 1)
            {
                compareResult = taskX.Text.CompareTo(taskY.Text);
                order = SortOrder.Ascending;  // don't change order
            }

            // Only Descending negates. None and Ascending keep the result as it is.
            compareResult *= order == SortOrder.Descending ? -1 : 1;

            return compareResult;
        }
    }
}
