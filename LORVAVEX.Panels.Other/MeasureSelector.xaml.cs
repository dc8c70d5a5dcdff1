/*
 * Code-behind for a control whose add button opens a drop-down menu of measures. ShowMenu opens
 * that menu under the button, and a click inside the menu is turned into a MeasureSelected event
 * that carries the chosen item's measure.
 */
using System.Windows;
using System.Windows.Controls;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Panels.Other
{
    // xaml backside class
    public partial class MeasureSelector : UserControl
    {
        public MeasureSelector()
        {
            InitializeComponent();
        }

        void ShowMenu(object sender, RoutedEventArgs e)
        {
            // Placement and target are set before IsOpen so the menu opens anchored below
            // addButton.
            measureMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            measureMenu.PlacementTarget = addButton;
            measureMenu.IsOpen = true;
        }

        public event MeasureSelectedHandler MeasureSelected;

        // A click on a measure item (not on a category) raises MeasureSelected with its measure.
        void MeasureClick(object sender, RoutedEventArgs e)
        {
            // Reads the DataContext of OriginalSource rather than sender, so a click on any
            // element inside an item resolves to that item's data; a category or other context
            // gives null and raises nothing.
            var selection = ((FrameworkElement)e.OriginalSource).DataContext as MeasureSelection;
            if (selection != null && MeasureSelected != null)
                MeasureSelected(this, selection.Measure);
        }
    }

}
