using System.Windows;
using System.Windows.Media;

namespace NotificationViewer.Views
{
    internal class VisualTreeInspector
    {
        public static T? FindDescendant<T>(DependencyObject obj, string name) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T tChild && (child as FrameworkElement)?.Name == name)
                {
                    return (T)child;
                }

                // Then recursively drill down the tree.
                T? childItem = FindDescendant<T>(child, name);
                if (childItem != null)
                {
                    return childItem;
                }
            }

            // No luck.
            return null;
        }

        /// <summary>
        /// Finds the closest ancestor of the given DependencyObject that is of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of the ancestor to find.</typeparam>
        /// <param name="dependencyObject">The DependencyObject whose ancestor is to be searched.</param>
        /// <returns>The closest ancestor of the specified type, or null if not found.</returns>
        public static T? FindAncestor<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject == null)
            {
                return null;
            }

            DependencyObject? parent = VisualTreeHelper.GetParent(dependencyObject);

            if (parent == null)
            {
                return null;
            }

            if (parent is T typedParent)
            {
                return typedParent;
            }

            return FindAncestor<T>(parent);
        }
    }
}
