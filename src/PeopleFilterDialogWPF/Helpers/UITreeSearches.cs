/*
 * Static helpers that walk the WPF visual tree through VisualTreeHelper. FindVisualParent climbs
 * to the nearest ancestor of a given type. FindChild runs a depth-first search for the first
 * descendant of an exact type and an optional name. FindVisualChildren lazily yields every
 * descendant of a type. None of them tests the starting element itself.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    public static class UITreeSearches
    {
        /// <summary>
        /// Climbs one parent at a time by recursion. The argument itself is never tested, so an
        /// element that is already a T returns its nearest T ancestor instead. The method returns
        /// null once the root is passed.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item  
            var parentObject = VisualTreeHelper.GetParent(child);
            //we've reached the end of the tree  
            if (parentObject == null) return null;
            //check if the parent matches the type we're looking for  
            if (parentObject is T parent)
                return parent;
            //use recursion to proceed with next level  
            return FindVisualParent<T>(parentObject);
        }

        /// <summary>
        /// Searches depth-first in child order. The type test is exact, so an instance of a
        /// subclass of childType is not a match and is searched into instead. When the name is null
        /// or empty, the first element of that exact type wins. A null reference returns null.
        /// </summary>
        public static DependencyObject FindChild(this DependencyObject reference, string childName, System.Type childType)
        {
            DependencyObject child = null;
            if (reference != null)
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount(reference);
                for (int i = 0; i < childrenCount; i++)
                {
                    DependencyObject cd = VisualTreeHelper.GetChild(reference, i);

                    if (cd.GetType() != childType)
                    {
                        // Elements of a different type are searched into; a match by type whose
                        // name differs is searched into by the branch below.
                        child = FindChild(cd, childName, childType);
                        if (child != null)
                        {
                            break;
                        }
                    }
                    else if (!string.IsNullOrEmpty(childName))
                    {
                        if (cd is FrameworkElement fe && (fe.Name == childName))
                        {
                            child = cd;
                            break;
                        }
                        // A same-typed element with a different name may still contain the named
                        // one, so the search goes on below it.
                        child = FindChild(cd, childName, childType);
                        if (child != null)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // With no name to compare, the first element of the exact type is the
                        // result, and its descendants are not searched.
                        child = cd;
                        break;
                    }
                }
            }
            return child;
        }


        /// <summary>
        /// Yields in pre-order: each child comes before its own descendants. The search keeps going
        /// below a match, so nested matches are all returned. Nothing is walked until the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                    yield return (T)child;
                foreach (var childOfChild in FindVisualChildren<T>(child))
                    yield return childOfChild;
            }
        }
    }
}
