/*
 * Chart panel code-behind that exposes its sidebared graph control and shows an axis scroll bar
 * only while zoomed in.
 */
using System;
using System.Windows.Controls;
using Visifire.Charts;

namespace LORVAVEX.Common.Graph.ConfidenceIntervalGraph
{
    public partial class ConfidenceIntervalPanelView : UserControl
    {
        public SidebaredGraphControl SidebaredGraph { get; set; }

        public ConfidenceIntervalPanelView()
        {
            InitializeComponent();
            // The named control is assigned by InitializeComponent, so this must come after it.
            SidebaredGraph = sidebaredGraphControl;
        }

        /// <summary>
        /// Shows a scroll bar only while the zoom window is narrower than the full axis.
        /// </summary>
        private void Axis_OnZoom(object sender, AxisZoomEventArgs e)
        {
            Axis axis = sender as Axis;
            // Bounds are rounded to whole numbers first; for example, axis 0–100 zoomed to 20–80
            // gives size 10, while 0–100 gives 0.
            if (Convert.ToInt32(axis.ActualAxisMinimum) < Convert.ToInt32(e.MinValue) || Convert.ToInt32(axis.ActualAxisMaximum) > Convert.ToInt32(e.MaxValue))
                axis.ScrollBarSize = 10;
            else
                axis.ScrollBarSize = 0;
        }
    }
}
