using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFTools.DragDrop
{
	public delegate void DropToSameListEventHandler(object sender, DropToSameListEventArgs e);

	/// <summary>An item of a list dropped onto the same list: its index before, the index it was dropped at, and the item (OriginalSource).</summary>
	public class DropToSameListEventArgs : RoutedEventArgs
	{
		public DropToSameListEventArgs(RoutedEvent routedEvent, object item, int fromIndex, int toIndex)
			: base(routedEvent, item)
		{
			FromIndex = fromIndex;
			ToIndex = toIndex;
		}

		public int FromIndex { get; }
		public int ToIndex { get; }
	}

	/// <summary>
	/// Lets the items of a list box be dragged to another place in the same list. A handler of
	/// DropToSameList turns the dragging on; the handler is told where an item was dropped (the
	/// index of the item under the pointer, or the item count below the last one).
	/// </summary>
	public static class ItemDropForSameListBehavior
	{
		private const string DataFormat = "FTM.Shared.Controls.WPFTools.DragDrop.ListItem";

		public static readonly RoutedEvent DropToSameListEvent = EventManager.RegisterRoutedEvent(
			"DropToSameList", RoutingStrategy.Bubble, typeof(DropToSameListEventHandler), typeof(ItemDropForSameListBehavior));

		private static readonly DependencyProperty DragStartProperty = DependencyProperty.RegisterAttached(
			"DragStart", typeof(Point?), typeof(ItemDropForSameListBehavior));

		public static void AddDropToSameListHandler(DependencyObject d, DropToSameListEventHandler handler)
		{
			if (!(d is ListBox list))
				return;
			list.AddHandler(DropToSameListEvent, handler);
			list.AllowDrop = true;
			list.PreviewMouseLeftButtonDown += (s, e) => list.SetValue(DragStartProperty, e.GetPosition(list));
			list.PreviewMouseMove += List_PreviewMouseMove;
			list.Drop += List_Drop;
		}

		public static void RemoveDropToSameListHandler(DependencyObject d, DropToSameListEventHandler handler)
		{
			(d as UIElement)?.RemoveHandler(DropToSameListEvent, handler);
		}

		private static void List_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			ListBox list = (ListBox)sender;
			Point? start = (Point?)list.GetValue(DragStartProperty);
			if (e.LeftButton != MouseButtonState.Pressed || start == null)
				return;
			Vector moved = e.GetPosition(list) - start.Value;
			if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
				return;
			list.ClearValue(DragStartProperty);
			object item = ItemAt(list, start.Value);
			if (item != null)
				System.Windows.DragDrop.DoDragDrop(list, new DataObject(DataFormat, item), DragDropEffects.Move);
		}

		private static void List_Drop(object sender, DragEventArgs e)
		{
			ListBox list = (ListBox)sender;
			if (!e.Data.GetDataPresent(DataFormat))
				return;
			object item = e.Data.GetData(DataFormat);
			int fromIndex = list.Items.IndexOf(item);
			if (fromIndex < 0)
				return;
			object target = ItemAt(list, e.GetPosition(list));
			int toIndex = target == null ? list.Items.Count : list.Items.IndexOf(target);
			list.RaiseEvent(new DropToSameListEventArgs(DropToSameListEvent, item, fromIndex, toIndex));
			e.Handled = true;
		}

		private static object ItemAt(ListBox list, Point point)
		{
			DependencyObject hit = list.InputHitTest(point) as DependencyObject;
			while (hit != null && !(hit is ListBoxItem))
				hit = VisualTreeHelper.GetParent(hit);
			return hit == null ? null : list.ItemContainerGenerator.ItemFromContainer(hit);
		}
	}
}
