/*
 * Code-behind for a graph panel view. It exposes the named SidebaredGraphControl from its markup
 * through SidebaredGraph, and on axis zoom it shows a scroll bar only while the zoomed range is
 * narrower than the axis's full range.
 */
using System;
using LORVAVEX.Common.Graph;
using System.Windows;
using System.Windows.Controls;
using Visifire.Commons;
using Visifire.Charts;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Common.Graph.SimpleResultDistributionGraph
{
    public partial class SimpleResultDistributionGraphPanelView
    {
        public SimpleResultDistributionGraphPanelView()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, which creates the named control.
            SidebaredGraph = sidebaredGraphControl;
        }

        public SidebaredGraphControl SidebaredGraph { get; set; }

        private void Axis_OnZoom(object sender, Visifire.Charts.AxisZoomEventArgs e)
        {
            var axis = sender as Axis;
            // Bounds are compared after Convert.ToInt32 rounding, so a zoom that moves a bound
            // from 0 to 0.4 still counts as the full range and keeps the bar hidden.
            if (Convert.ToInt32(axis.ActualAxisMinimum) < Convert.ToInt32(e.MinValue) ||
                Convert.ToInt32(axis.ActualAxisMaximum) > Convert.ToInt32(e.MaxValue))
            {
                axis.ScrollBarSize = 10;
            }
            else
            {
                axis.ScrollBarSize = 0;
            }
        }
    }
}
