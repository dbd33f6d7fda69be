/*
 * Extension methods that search WPF element trees for elements of a given FrameworkElement type,
 * optionally matched by name. The parent finders climb upward one parent at a time, and the tree
 * finders walk downward breadth-first from the starting object. Each search has a visual-tree form
 * (VisualTreeHelper) and a logical-tree form (LogicalTreeHelper). Name matches ignore case, and a
 * miss returns null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WindowsPartitionManager.Helper
{
    public static class ElementExtensions
    {
        /// <summary>
        /// Climbs parent by parent and returns the nearest ancestor of type T. The starting object
        /// itself is never tested, even if it is a T. The result is null if the object is not a
        /// DependencyObject or if no ancestor matches.
        /// </summary>
        public static T FindVisualParent<T>(this object obj) where T : FrameworkElement
        {
            var dependencyObject = obj as DependencyObject;
            while (dependencyObject != null)
            {
                // The parent is fetched before the type test, which is why the search begins at
                // the parent. The loop ends once the root's parent comes back null.
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                if (dependencyObject is T)
                {
                    return (T)dependencyObject;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the nearest ancestor of type T whose Name equals the given name, ignoring case.
        /// Ancestors with a null Name are skipped, and a null name argument never matches, so the
        /// result is then null.
        /// </summary>
        public static T FindVisualParent<T>(this object obj, string name) where T : FrameworkElement
        {
            var dependencyObject = obj as DependencyObject;
            while (dependencyObject != null)
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                var frameworkElement = dependencyObject as T;
                if (frameworkElement != null && frameworkElement.Name != null && frameworkElement.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return frameworkElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every T in the subtree, the starting object included, in breadth-first order.
        /// For a Grid holding a Border that holds a Button, the list for FrameworkElement is Grid,
        /// Border, Button.
        /// </summary>
        public static List<T> FindVisualTree<T>(this object obj) where T : FrameworkElement
        {
            var result = new List<T>();
            var queue = new Queue<object>();
            queue.Enqueue(obj);
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                // Anything that is not a DependencyObject cannot be passed to VisualTreeHelper, so
                // it is skipped; this covers the starting object too.
                if (item is DependencyObject == false)
                {
                    continue;
                }
                var dependencyObject = item as T;
                if (dependencyObject != null)
                {
                    result.Add(dependencyObject);
                }
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(item as DependencyObject); ++i)
                {
                    queue.Enqueue(VisualTreeHelper.GetChild(item as DependencyObject, i));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first T in breadth-first order whose name matches, so the shallowest match
        /// wins. The starting object is tested first.
        /// </summary>
        public static T FindVisualTree<T>(this object obj, string name) where T : FrameworkElement
        {
            T result = null;
            var queue = new Queue<object>();
            queue.Enqueue(obj);
            while (queue.Count > 0)
            {
                var dependencyObject = queue.Dequeue();
                if (dependencyObject is DependencyObject == false)
                {
                    continue;
                }
                var frameworkElement = dependencyObject as T;
                if (frameworkElement != null && frameworkElement.Name != null && frameworkElement.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return frameworkElement;
                }
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject as DependencyObject); ++i)
                {
                    queue.Enqueue(VisualTreeHelper.GetChild(dependencyObject as DependencyObject, i));
                }
            }
            // Reached only when nothing matched, so result still holds null.
            return result;
        }

        /// <summary>
        /// Works like FindVisualParent but follows logical parents, which can differ from visual
        /// ones, for example inside templates.
        /// </summary>
        public static T FindLogicalParent<T>(this object obj) where T : FrameworkElement
        {
            var dependencyObject = obj as DependencyObject;
            while (dependencyObject != null)
            {
                dependencyObject = LogicalTreeHelper.GetParent(dependencyObject);
                if (dependencyObject is T)
                {
                    return (T)dependencyObject;
                }
            }
            return null;
        }
        /// <summary>
        /// Breadth-first collection over logical children, the starting object included.
        /// </summary>
        public static List<T> FindLogicalTree<T>(this object obj) where T : FrameworkElement
        {
            var result = new List<T>();
            var queue = new Queue<object>();
            queue.Enqueue(obj);
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                // Logical children can be plain data such as strings. This check keeps them out of
                // LogicalTreeHelper.GetChildren, which needs a DependencyObject.
                if (item is DependencyObject == false)
                {
                    continue;
                }
                var dependencyObject = item as T;
                if (dependencyObject != null)
                {
                    result.Add(dependencyObject);
                }

                foreach (var child in LogicalTreeHelper.GetChildren(item as DependencyObject))
                {
                    queue.Enqueue(child);
                }
            }
            return result;
        }

        /// <summary>
        /// Logical-tree form of the named search. It returns the shallowest case-insensitive match,
        /// or null when no element matches.
        /// </summary>
        public static T FindLogicalTree<T>(this object obj, string name) where T : FrameworkElement
        {
            T result = null;
            var queue = new Queue<object>();
            queue.Enqueue(obj);
            while (queue.Count > 0)
            {
                var dependencyObject = queue.Dequeue();
                if (dependencyObject is DependencyObject == false)
                {
                    continue;
                }
                var frameworkElement = dependencyObject as T;
                if (frameworkElement != null && frameworkElement.Name != null && frameworkElement.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return frameworkElement;
                }
                foreach (var child in LogicalTreeHelper.GetChildren(dependencyObject as DependencyObject))
                {
                    queue.Enqueue(child);
                }
            }
            return result;
        }
    }
}
