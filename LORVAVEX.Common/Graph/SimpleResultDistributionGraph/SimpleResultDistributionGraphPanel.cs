/*
 * Draws, for each selected group, a smoothed curve of the students' actual exit scores with a
 * dashed line at the group's average. MakeGraph gathers the scores per drawable group, builds one
 * shared set of X points and range from all scores, then draws each group with a Gaussian kernel
 * density estimate. The GraphMetaData object is shared by every group in one call: each drawn
 * curve can raise its Y maximum, and the average lines and axes read it afterwards. The Model
 * gives the panel its settings and looks up its PanelInfo once, then keeps it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using LORVAVEX.Common.Graph.ResultDistributionGraph;
using LORVAVEX.Common.Properties;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Common.Graph.SimpleResultDistributionGraph
{
    /// <summary>
    /// Distribution of the actual 100/15 exit scores of each selected group, without predicted scores.
    /// </summary>
    public class SimpleResultDistributionGraphPanel : Graph
    {
        public SimpleResultDistributionGraphPanel(Model model)
            : base((IGraphModel)model)
        {
            // In the designer the constructor stops here, so no view or chart is created.
            if (IsInDesignMode())
                return;

            GraphName = model.PanelInfo.Name;
            Show10015InDescription = true;
            Scale10015Selected = true;

            // The object initializer sets ViewModel on the GroupingControl that the view already
            // has, so the grouping control shares the panel's student grouping state.
            var view = new SimpleResultDistributionGraphPanelView
            {
                DataContext = this,
                GroupingControl = { ViewModel = StudentGroupingViewModel }
            };

            View = view;
            // Chart must be assigned before InitializeChartEvents, which follows it.
            Chart = view.resultDistributionChart;
            InitializeChartEvents();
        }

        /// <summary>
        /// Lets the panel be built from the general panel model type by casting it to this panel's
        /// Model.
        /// </summary>
        public SimpleResultDistributionGraphPanel(PanelModel model)
            : this((Model)model)
        {
        }

        public override void MakeGraph(List<IStudentGroup> groups, List<int> sourceYears)
        {
            XAxisLabel = Resources.ResultDistributionXAxisStart + SelectedExam.ShortName + Resources.ResultDistributionXAxisEnd;
            YAxisLabel = Resources.Probability;
            var scoreTrait = SelectedExam.GetExitScoreTrait("100/15", "");

            // scores[i] belongs to drawn[i]; the two lists stay aligned, and groups without scores
            // are skipped in the loop rather than removed.
            var drawn = groups.Where(g => VerifyIfDrawable(g)).ToList();
            // Students with no value for the exit score trait are left out; the others are
            // converted to double.
            var scores = drawn.Select(g => g.Students.Where(s => s[scoreTrait] != null).Select(s => Convert.ToDouble(s[scoreTrait])).ToList()).ToList();
            // With no score in any group there is nothing to estimate, so the chart is hidden and
            // the description cleared.
            if (!scores.Any(list => list.Any()))
            {
                ChartVisible = false;
                Data.ShortDescription = "";
                return;
            }

            // The X range is taken from all groups together, so every curve is drawn over the same
            // points.
            var mData = InferGraphMetadata(scores.SelectMany(list => list));
            for (int i = 0; i < drawn.Count; i++)
            {
                if (!scores[i].Any())
                    continue;

                // A group whose label has no entry in GroupsAndBrushes, or any group when that map
                // is null, is drawn in gray.
                var brush = GroupsAndBrushes != null && GroupsAndBrushes.ContainsKey(drawn[i].Label) ? GroupsAndBrushes[drawn[i].Label] : Brushes.Gray;
                // RenderGraphSeries goes first because it raises metadata.Ymax, which
                // RenderAvgLine then uses as the top of the average line.
                RenderGraphSeries(Chart, drawn[i], mData, scores[i], brush);
                RenderAvgLine(Chart, mData, drawn[i], scores[i].Average(), brush);
            }

            // With auto scale off the user's axis limits are used; otherwise Y runs from 0 to the
            // computed maximum and X over the computed range.
            if (!AutoScaleSelected)
                ResultDistributionGraphPanel.UpdateAxis(Chart, MaxAxisY, MinAxisY, MaxAxisX, MinAxisX);
            else
                ResultDistributionGraphPanel.UpdateAxis(Chart, mData.Ymax, 0, mData.Xmax, mData.Xmin);
        }

        private void RenderAvgLine(Visifire.Charts.Chart chart, GraphMetaData metadata, IStudentGroup group, double avgValue, Brush color)
        {
            string tooltip = string.Format(Resources.ResultDistributionGraphPanel_RenderAvgLine_Średni_wynik__0____1_0____, group.Label, avgValue);

            var dataSeries = new Visifire.Charts.DataSeries
            {
                RenderAs = Visifire.Charts.RenderAs.Line,
                ShowInLegend = false,
                IncludeDataPointsInLegend = false,
                Color = color,
                LightingEnabled = false,
                LineStyle = Visifire.Charts.LineStyles.Dashed,
                LineThickness = 2,
                MarkerEnabled = false,
            };

            // Two points at the same X make a vertical line from Ymax down to 0.
            dataSeries.DataPoints.Add(new Visifire.Charts.DataPoint { XValue = avgValue, YValue = metadata.Ymax, ToolTipText = tooltip });
            dataSeries.DataPoints.Add(new Visifire.Charts.DataPoint { XValue = avgValue, YValue = 0, ToolTipText = tooltip });

            chart.Series.Add(dataSeries);
        }

        private void RenderGraphSeries(Visifire.Charts.Chart chart, IStudentGroup group, GraphMetaData metadata, ICollection<double> values, Brush color)
        {
            // Each group gets two series over the same points: a translucent area that carries the
            // legend entry and an opaque line that outlines it.
            var area = new Visifire.Charts.DataSeries
            {
                RenderAs = Visifire.Charts.RenderAs.Area,
                LegendText = group.Label + metadata.TitleEnd,
                ShowInLegend = true,
                IncludeDataPointsInLegend = false,
                Opacity = 0.3,
                LegendMarkerType = Visifire.Commons.MarkerTypes.Square,
                Bevel = false,
                Color = color,
                LightingEnabled = false
            };

            var line = new Visifire.Charts.DataSeries
            {
                RenderAs = Visifire.Charts.RenderAs.Line,
                ShowInLegend = false,
                IncludeDataPointsInLegend = false,
                Opacity = 1,
                Color = color,
                MarkerEnabled = false,
                LineThickness = 2,
                LightingEnabled = false
            };

            // The bandwidth passed here is fixed at 4.93.
            foreach (var point in CalculateDistribution(values, metadata.Xvalues, 4.93))
            {
                area.DataPoints.Add(new Visifire.Charts.DataPoint { XValue = point.XValue, YValue = point.Value });
                line.DataPoints.Add(new Visifire.Charts.DataPoint { XValue = point.XValue, YValue = point.Value });
                // The highest curve, enlarged by 20%, sets the common Y range.
                metadata.YMaxActual = System.Math.Max(metadata.YMaxActual, point.Value * 1.2);
            }

            // Ymax follows the highest curve only under auto scale; otherwise it is the user's
            // MaxAxisY.
            metadata.Ymax = AutoScaleSelected ? metadata.YMaxActual : MaxAxisY;

            chart.Series.Add(area);
            chart.Series.Add(line);
        }

        private GraphMetaData InferGraphMetadata(IEnumerable<double> values)
        {
            var mData = new GraphMetaData
            {
                TitleEnd = Resources.ActualResultStart + SelectedExam.ShortName + Resources.ActualResultEnd
            };

            // A margin of 20 on each side, each end rounded down to a multiple of 10.
            double min = System.Math.Floor(values.Min() - 20.0);
            // Example: scores from 63.4 to 131.2 give floor(43.4) = 43, so Xmin = 40, and
            // floor(151.2) = 151, so Xmax = 150.
            mData.Xmin = min - min % 10;
            double max = System.Math.Floor(values.Max() + 20.0);
            mData.Xmax = max - max % 10;

            mData.Xvalues = Enumerable.Range(0, ResultDistributionGraphPanel.PointCount)
                .Select(j =>
                {
                    // PointCount points spaced evenly from Xmin to Xmax, both ends included; the
                    // division is in double because Xmax and Xmin are doubles.
                    double x = mData.Xmin + j * ((mData.Xmax - mData.Xmin) / (ResultDistributionGraphPanel.PointCount - 1));
                    return new CustomDataSeries { Id = j.ToString(CultureInfo.InvariantCulture), Text = x.ToString("F1"), XValue = x };
                }).ToList();
            return mData;
        }

        /// <summary>
        /// Gaussian kernel density estimate with bandwidth h, one value per point of xValues.
        /// </summary>
        private static IEnumerable<CustomDataSeries> CalculateDistribution(ICollection<double> values, List<CustomDataSeries> xValues, double h)
        {
            double gaussConst = 1.0 / System.Math.Sqrt(2 * System.Math.PI);
            // Each point gets the average of Gaussian kernels centred on the scores, divided by h.
            // Example: one score of 100 with h = 4.93 gives at x = 100 a value of 0.3989 / 4.93 ≈
            // 0.081.
            return xValues.Select(p => new CustomDataSeries
            {
                Id = p.Id,
                Text = p.Text,
                XValue = p.XValue,
                Value = 1.0 / (h * values.Count) * values.Sum(v => gaussConst * System.Math.Exp(-0.5 * System.Math.Pow((p.XValue - v) / h, 2)))
            }).ToList();
        }

        /// <summary>
        /// Same settings as the result distribution graph; only the panel it belongs to differs.
        /// </summary>
        [DataContract]
        public class Model : ResultDistributionGraph.ResultDistributionGraphPanel.Model
        {
            private PanelInfo _panelInfo;

            public override PanelInfo PanelInfo
            {
                get
                {
                    if (_panelInfo != null)
                        return _panelInfo;

                    // The lookup runs once and is then cached; First throws if no provider offers
                    // a PanelInfo for this Model type at a level other than Sp.
                    _panelInfo = ServiceLocator.Current.GetAllInstances<IPanelProvider>()
                        .SelectMany(pp => pp.PanelInfos)
                        .First(pi => pi.ContextType == typeof(SimpleResultDistributionGraphPanel.Model) && pi.Level != LORVAVEX.Core.Models.Exam.ExamLevel.Sp);
                    return _panelInfo;
                }
            }
        }
    }
}
