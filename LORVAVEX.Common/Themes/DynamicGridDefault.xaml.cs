/*
 * Code-behind for a resource dictionary that holds the DataGrid theme. When a grid defined in the
 * theme sees Ctrl+V, it runs the grid's own "PasteCommand" resource. It then marks the key as
 * handled so the grid's built-in paste does not run as well.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace LORVAVEX.Common.Themes
{
    public partial class DynamicGridDefault : ResourceDictionary
    {
        public DynamicGridDefault()
        {
            InitializeComponent();
        }

        private void PART_DataGrid_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The Control check is a bitmask test, so Ctrl+Shift+V and Ctrl+Alt+V also trigger the
            // paste.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.V)
            {
                var control = sender as DataGrid;
                if (control == null)
                    return;
                var command = control.Resources["PasteCommand"] as ICommand;

                if (command == null) return;
                // The command runs with a null parameter, so it must work out what to paste from
                // elsewhere, such as the clipboard.
                command.Execute(null);
                e.Handled = true;
            }

        }
    }
}
