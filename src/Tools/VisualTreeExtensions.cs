using System.Collections.Generic;
using System.Windows;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;

namespace FTM.UI.Common.Tools
{
	/// <summary>The visual tree searches of UITreeSearches, called on the element.</summary>
	public static class VisualTreeExtensions
	{
		/// <summary>The nearest ancestor of type T, or null.</summary>
		public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
		{
			return UITreeSearches.FindVisualParent<T>(child);
		}

		/// <summary>The descendants of type T, depth first.</summary>
		public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
		{
			return UITreeSearches.FindVisualChildren<T>(parent);
		}
	}
}
