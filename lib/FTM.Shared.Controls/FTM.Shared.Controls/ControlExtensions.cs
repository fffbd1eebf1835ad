using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	public static class ControlExtensions
	{
		/// <summary>The font set on the control itself; null when it uses its parent's.</summary>
		public static Font GetOwnFont(this Control control)
		{
			if (control == null)
				return null;
			if (control.Parent == null)
				return control.Font;
			return ReferenceEquals(control.Font, control.Parent.Font) ? null : control.Font;
		}

		/// <summary>Makes the row at index the only selected and the focused row, and scrolls it into view.</summary>
		public static void SelectItemByIndex(this ListView list, int index)
		{
			list.SelectedIndices.Clear();
			ListViewItem item = list.Items[index];
			item.Selected = true;
			item.Focused = true;
			item.EnsureVisible();
		}
	}
}
