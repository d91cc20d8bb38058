/*
 * Walks the WPF visual tree below an element and yields the elements of a given type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 可视树辅助
    /// </summary>
    public class TreeHelper
    {
        /// <summary>
        /// 找出 parent 下类型为 T 的子元素；directOnly 为 false 时包括所有后代
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(DependencyObject parent, bool directOnly) where T : DependencyObject
        {
            // The method is an iterator, so none of this runs until the caller starts enumerating.
            if (parent == null)
            {
                // A null parent yields an empty sequence, not an exception.
                yield break;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A match is yielded before its own descendants, giving depth-first order, and its
                // children are still searched.
                if (child is T)
                {
                    yield return (T)child;
                }
                if (!directOnly)
                {
                    // Each level adds a nested iterator, so deep trees cost one enumerator per
                    // level.
                    foreach (T descendant in FindChildren<T>(child, false))
                    {
                        yield return descendant;
                    }
                }
            }
        }
    }
}
