/*
 * Code-behind for the table panel that forwards requests to add and remove measures to the
 * TablePanel set as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Core.Services;

namespace LORVAVEX.Panels.Other
{
    /// <summary>
    /// Interaction logic for TablePanelView.xaml
    /// </summary>
    public partial class TablePanelView : UserControl
    {
        public TablePanelView()
        {
            InitializeComponent();
            // Set after InitializeComponent, once the named control exists.
            SidebaredGraph = SidebarControl;

        }

        public Common.SidebaredGraphControl SidebaredGraph { get; set; }

        /// <summary>
        /// Its signature matches MeasureSelector.MeasureSelected. It throws if the DataContext is
        /// not a TablePanel.
        /// </summary>
        void OnMeasureSelected(object sender, IGroupMeasure selectedMeasure)
        {
            // notify the panel
            ((TablePanel)DataContext).AddMeasure(selectedMeasure);
        }

        void RemoveButtonClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the measure to remove; a Tag of any other type passes null
            // to RemoveMeasure.
            IGroupMeasure measure = ((Button)sender).Tag as IGroupMeasure;
            ((TablePanel)DataContext).RemoveMeasure(measure);
        }

    }

}
