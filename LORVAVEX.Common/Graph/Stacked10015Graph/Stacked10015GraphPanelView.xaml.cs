/*
 * Code-behind for a chart panel control: it exposes its embedded sidebared graph control through a
 * property and shows or hides an axis scrollbar as the user zooms.
 */
using System.Windows.Controls;
using Visifire.Charts;
using System;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Core.Models;
using LORVAVEX.Common.StudentGroupingControl;

namespace LORVAVEX.Common.Graph.Stacked10015Graph
{
    public partial class Stacked10015GraphPanelView : UserControl 
    {
        public SidebaredGraphControl SidebaredGraph { get; set; }

        public Stacked10015GraphPanelView()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, because the named element is null until the
            // markup has loaded.
            SidebaredGraph = sidebaredGraphControl;
        }
        private void Axis_OnZoom(object sender, AxisZoomEventArgs e)
        {
            Axis axis = sender as Axis; 
            // A 10-unit scrollbar appears when the zoom range is narrower than the axis; for
            // example, axis 0–100 zoomed to 20–60 shows it, while zooming back to 0–100 hides it.
            if (Convert.ToInt32(axis.ActualAxisMinimum) < Convert.ToInt32(e.MinValue) || Convert.ToInt32(axis.ActualAxisMaximum) > Convert.ToInt32(e.MaxValue))
                axis.ScrollBarSize = 10;
            else
                axis.ScrollBarSize = 0;
        }
    }
}
