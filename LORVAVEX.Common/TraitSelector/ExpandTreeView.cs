/*
 * Extension methods that expand a TreeView fully, or find an item in it, expand the path down to
 * it and select it. WPF creates TreeViewItem containers for child items only after their parent is
 * expanded. So both methods set IsExpanded and, when the child containers are not ready yet, wait
 * for the generator's StatusChanged event before going deeper. Because of that wait, the work can
 * finish after the call returns. Items whose container does not exist are skipped.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LORVAVEX.Common.TraitSelector
{
    public static class ExpandTreeView
    {
        public static void ExpandAll(this TreeView treeView)
        {
            ExpandSubContainers(treeView);
        }

        private static void ExpandSubContainers(ItemsControl parentContainer)
        {
            foreach (var item in parentContainer.Items)
            {
                // ContainerFromItem gives null for an item without a generated container, and such
                // an item is skipped along with its subtree.
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    currentContainer.IsExpanded = true;
                    if (currentContainer.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        // The handler removes itself once the containers are generated, so it runs
                        // the recursion only once per container.
                        eh = new EventHandler(delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                            {
                                ExpandSubContainers(currentContainer);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        });
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        ExpandSubContainers(currentContainer);
                    }
                }
            }
        }

        public static void SelectItem(this TreeView treeView, object item)
        {
            ExpandAndSelectItem(treeView, item);
        }

        /// <summary>
        /// First this checks the direct children for a match, then it searches each child's
        /// subtree. It returns true only when the match was found synchronously.
        /// </summary>
        private static bool ExpandAndSelectItem(ItemsControl parentContainer, object itemToSelect)
        {
            // check for existence of item in the current parentContainer
            foreach (var item in parentContainer.Items)
            {
                var container = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                // Matching uses item.Equals, so items that override Equals match by value.
                if (item.Equals(itemToSelect) && container != null)
                {
                    container.IsSelected = true;
                    container.BringIntoView();
                    container.Focus();
                    return true;
                }
            }

            // recursively call this method for each child container
            foreach (var item in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    var prevState = currentContainer.IsExpanded;
                    currentContainer.IsExpanded = true;
                    // When the children are not ready, the loop moves on to the next sibling
                    // without waiting. Several branches can then be expanded and searched later.
                    if (currentContainer.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                            {
                                if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                                {
                                    // A deferred search that fails collapses the branch, whatever
                                    // state it was in before.
                                    currentContainer.IsExpanded = false;
                                }
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                        {
                            // A synchronous search that fails restores the branch's earlier
                            // expanded state.
                            currentContainer.IsExpanded = prevState;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }

            // False can also mean the search is still pending in deferred handlers.
            return false;
        }
    }
}
