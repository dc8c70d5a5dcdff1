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
            // Placement and target are set before opening, so the menu drops below the Add link.
            measureMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            measureMenu.PlacementTarget = addButton;
            measureMenu.IsOpen = true;
        }
    }

}
