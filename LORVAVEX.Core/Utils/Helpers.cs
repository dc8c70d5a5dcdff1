/*
 * Extension helpers that select an item in a WPF TreeView by searching its generated containers,
 * and that sort an IList in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace LORVAVEX.Core.Utils
{
    public static class Helpers
    {
        public static bool SetSelectedItem(this TreeView treeView, object item)
        {
            return SetSelected(treeView, item);
        }

        private static bool SetSelected(ItemsControl parent, object child)
        {
            if (parent == null || child == null)
                return false;

            // Null when the item is not a direct child of this control or its container has not
            // been generated yet.
            var treeViewItem = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;

            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                // The value of the assignment, true, is the result.
                return treeViewItem.IsSelected = true;
            }

            // Recurses into each child's container, and Any stops at the first true. Children
            // without a generated container come back null and return false, so items inside
            // collapsed or virtualized nodes are not reached.
            return parent.Items.Count > 0 &&
                (from object childItem
                 in parent.Items
                 let childControl = parent.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl
                 select SetSelected(childControl, child)).Any(result => result);
        }

        #region Sorting Collections

        /// <summary>
        /// ArrayList.Adapter wraps the list without copying it, so the sort reorders the original
        /// list; with no comparer, the elements must implement IComparable.
        /// </summary>
        public static void Sort(this IList collection, IComparer comparer = null)
        {
            if (comparer != null)
            {
                ArrayList.Adapter(collection).Sort(comparer);
            }
            else
            {
                ArrayList.Adapter(collection).Sort();
            }
        }

        public static void Sort<TObj, TKey>(this IList<TObj> collection, Func<TObj, TKey> key) where TKey : IComparable<TKey>, IEquatable<TKey>
        {
            ((IList)collection).Sort(new FunctionalComparer<TObj, TKey>(key));
        }

        #endregion // Sorting Collections
    }
}
