/*
 * Code-behind for the prediction curve panel. It exposes the named sidebar graph control as
 * SidebaredGraph, lets a button mark every entry of the list held in its Tag as selected, and
 * shows or hides an axis scrollbar depending on whether the chart is zoomed in.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Visifire.Charts;

namespace LORVAVEX.Panels.Other
{
    /// <summary>
    /// Interaction logic for PredictionCurvePanelView.xaml
    /// </summary>
    public partial class PredictionCurvePanelView : UserControl
    {
        public PredictionCurvePanelView()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, because the named control is not created before
            // that call.
            SidebaredGraph = SidebaredGraphControl;
        }

        public Common.SidebaredGraphControl SidebaredGraph { get; set; }

        /// <summary>
        /// Selects every year or every curve of the list the button carries in its Tag.
        /// </summary>
        private void SelectAll_OnClick(object sender, RoutedEventArgs e)
        {
            // The Tag must hold an enumerable list; a null Tag makes the foreach throw.
            foreach (var item in (IEnumerable)((FrameworkElement)sender).Tag)
            {
                // Entries of other types are skipped, and selection is only ever set to true here,
                // never cleared.
                if (item is PredictionCurvePanel.YearSelection year) year.Selected = true;
                if (item is PredictionCurvePanel.CurveSelection curve) curve.Selected = true;
            }
        }

        private void Axis_OnZoom(object sender, AxisZoomEventArgs e)
        {
            Axis axis = sender as Axis;

            // Shows a scrollbar when the zoom range lies inside the axis range. For example, with
            // axis range 0..100 and zoom 20..60, 0 < 20, so the size becomes 10; zooming back to
            // 0..100 meets neither test, so it becomes 0. Values are converted to integers before
            // comparing.
            if (Convert.ToInt32(axis.ActualAxisMinimum) < Convert.ToInt32(e.MinValue) || Convert.ToInt32(axis.ActualAxisMaximum) > Convert.ToInt32(e.MaxValue))
                axis.ScrollBarSize = 10;
            else
                axis.ScrollBarSize = 0;
        }
    }
}
