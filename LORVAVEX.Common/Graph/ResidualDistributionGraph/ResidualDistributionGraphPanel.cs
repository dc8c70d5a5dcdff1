/*
 * Draws a chart of each student group's residuals as a smoothed probability density, with an
 * optional national density loaded from a model registry and a dashed vertical line at each
 * group's mean. MakeGraph drives the flow. It gathers residuals from the processor, and
 * InferGraphMetadata derives a shared x range, sample grid and kernel bandwidth from them.
 * RenderGraphSeries then adds the series and widens that range, and UpdateAxis sets the axes from
 * the widened range. RenderAvgLine runs last because it reads the y-axis maximum that UpdateAxis
 * has just set. The nested Model holds the persisted settings, and each of its setters raises a
 * change notification only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using LORVAVEX.Common.Processor;
using LORVAVEX.Common.Properties;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core;
using LORVAVEX.Core.Models;
using static LORVAVEX.Core.Models.Exam;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.ServiceLocation;
using Visifire.Charts;
using Visifire.Commons;

namespace LORVAVEX.Common.Graph.ResidualDistributionGraph
{
    /// <summary>
    /// Chart panel built on Graph, using inherited members such as Chart, Data, Level,
    /// SelectedExam, Colors and GroupsAndBrushes.
    /// </summary>
    public class ResidualDistributionGraphPanel : Graph

    {
        /// <summary>
        /// Size of the evenly spaced x grid built by InferGraphMetadata, and the number of grid
        /// points FindXyValues evaluates when the national distribution is off.
        /// </summary>
        private const int PointCount = 100;
        /// <summary>
        /// Resolved from the service locator on the first GetModel call and reused after that.
        /// </summary>
        private IModelRegistry _modelRegistry;

        public ResidualDistributionGraphPanel(Model model) : base((IGraphModel)model)

        {
            // In design mode the panel stops after base construction, so View and Chart stay
            // unset.
            if (IsInDesignMode()) return;

            GraphName = Resources.ResidualDistributionGraphName;
            Show10015InDescription = true;
            View = new ResidualDistributionGraphPanelView
            {
                DataContext = this,
                GroupingControl = {ViewModel = StudentGroupingViewModel}
            };

            // The cast holds because View was assigned this type just above; the chart must be
            // taken from the view before InitializeChartEvents runs.
            var residualDistributionGraphPanelView = (ResidualDistributionGraphPanelView) View;
            Chart = residualDistributionGraphPanelView.residualDistributionChart;
            InitializeChartEvents();
        }

        /// <summary>
        /// Forwards to the Model constructor; a PanelModel that is not a Model makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public ResidualDistributionGraphPanel(PanelModel model) : this((Model) model)

        {
        }

        public ResidualDistributionGraphPanel() : this(new Model())
        {
        }

        /// <summary>
        /// Stored in the Model behind Data. Setting a new value requests a refresh before
        /// notifying, and setting the same value does nothing.
        /// </summary>
        public bool NationalDistributionSelected
        {
            get { return ((Model) Data).NationalDistributionSelected; }
            set
            {
                if (NationalDistributionSelected == value) return;

                ((Model) Data).NationalDistributionSelected = value;
                RequestRefresh();
                OnPropertyChanged("NationalDistributionSelected");
            }
        }

        public override void MakeGraph(List<IStudentGroup> groups, List<int> sourceYears)
        {
            // The scale string is passed to the processor and follows the Model's
            // Scale10015Selected rule, so every level except Gim gets "100/15".
            var scale = Scale10015Selected ? "100/15" : "raw";

            // The data from each school in the selected area

            var residualLists = groups.Select(group => LORVAVEXProcessor.ProcessGroup(group, SelectedExam, scale))
                .Where(result => result != null)
                .Select(result => result.Residuals)
                .ToList();


            // Groups whose processing returned null are dropped above. The residual lists serve
            // only to fix the x range, and the metadata is null when no group yields a single
            // residual.
            var metadata = InferGraphMetadata(residualLists, LORVAVEXProcessor);

   

            // On the empty path the method hides the chart and clears the short description
            // without adding any series.
            if (metadata == null) // if list is empty, don't render the chart
            {
                
                ChartVisible = false;
                Data.ShortDescription = "";
                return;
            }

            // The national series is added before any group series, in the brush at index 9 of a
            // fresh ColorCycler. Its model is chosen by the latest source year, and Max throws
            // InvalidOperationException if sourceYears is empty.
            if (NationalDistributionSelected)
            {
                RenderGraphSeries(Chart, metadata, null, new ColorCycler().BrushColours[9], new ProcessingResult(), true,
                    sourceYears.Max());
            }

            // Each entry holds a group, its brush and its mean, kept so the mean lines can be
            // drawn after the axes are set.
            var avgs = new List<Tuple<IStudentGroup, Brush, double>>();

            foreach (var group in groups)
            {
                Brush color;
                // A label already in GroupsAndBrushes keeps its brush. Any other label advances
                // the shared Colors enumerator, even when its processing later returns null.
                if (GroupsAndBrushes.ContainsKey(group.Label))
                {
                    color = GroupsAndBrushes[group.Label];
                }
                else
                {
                    Colors.MoveNext();
                    color = Colors.Current;
                }
                // The group is processed a second time here, and this result supplies both the
                // density series and the mean.
                var result = LORVAVEXProcessor.ProcessGroup(group, SelectedExam, scale);
                if (result != null)
                {
                    RenderGraphSeries(Chart, metadata, group, color, result, false, sourceYears.Max());

                    // The result's LORVAVEX value is taken as the x position of the group's mean
                    // line.
                    var avg = result.LORVAVEX;
                    avgs.Add(new Tuple<IStudentGroup, Brush, double>(group, color, avg));
                }
            }

            // The axes are set only after all series are added, because RenderGraphSeries widens
            // metadata.Xmin, Xmax and Ymax to cover every point drawn.
            UpdateAxis(Chart, metadata);

            XAxisLabel = Resources.Residual + SelectedExam.ShortName;
            YAxisLabel = Resources.Probability;

            // last thing to do -- draw the avg lines
            foreach (var group in avgs)
            {
                // RenderAvgLine uses the y-axis maximum as the top of each line, so these lines
                // must follow UpdateAxis.
                RenderAvgLine(Chart, group.Item1, group.Item3, metadata, group.Item2);
            }
        }


        /// <summary>
        /// With auto scale the y axis runs from 0 to 1.3 times the highest density, never below
        /// 0.00001. The x axis is made symmetric about zero: the larger magnitude is floored to a
        /// multiple of 10, so Xmin -63.2 and Xmax 48 give an axis from -60 to 60.
        /// </summary>
        private void UpdateAxis(Chart chart, GraphMetadata metadata)
        {
            if (AutoScaleSelected)
            {
                chart.AxesY[0].AxisMaximum = Math.Max(metadata.Ymax * 1.3, 0.00001);
                chart.AxesY[0].AxisMinimum = 0;


                var maxAx = Math.Max(Math.Abs(metadata.Xmax), Math.Abs(metadata.Xmin));
                maxAx = Math.Floor(maxAx / 10.0)*10;

                chart.AxesX[0].AxisMaximum = maxAx;
                chart.AxesX[0].AxisMinimum = -maxAx;
            }
            else
            {
                // Manual ranges come from the Model; the y minimum is fixed at 0 in both branches.
                chart.AxesY[0].AxisMaximum = MaxAxisY;
                chart.AxesY[0].AxisMinimum = 0;
                chart.AxesX[0].AxisMaximum = MaxAxisX;
                chart.AxesX[0].AxisMinimum = MinAxisX;
            }

            // Ticks fall every 10 units with zero always in range, and y-axis labels are hidden.
            chart.AxesX[0].Interval = 10;
            chart.AxesX[0].IncludeZero = true;

            chart.AxesY[0].AxisLabels.Enabled = false;
        }

        /// <summary>
        /// Each group gets two series with identical points: a semi-transparent area shown in the
        /// legend and a solid 2-pixel line kept out of the legend. The national distribution gets
        /// only the area. studentGroup is null for the national call and is read only on the group
        /// path.
        /// </summary>
        private void RenderGraphSeries(Chart chart, GraphMetadata metadata,
            IStudentGroup studentGroup, Brush color, ProcessingResult result,
            bool countryDistribution, int countryYear = 0)
        {
            var mainSeries = new DataSeries
            {
                RenderAs = RenderAs.Area,
                LegendText =
                    countryDistribution
                        ? string.Format(Resources.ResidualDistributionGraphPanel_RenderGraphSeries_Rozkład_krajowy,
                            countryYear)
                        : studentGroup.Label,
                Name =
                    countryDistribution
                        ? string.Format(Resources.ResidualDistributionGraphPanel_RenderGraphSeries_Rozkład_krajowy,
                            countryYear)
                        : studentGroup.Label,
                ShowInLegend = true,
                IncludeDataPointsInLegend = false,
                LegendMarkerType = MarkerTypes.Square,
                Opacity = 0.3,
                Bevel = false,
                Color = color,
                LightingEnabled = false,
                LightWeight = true,
            };

            var opaqueSeries = new DataSeries
            {
                RenderAs = RenderAs.Line,
                ShowInLegend = false,
                IncludeDataPointsInLegend = false,
                Opacity = 1,
                Color = color,
                MarkerEnabled = false,
                LineThickness = 2,
                LightingEnabled = false,
                LightWeight = false,
            };

            IEnumerable<CustomDataSeries> customValues;

            // National points come straight from the model, pairing row 0 (x) with row 1 (y); Zip
            // stops at the shorter row.
            if (countryDistribution)
            {
                var model = GetModel(countryYear);
                customValues = model[0].Zip(model[1], (x, y) => new CustomDataSeries() {XValue = x, Value = y});
            }
            else
            {
                // With the national curve shown, each group's density is evaluated at the national
                // model's x values so that both curves share sample positions.
                if (NationalDistributionSelected)
                {
                    var model = GetModel(countryYear);
                    var mValues = model[0].Select(item => new CustomDataSeries() {XValue = item}).ToList();
                    customValues = FindXyValues(result, mValues, metadata.ParameterH);
                }
                else
                {
                    // FindXyValues overwrites the Value fields of the shared metadata.Xvalues
                    // list, so each group's points must be copied into the series below before the
                    // next group is processed.
                    customValues = FindXyValues(result, metadata.Xvalues, metadata.ParameterH);
                }


                // The check runs after the densities are computed; when it fails, neither series
                // is added and the metadata is not widened.
                if (!VerifyIfDrawable(studentGroup, isGraph: true)) return;
            }


            foreach (var point in customValues)
            {
                mainSeries.DataPoints.Add(new DataPoint() {XValue = point.XValue, YValue = point.Value, ToolTipText = null});
                opaqueSeries.DataPoints.Add(new DataPoint()
                {XValue = point.XValue, YValue = point.Value, ToolTipText = null});

                // Ymax starts at 0, so after this loop it holds the highest density of all series
                // added so far.
                if (metadata.Xmax < point.XValue) metadata.Xmax = point.XValue;
                if (metadata.Xmin > point.XValue) metadata.Xmin = point.XValue;

                if (metadata.Ymax < point.Value) metadata.Ymax = point.Value;
            }

            chart.Series.Add(mainSeries);
            if (!countryDistribution)
                chart.Series.Add(opaqueSeries);
        }

        /// <summary>
        /// Builds a registry key from the level, the Mat school-type segment, the scale and the
        /// year. For example, level Mat with Liceum among the source types, the 100/15 scale, exam
        /// ID E and year Y gives "mat.residuals.E.L.10015.Y", while Gim on raw scale gives
        /// "gim.residuals.E.Y".
        /// </summary>
        private double[][] GetModel(int countryYear) //expected 0 - xAxis values, 1 - yAxis values
        {
            if (_modelRegistry == null)
            {
                _modelRegistry = ServiceLocator.Current.GetInstance<IModelRegistry>();
            }

            string prefix;
            switch (Level)
            {
                case ExamLevel.Sp:
                    prefix = "sp.";
                    break;
                case ExamLevel.Gim:
                    prefix = "gim.";
                    break;
                case ExamLevel.Mat:
                    prefix = "mat.";
                    break;
                // Only the three listed levels have a key prefix; any other level throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var sourceSchoolType = GetSourceSchoolTypes();

            // For high school, the inner segment depends on whether the source school types
            // include Liceum. Other levels add no segment.
            var mathType = Level == ExamLevel.Mat
                ? (sourceSchoolType.Contains(SchoolType.Liceum))
                    ? "L."
                    : "T."
                : "";
            // Scale10015Selected is always true outside Gim, so only Gim keys can lack this
            // segment.
            var scaleType = Scale10015Selected ? "10015." : "";
            var modelName = prefix + "residuals." + SelectedExam.ID + "." + mathType + scaleType + countryYear;
            return _modelRegistry.Get<double[][]>(modelName);
        }

        /// <summary>
        /// Returns null when there are no residuals at all, which must be checked before Min and
        /// Max because they throw on an empty sequence.
        /// </summary>
        private GraphMetadata InferGraphMetadata(List<IList<double>> residualLists, LORVAVEXProcessor lorvavexProcessor)
        {
            //Prepare all the data for Visifire chart

            var mData = new GraphMetadata();
            if (!residualLists.SelectMany(rl => rl).Any()) return null;

            // C# keeps the dividend's sign in %, so a minimum residual of -47.3 becomes -77.3,
            // floors to -78, and -78 - (-8) gives -70. A maximum of 41.6 becomes 71.6, then 71,
            // then 70, giving a range of -70 to 70.
            var tmpMin = residualLists.SelectMany(rl => rl).Min() - 30; // we add 30 because the chart then rounds the
            tmpMin = Math.Floor(tmpMin); //in case there's too high variance in values we want to make sure it rounds
            mData.Xmin = tmpMin - (tmpMin%10); //to the value below rather than above

            var tmpMax = residualLists.SelectMany(rl => rl).Max() + 30;
            tmpMax = Math.Floor(tmpMax);
            mData.Xmax = tmpMax - (tmpMax%10); //same thing here


            // PointCount points are spread evenly with both ends included, so a range of -70 to 70
            // has a step of 140/99, about 1.414. Id is the index, Text uses the current culture,
            // and Value stays 0 until FindXyValues fills it.
            mData.Xvalues =
                Enumerable.Range(0, PointCount)
                    .Select(
                        j =>
                        {
                            var value = mData.Xmin + j*((mData.Xmax - mData.Xmin)/(PointCount - 1.0));
                            return new CustomDataSeries()
                            {
                                Id = j.ToString(CultureInfo.InvariantCulture),
                                Text = value.ToString("F1"),
                                XValue = value
                            };
                        })
                    .ToList();

            // The kernel bandwidth h used by FindXyValues is set by the scale choice alone.
            mData.ParameterH = Scale10015Selected ? 5.83 : 3.530;


            return mData;
        }

        /// <summary>
        /// Draws a dashed vertical line at x = avg from the current y-axis maximum down to 0, with
        /// a tooltip built from the label and mean, unless VerifyIfDrawable rejects the group.
        /// </summary>
        private void RenderAvgLine(Chart chart, IStudentGroup studentGroup, double avg, GraphMetadata m, Brush color)
        {
            //Render a thin line showing average on the chart
            if (!VerifyIfDrawable(studentGroup, isGraph: false)) return;

            var summary = string.Format(Resources.ResidualDistributionGraphPanel_RenderAvgLine_Średnia_reszt,
                studentGroup.Label, avg);

            var series = new DataSeries
            {
                RenderAs = RenderAs.Line,
                ShowInLegend = false,
                IncludeDataPointsInLegend = false,
                Color = color,
                LightingEnabled = false,
                LineStyle = LineStyles.Dashed,
                LineThickness = 2,
                MarkerEnabled = false,
            };

            var maxAxis = (double) chart.AxesY[0].AxisMaximum;
            series.DataPoints.Add(new DataPoint {XValue = avg, YValue = maxAxis, ToolTipText = summary});
            series.DataPoints.Add(new DataPoint {XValue = avg, YValue = 0, ToolTipText = summary});
            chart.Series.Add(series);
        }

        /// <summary>
        /// Computes a Gaussian kernel density: f(x) = 1/(n·h) · Σ φ((x − r)/h), where φ is the
        /// standard normal density and the sum runs over the n residuals r. With one residual at 0
        /// and h = 5.83, f(0) = 0.3989/5.83 ≈ 0.0684. The given list is written to in place and
        /// returned.
        /// </summary>
        private IEnumerable<CustomDataSeries> FindXyValues(ProcessingResult result,
            IList<CustomDataSeries> xValues, double h)
        {

            var residuals = result.Residuals;

            var gaussConst = 1/Math.Sqrt(2*Math.PI);
            // Without the national curve the list is metadata.Xvalues, which holds exactly
            // PointCount items.
            var len = NationalDistributionSelected ? xValues.Count : PointCount;

            for (var x = 0; x < len; x++)
            {
                var sum =
                    residuals.Sum(
                        value => gaussConst*Math.Exp(-1/2.0*Math.Pow(((xValues[x].XValue - value)/h), 2)));
                var density = 1/(h*residuals.Count)*sum;

                xValues[x].Value = density;
            }

            return xValues;
        }


        /// <summary>
        /// A single sample point, with its position in XValue and its density or y value in Value;
        /// Id and Text are set only for the generated grid.
        /// </summary>
        protected class CustomDataSeries

        {
            public string Id { get; set; }
            public string Text { get; set; }
            public double Value { get; set; }
            public double XValue { get; set; }
        }

        /// <summary>
        /// Per-run state shared by MakeGraph's helpers; Xmin, Xmax and Ymax grow as series are
        /// added and are then read by UpdateAxis.
        /// </summary>
        protected class GraphMetadata
        {
            public double Xmin;
            public double Xmax;
            public List<CustomDataSeries> Xvalues;
            public double Ymax;
            public double ParameterH;
        }

        /// <summary>
        /// Persisted panel settings. GroupingModel and SelectedExamID are stored under the names
        /// given in their DataMember attributes, so renaming the properties leaves the stored form
        /// unchanged.
        /// </summary>
        [DataContract]
        // ReSharper disable once InconsistentNaming
        public class Model : PanelModel, IGraphModel, IRelatablePanelModel
        {
            private PanelInfo _panelInfo;

            protected bool _scale10015Selected;

            private StudentGroupingControlModel _groupingModel;
            private string _description;
            private string _selectedExamID;
            private bool _nationalDistributionSelected;
            private string _xAxisLabel;
            private string _yAxisLabel;
            private double _minAxisX;
            private double _maxAxisX;
            private double _minAxisY;
            private double _maxAxisY;
            private bool _autoScaleSelected;

            /// <summary>
            /// DataContract deserialization does not run constructors, so these defaults apply only
            /// to newly created models.
            /// </summary>
            public Model()
            {
                Name = Resources.ResidualDistributionGraphName;
                GroupingModel = new StudentGroupingControlModel();
                Description = Resources.GraphDescription;
                Scale10015Selected = true;

                NationalDistributionSelected = false;

                AutoScaleSelected = true;

                // These manual ranges take effect only when AutoScaleSelected is false.
                MaxAxisY = 0.08;
                MinAxisY = 0;
                MinAxisX = -50;
                MaxAxisX = 50;
            }


            /// <summary>
            /// Resolved on first access and cached. It must find exactly one provided panel info
            /// whose ContextType is Model and whose level is not Sp, since filterSp is always true;
            /// Single throws on zero or several matches.
            /// </summary>
            public override PanelInfo PanelInfo
            {
                get
                {
                    if (_panelInfo != null) return _panelInfo;

                    var filterSp = true;

                    _panelInfo = ServiceLocator.Current.GetAllInstances<IPanelProvider>()
                        .SelectMany(pp => pp.PanelInfos)
                        .Single(
                            pi =>
                                pi.ContextType == typeof (Model) &&
                                (!filterSp || pi.Level != ExamLevel.Sp));

                    return _panelInfo;
                }
            }

            [DataMember(Name = "Accumulator")]
            public StudentGroupingControlModel GroupingModel
            {
                get { return _groupingModel; }
                set
                {
                    if (_groupingModel == value) return;

                    _groupingModel = value;
                    OnPropertyChanged("GroupingModel");
                }
            }


            [DataMember]
            public string Description // short description that appears in the external window next to panel
            {
                get { return _description; }
                set
                {
                    if (String.Equals(_description, value)) return;

                    _description = value;
                    OnPropertyChanged("Description");
                }
            }

            [DataMember(Name = "SelectedDataTypeID")]
            public string SelectedExamID
            {
                get { return _selectedExamID; }
                set
                {
                    if (String.Equals(_selectedExamID, value)) return;

                    _selectedExamID = value;
                    OnPropertyChanged("SelectedExamID");
                }
            }

            [DataMember]
            public bool Scale10015Selected
            {
                // For any level other than Gim the getter always reports true, whatever was
                // stored; the setter still records the value for Gim.
                get
                {
                    if (Level != ExamLevel.Gim) return true;
                    return _scale10015Selected;
                }
                set
                {
                    if (_scale10015Selected == value) return;

                    _scale10015Selected = value;
                    OnPropertyChanged("Scale10015Selected");
                }
            }

            [DataMember]
            public bool NationalDistributionSelected
            {
                get { return _nationalDistributionSelected; }
                set
                {
                    if (_nationalDistributionSelected == value) return;

                    _nationalDistributionSelected = value;
                    OnPropertyChanged("NationalDistributionSelected");
                }
            }

            [DataMember]
            public string XAxisLabel
            {
                get { return _xAxisLabel; }
                set
                {
                    if (String.Equals(_xAxisLabel, value)) return;
                    _xAxisLabel = value;
                    OnPropertyChanged("XAxisLabel");
                }
            }

            [DataMember]
            public string YAxisLabel
            {
                get { return _yAxisLabel; }
                set
                {
                    if (String.Equals(_yAxisLabel, value)) return;
                    _yAxisLabel = value;
                    OnPropertyChanged("YAxisLabel");
                }
            }

            [DataMember]
            public double MinAxisX
            {
                get { return _minAxisX; }
                set
                {
                    if (_minAxisX == value) return;
                    _minAxisX = value;
                    OnPropertyChanged("MinAxisX");
                }
            }

            [DataMember]
            public double MaxAxisX
            {
                get { return _maxAxisX; }
                set
                {
                    if (_maxAxisX == value) return;
                    _maxAxisX = value;
                    OnPropertyChanged("MaxAxisX");
                }
            }

            /// <summary>
            /// Built fresh from two resource strings on each read, and not serialized.
            /// </summary>
            public Uri HelpUri
            {
                get { return new Uri(Resources.UrlAddress + Resources.UrlRozkladReszt); }
            }

            [DataMember]
            public double MinAxisY
            {
                get { return _minAxisY; }
                set
                {
                    if (_minAxisY == value) return;
                    _minAxisY = value;
                    OnPropertyChanged("MinAxisY");
                }
            }

            [DataMember]
            public double MaxAxisY
            {
                get { return _maxAxisY; }
                set
                {
                    if (_maxAxisY == value) return;
                    _maxAxisY = value;
                    OnPropertyChanged("MaxAxisY");
                }
            }

            [DataMember]
            public bool AutoScaleSelected
            {
                get { return _autoScaleSelected; }
                set
                {
                    if (_autoScaleSelected == value) return;
                    _autoScaleSelected = value;
                    OnPropertyChanged("AutoScaleSelected");
                }
            }

            #region Implementation of IGraphModel

            /// <summary>
            /// These explicit IGraphModel members forward to the members of the same name.
            /// </summary>
            string IGraphModel.ShortDescription
            {
                get { return ShortDescription; }
                set { ShortDescription = value; }
            }

            string IGraphModel.TreeLevelIconPath
            {
                get { return TreeLevelIconPath; }
                set { TreeLevelIconPath = value; }
            }

            bool IGraphModel.TreeLevelIconVisibility
            {
                get { return TreeLevelIconVisibility; }
                set { TreeLevelIconVisibility = value; }
            }

            string IGraphModel.TempBitmapInString
            {
                get { return TempBitmapInString; }
                set { TempBitmapInString = value; }
            }

            System.Windows.Media.Imaging.BitmapImage IGraphModel.TempBitmap
            {
                get { return TempBitmap; }
                set { TempBitmap = value; }
            }

            #endregion

            #region Implementation of IRelatablePanelModel

            /// <summary>
            /// Copies settings only from panels that implement IGraphModel. The grouping model is
            /// cloned so that the two panels do not share one instance.
            /// </summary>
            public void CopyFromRelatedPanel(PanelModel related, SchoolType schoolType)
            {
                var model = related as IGraphModel;

                if (model == null) return;

                GroupingModel = model.GroupingModel.Clone();
                Level = related.Level;

                SelectedExamID = model.SelectedExamID;
                Scale10015Selected = model.Scale10015Selected;
            }

            #endregion

            /// <summary>
            /// MemberwiseClone is shallow, so GroupingModel is replaced with its own clone; other
            /// reference fields, such as the cached PanelInfo, remain shared with the original.
            /// </summary>
            public override object Clone()
            {
                var clone = (Model) MemberwiseClone();

                clone.GroupingModel = GroupingModel.Clone();

                return clone;
            }
        }
    }
}
