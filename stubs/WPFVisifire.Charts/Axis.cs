// Plain stand-in for Visifire.Charts.Axis, AxisLabels and AxisZoomEventArgs (Visifire for WPF): the axis
// holds its range, interval and scroll bar size; it draws nothing and so never zooms. Only the members
// LORVAVEX uses, written from its callers.
using System;
using System.Windows;

namespace Visifire.Charts
{
    public class Axis : FrameworkElement
    {
        public Axis()
        {
            AxisLabels = new AxisLabels();
        }

        public double? AxisMinimum { get; set; }

        public double? AxisMaximum { get; set; }

        public double? Interval { get; set; }

        public bool IncludeZero { get; set; }

        public AxisLabels AxisLabels { get; set; }

        public double ScrollBarSize { get; set; }

        /// <summary>The range in use: the set bounds (nothing is drawn, so none is worked out from data).</summary>
        public double ActualAxisMinimum
        {
            get { return AxisMinimum.GetValueOrDefault(); }
        }

        public double ActualAxisMaximum
        {
            get { return AxisMaximum.GetValueOrDefault(); }
        }

        public event EventHandler<AxisZoomEventArgs> OnZoom;
    }

    public class AxisLabels
    {
        public AxisLabels()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }
    }

    public class AxisZoomEventArgs : EventArgs
    {
        public AxisZoomEventArgs(object minValue, object maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public object MinValue { get; private set; }

        public object MaxValue { get; private set; }
    }
}
