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

		/// <summary>Makes the row the list's one selected and focused row, scrolled into view.</summary>
		public static void SelectItemByIndex(this ListView list, int index)
		{
			if (index < 0 || index >= (list.VirtualMode ? list.VirtualListSize : list.Items.Count))
				return;
			list.SelectedIndices.Clear();
			list.SelectedIndices.Add(index);
			list.Items[index].Focused = true;
			list.EnsureVisible(index);
		}
	}
}
