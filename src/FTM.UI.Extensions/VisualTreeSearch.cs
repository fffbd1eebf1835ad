using System.Linq;
using System.Windows;
using System.Windows.Media;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;

namespace FTM.UI.Extensions
{
	/// <summary>Searches of the WPF element tree from an element.</summary>
	public static class VisualTreeSearch
	{
		/// <summary>The nearest ancestor of the type, through the visual tree and, where an element
		/// has no visual parent (a popup's content), the logical tree; null when there is none.</summary>
		public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
		{
			DependencyObject parent = Parent(child);
			while (parent != null && !(parent is T))
				parent = Parent(parent);
			return parent as T;
		}

		/// <summary>The first descendant of the type, depth first in child order; null when there is none.</summary>
		public static T FirstChildOfType<T>(this DependencyObject parent) where T : DependencyObject
			=> parent == null ? null : UITreeSearches.FindVisualChildren<T>(parent).FirstOrDefault();

		private static DependencyObject Parent(DependencyObject element)
		{
			if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
			{
				DependencyObject visualParent = VisualTreeHelper.GetParent(element);
				if (visualParent != null)
					return visualParent;
			}
			return LogicalTreeHelper.GetParent(element);
		}
	}
}
