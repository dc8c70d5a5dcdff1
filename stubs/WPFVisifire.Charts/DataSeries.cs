// Plain stand-in for Visifire.Charts.DataSeries, DataPoint, DataMapping and DataMappingCollection
// (Visifire for WPF): a series holds its points, its look and its bound data source; nothing is drawn.
// Only the members LORVAVEX uses, written from its callers.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Visifire.Commons;

namespace Visifire.Charts
{
    public class DataSeries : FrameworkElement
    {
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(DataSeries), new PropertyMetadata(null));

        public DataSeries()
        {
            DataPoints = new ObservableCollection<DataPoint>();
        }

        /// <summary>The series' name, any text (the code names series by their legend texts).</summary>
        public new string Name { get; set; }

        public IEnumerable DataSource
        {
            get { return (IEnumerable) GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public DataMappingCollection DataMappings { get; set; }

        public ObservableCollection<DataPoint> DataPoints { get; private set; }

        public RenderAs RenderAs { get; set; }

        public Brush Color { get; set; }

        public Brush BorderColor { get; set; }

        public BorderStyles BorderStyle { get; set; }

        public Thickness BorderThickness { get; set; }

        public bool Bevel { get; set; }

        public bool LightingEnabled { get; set; }

        public bool ShadowEnabled { get; set; }

        public bool LightWeight { get; set; }

        public bool AutoFitToPlotArea { get; set; }

        public bool IncludeDataPointsInLegend { get; set; }

        public bool ShowInLegend { get; set; }

        /// <summary>Name of the legend the series is listed in.</summary>
        public string Legend { get; set; }

        public string LegendText { get; set; }

        public MarkerTypes LegendMarkerType { get; set; }

        public bool LabelEnabled { get; set; }

        public double LabelFontSize { get; set; }

        public LabelStyles LabelStyle { get; set; }

        public string LabelText { get; set; }

        public string ToolTipText { get; set; }

        public LineStyles LineStyle { get; set; }

        public double LineThickness { get; set; }

        public bool MarkerEnabled { get; set; }

        public double MarkerSize { get; set; }

        public MarkerTypes MarkerType { get; set; }

        public Brush MarkerColor { get; set; }

        public Brush PriceUpColor { get; set; }

        public Brush PriceDownColor { get; set; }
    }

    public class DataPoint
    {
        public object XValue { get; set; }

        public double YValue { get; set; }

        public double[] YValues { get; set; }

        public string AxisXLabel { get; set; }

        public Brush Color { get; set; }

        public string ToolTipText { get; set; }
    }

    /// <summary>Maps a property of a DataSource item (Path) to a DataPoint member (MemberName).</summary>
    public class DataMapping
    {
        public string MemberName { get; set; }

        public string Path { get; set; }
    }

    public class DataMappingCollection : Collection<DataMapping>
    {
    }
}
