using System.Windows.Input;

namespace FTM.Shared.Controls.WPFCommands
{
	/// <summary>
	/// Commands of item lists that show a tree: expand or collapse every row.
	/// </summary>
	public static class ItemsCommands
	{
		public static readonly RoutedUICommand ExpandAll = new RoutedUICommand("Expand All", "ExpandAll", typeof(ItemsCommands));

		public static readonly RoutedUICommand CollapseAll = new RoutedUICommand("Collapse All", "CollapseAll", typeof(ItemsCommands));
	}
}
