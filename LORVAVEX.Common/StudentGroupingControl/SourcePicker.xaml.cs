/*
 * Code-behind for a window whose tree view Projekty has its own multi-selection. A left click
 * toggles the IsChecked flag of the node's ICheck header and paints the node with the system
 * highlight brush, and Ctrl keeps earlier choices. A double click checks a single node and runs
 * the apply-window command. The two lists record what clicks have highlighted and checked, so that
 * ClearAllSelection can undo it. The view model may veto closing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Keyboard = System.Windows.Input.Keyboard;

namespace LORVAVEX.Common.StudentGroupingControl
{
    public partial class SourcePicker
    {
        /// <summary>
        /// Headers checked by single clicks; ClearAllSelection unchecks those that are still
        /// checked.
        /// </summary>
        private readonly List<ICheck> _checks = new List<ICheck>();
        /// <summary>
        /// Nodes given the highlight background, kept so it can be reset to transparent.
        /// </summary>
        private readonly List<TreeViewItem> _selectedNodes = new List<TreeViewItem>();

        public SourcePicker()
        {
            InitializeComponent();
            Icon = Application.Current.MainWindow.Icon;
        }

        public SourcePickerViewModel ViewModel
        {
            // The DataContext must be a SourcePickerViewModel, or the cast throws.
            get { return (SourcePickerViewModel)DataContext; }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // When the view model refuses, closing is cancelled and Close is not called.
            if (!ViewModel.CanClose())
            {
                e.Cancel = true;
                return;
            }

            ViewModel.Close();
        }

        private void TreeViewItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var treeView = Projekty;
            // Hit-tests at the mouse position instead of using sender, then walks up to the
            // TreeViewItem under it.
            var source = treeView.InputHitTest(e.GetPosition(treeView));

            //indicate misses
            if (source is Path)
            {
                treeView.Focus();
                return;
            }

            //get true source
            while (!(source is TreeView) && !(source is TreeViewItem) && (source is FrameworkElement))
            {
                var element = (FrameworkElement)source;

                // Stopping at a ToggleButton leaves source on it, so the check below returns
                // without handling the event and expander clicks are left alone.
                if (element is System.Windows.Controls.Primitives.ToggleButton)
                {
                    break;
                }

                source = (element.Parent ?? element.TemplatedParent) as IInputElement;
            }

            if (!(source is TreeViewItem))
            {
                return;
            }

            //if event was over the name, check it
            source.Focus();

            // Only the left Ctrl key adds to the selection.
            var ctrl = Keyboard.IsKeyDown(Key.LeftCtrl);

            if (!ctrl)
            {
                ClearAllSelection();
            }

            var node = source as TreeViewItem;

            var nodeViewModel = node.Header as ICheck;

            if (nodeViewModel == null)
            {
                return;
            }

            // Without Ctrl, ClearAllSelection has just unchecked the node, so clicking a node that
            // is already chosen keeps it chosen. With Ctrl, the same click removes it.
            nodeViewModel.IsChecked = !nodeViewModel.IsChecked;

            if (nodeViewModel.IsChecked)
            {

                node.Background = (Brush)Projekty.Resources[SystemColors.HighlightBrushKey];
                _selectedNodes.Add(node);
                _checks.Add(nodeViewModel);
            }
            else
            {
                node.Background = Brushes.Transparent;
                _selectedNodes.Remove(node);
                _checks.Remove(nodeViewModel);
                // Clearing IsSelected and refocusing the tree removes the TreeView's own selection
                // from the node.
                node.IsSelected = false;
                Projekty.Focus();
            }

            
            // Marking the event handled keeps the TreeView from processing the click itself.
            e.Handled = true;
        }

        private void TreeViewItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var treeView = Projekty;
            var source = treeView.InputHitTest(e.GetPosition(treeView));

            //indicate misses
            if (source is Path)
            {
                return;
            }

            //get true source
            while (!(source is TreeView) && !(source is TreeViewItem) && (source is FrameworkElement))
            {
                var element = (FrameworkElement)source;

                if (element is System.Windows.Controls.Primitives.ToggleButton)
                {
                    break;
                }

                source = (element.Parent ?? element.TemplatedParent) as IInputElement;
            }

            if (!(source is TreeViewItem))
            {
                return;
            }

            // A double click replaces any existing selection.
            ClearAllSelection();

            //if event was over the name, check it
            source.Focus();

            var node = source as TreeViewItem;

            var nodeViewModel = node.Header as ICheck;

            if (nodeViewModel == null)
            {
                return;
            }

            // The node is checked without being highlighted or tracked. The apply command then
            // runs with this window as its parameter.
            nodeViewModel.IsChecked = true;
            LORVAVEX.Core.Commands.ApplicationCommands.ApplyWindowCommand.Execute(this);
        }

        private void ClearAllSelection()
        {
            foreach (var selectedNode in _selectedNodes)
            {
                selectedNode.Background = Brushes.Transparent;
            }

            _selectedNodes.Clear();

            foreach (var checkBox in _checks.Where(check => check.IsChecked))
            {
                checkBox.IsChecked = false;
            }
        }
    }
}
