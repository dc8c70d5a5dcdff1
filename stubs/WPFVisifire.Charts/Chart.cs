// Plain stand-in for Visifire.Charts.Chart (Visifire for WPF) and the parts LORVAVEX reaches through it:
// the series, axes and legends collections and the plot area's left-click event. It holds what the code
// gives it and draws nothing. Only the members LORVAVEX uses, written from its callers.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Visifire.Charts
{
    public class Chart : Control
    {
        public Chart()
        {
            Series = new ObservableCollection<DataSeries>();
            AxesX = new ChartElementCollection<Axis>();
            AxesY = new ChartElementCollection<Axis>();
            Legends = new ChartElementCollection<Legend>();
            PlotArea = new PlotArea();
        }

        public ObservableCollection<DataSeries> Series { get; private set; }

        // Settable, as the markup compiler's first pass takes a get-only collection property of a
        // referenced assembly for an unsettable one (MC3080); the XAML still adds to the collection.
        public ChartElementCollection<Axis> AxesX { get; set; }

        public ChartElementCollection<Axis> AxesY { get; set; }

        public ChartElementCollection<Legend> Legends { get; set; }

        public double DataPointWidth { get; set; }

        public PlotArea PlotArea { get; private set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            PlotArea.OnMouseLeftButtonDown(this, e);
        }
    }

    /// <summary>
    /// Axes and legends of a chart. A chart always has an axis on each side and a legend, so an
    /// element the XAML did not declare is made when the code first asks for it by index.
    /// </summary>
    public class ChartElementCollection<T> : ObservableCollection<T> where T : new()
    {
        public new T this[int index]
        {
            get
            {
                while (Count <= index)
                    Add(new T());
                return base[index];
            }
            set { base[index] = value; }
        }
    }

    public class Legend : FrameworkElement
    {
    }

    public class PlotArea
    {
        public event EventHandler<PlotAreaMouseButtonEventArgs> MouseLeftButtonDown;

        internal void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var handler = MouseLeftButtonDown;
            if (handler != null)
                handler(sender, new PlotAreaMouseButtonEventArgs(e));
        }
    }

    public class PlotAreaMouseButtonEventArgs : EventArgs
    {
        public PlotAreaMouseButtonEventArgs(MouseButtonEventArgs e)
        {
            MouseButtonEventArgs = e;
        }

        public MouseButtonEventArgs MouseButtonEventArgs { get; private set; }
    }
}
