/*
 * Draws a scatter chart with one point per student: the entry-exam score on X and the selected
 * exit-exam score on Y, with one series per student group and optional predicted-score line
 * curves. MakeGraph drives each rebuild. It first calls InferGraphMetadata, which resolves the
 * score trait names, sets the axis bounds and computes per-year jitter widths into a GraphMetadata
 * object. RenderGraphSeries then uses that object for each group, and
 * PrepareAndRenderPredictionCurves adds the curves. Most bindable toggles write through to the
 * Model in Data and call RequestRefresh, so changing one triggers a rebuild. EntryExam is cached
 * lazily and cleared at the start of every MakeGraph.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Common.Processor;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Core.Messages;
using Visifire.Commons;
using Visifire.Charts;

namespace LORVAVEX.Common.Graph.DispersionGraph
{
    public partial class DispersionGraphPanel : Graph
    {
        /// <summary>
        /// The enum values are serialized by name through their EnumMember attributes. Each value
        /// selects which corrections PrepareAndRenderPredictionCurves adds to the base predicted
        /// scores.
        /// </summary>
        [DataContract]
        public enum PredictionCurveType
        {
            [EnumMember] Male,
            [EnumMember] Female,
            [EnumMember] MaleDyslexia,
            [EnumMember] FemaleDyslexia,
            [EnumMember] MaleSecondYear,
            [EnumMember] FemaleSecondYear,
            [EnumMember] MaleDyslexiaSecondYear,
            [EnumMember] FemaleDyslexiaSecondYear
        }

        /// <summary>
        /// One selectable entry in the prediction-curve picker. CurveName is also the key stored in
        /// the Model to restore the selection, and it is searched for a marker of repeated-year
        /// curves.
        /// </summary>
        public class PredictionCurveSelection : INotifyPropertyChanged
        {
            public string CurveName
            {
                get { return _curveName; }
                set
                {
                    // Each setter returns early when the value is unchanged, so PropertyChanged
                    // fires only on a real change.
                    if (string.Equals(_curveName, value)) return;
                    _curveName = value;
                    OnPropertyChanged("CurveName");
                }
            }

            public PredictionCurveType Curve
            {
                get { return _curve; }
                set
                {
                    if (_curve == value) return;
                    _curve = value;
                    OnPropertyChanged("Curve");
                }
            }

            public bool Selected
            {
                get { return _selected; }
                set
                {
                    if (_selected == value) return;
                    _selected = value;
                    OnPropertyChanged("Selected");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private string _curveName;
            private PredictionCurveType _curve;
            private bool _selected;

            public virtual void OnPropertyChanged(string propertyName)
            {
                // The handler is copied to a local first, so an unsubscribe between the null check
                // and the call cannot leave a null delegate to invoke.
                var handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
            }

            private string _additionalDescription;

            public string AdditionalDescription
            {
                get { return _additionalDescription; }
                set
                {
                    if (string.Equals(_additionalDescription, value)) return;
                    _additionalDescription = value;
                    OnPropertyChanged("AdditionalDescription");
                }
            }
        }

        /// <summary>
        /// Holds, for one year, the average gap between neighbouring values of the entry-scale and
        /// exit-scale models. RenderGraphSeries uses these gaps as the jitter width in 100/15 mode.
        /// </summary>
        protected class Model10015AvgRange
        {
            public int Year { get; set; }
            public double SpRange { get; set; }
            public double GimRange { get; set; }
        }

        /// <summary>
        /// Carries per-rebuild state from InferGraphMetadata into every RenderGraphSeries call.
        /// This state is the axis bounds used for clamping, one shared Random, the per-year jitter
        /// widths and the trait names used to read scores from students.
        /// </summary>
        protected class GraphMetadata
        {
            /// <summary>
            /// The 0 to 200 defaults set in InferGraphMetadata are overwritten only in 100/15 mode.
            /// In raw mode the chart axes are fixed separately, and these fields are not read.
            /// </summary>
            public double MinExitScore;
            public double MaxExitScore;
            public double MinEntryScore;
            public double MaxEntryScore;
            /// <summary>
            /// A single Random instance is shared by all groups in one rebuild, so successive
            /// points draw successive values rather than repeating the same sequence.
            /// </summary>
            public Random Random;
            public List<Model10015AvgRange> ModelList;

            /// <summary>
            /// These are trait keys used to index a Student's values. They are derived from the
            /// current scale, so they change between raw and 100/15 rebuilds.
            /// </summary>
            public string EntryScoreTrait;
            public string ExitScoreTrait;
        }

        /// <summary>
        /// Builds the view, the list of eight prediction curves and the initial curve selection,
        /// then hands the chart to the base class.
        /// </summary>
        public DispersionGraphPanel(Model model)
            : base((IGraphModel)model)
        {
            // The early return in the designer leaves every property below unset, including View,
            // Chart and the curve list.
            if (IsInDesignMode())
            {
                return;
            }

            GraphName = Properties.Resources.DispersionGraph;
            CanRaise2012ScaleIssue = true;
            AllowAsync = true;
            // The grouping control inside the view is bound to the base class's
            // StudentGroupingViewModel, so group changes flow back into MakeGraph's groups
            // argument.
            DispersionGraphPanelView view = new DispersionGraphPanelView
                {
                    DataContext = this,
                    GroupingControl = {ViewModel = StudentGroupingViewModel}
                };
            // The order of this list is the order shown to the user, and it differs from the
            // enum's declaration order. The first entry, the male curve without dyslexia, is the
            // fallback selection.
            AvailablePredictionCurves = new List<PredictionCurveSelection>()
            {
                new PredictionCurveSelection()
                {
                    Curve = PredictionCurveType.Male,
                    CurveName = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_Curve_Chlopcy,
                    AdditionalDescription = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_dla_chłopców_bez_dysleksji
                },
                new PredictionCurveSelection()
                {
                    Curve = PredictionCurveType.MaleDyslexia,
                    CurveName = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_Curve_Chlopcy_z_dysleksja,
                    AdditionalDescription = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_dla_chłopców_z_dysleksją
                },
                new PredictionCurveSelection()
                {
                    Curve = PredictionCurveType.Female,
                    CurveName = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_Curve_Dziewczeta,
                    AdditionalDescription = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_dla_dziewcząt_bez_dysleksji
                },
                new PredictionCurveSelection()
                {
                    Curve = PredictionCurveType.FemaleDyslexia,
                    CurveName = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_Dziewczeta_z_dysleksja,
                    AdditionalDescription = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_dla_dziewcząt_z_dysleksją
                },
                new PredictionCurveSelection()
                {
                    Curve = PredictionCurveType.MaleSecondYear,
                    CurveName = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_Chłopcy__drugoroczni,
                    AdditionalDescription = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_dla_drugorocznych_chłopców_bez_dysleksji
                },
                new PredictionCurveSelection()
                {
                    Curve = PredictionCurveType.MaleDyslexiaSecondYear,
                    CurveName = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_Chłopcy_z_dysleksją__drugoroczni,
                    AdditionalDescription = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_dla_drugorocznych_chłopców_z_dysleksją
                },
                new PredictionCurveSelection()
                {
                    Curve = PredictionCurveType.FemaleSecondYear,
                    CurveName = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_Dziewczęta__drugoroczne,
                    AdditionalDescription = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_dla_drugorocznych_dziewcząt_bez_dysleksji
                },
                new PredictionCurveSelection()
                {
                    Curve = PredictionCurveType.FemaleDyslexiaSecondYear,
                    CurveName = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_Dziewczęta_z_dysleksją__drugoroczne,
                    AdditionalDescription = Properties.Resources.DispersionGraphPanel_DispersionGraphPanel_dla_drugorocznych_dziewcząt_z_dysleksją
                }
            };
            // The field is assigned directly rather than through the property, so restoring the
            // saved curve name neither writes back to the Model nor requests a refresh. An unknown
            // or null saved name falls back to the first curve.
            _selectedPredictionCurve =
                AvailablePredictionCurves.FirstOrDefault(x => x.CurveName == ((Model)Data).SelectedPredictionCurve)
                ?? AvailablePredictionCurves.FirstOrDefault();

            // View and Chart are set only after the curve list exists. InitializeChartEvents runs
            // last, when Chart is no longer null.
            View = view;
            Chart = view.dispersionChart;
            InitializeChartEvents();
        }

        /// <summary>
        /// Lets the panel be created from a PanelModel by casting it to Model and reusing the main
        /// constructor.
        /// </summary>
        public DispersionGraphPanel(PanelModel model)
            : this((Model) model)
        {
        }

        /// <summary>
        /// Passes a null model. Only the design-mode early return keeps the main constructor from
        /// reading Data.
        /// </summary>
        public DispersionGraphPanel()
            : this(null)
        {
        }

        #region BindableProperties

        /// <summary>
        /// Persisted in the Model. When true, RenderGraphSeries spreads overlapping points with
        /// random jitter.
        /// </summary>
        public bool ResultDispersionSelected
        {
            get { return ((Model)Data).ResultDispersionSelected; }
            set
            {
                // The equality check runs before any write, so a rebind with the same value does
                // not trigger a redraw.
                if (ResultDispersionSelected == value) return;
                ((Model)Data).ResultDispersionSelected = value;
                // The rebuild is requested before the change notification. A handler reacting to
                // the notification therefore already sees a refresh pending.
                RequestRefresh();

                OnPropertyChanged("ResultDispersionSelected");
            }
        }

        public bool PredictedCurveSelected
        {
            get { return ((Model)Data).PredictedCurveSelected; }
            set
            {
                if (PredictedCurveSelected == value) return;
                ((Model)Data).PredictedCurveSelected = value;
                RequestRefresh();
                OnPropertyChanged("PredictedCurveSelected");
            }
        }

        private List<PredictionCurveSelection> _availablePredictionCurves;
        public List<PredictionCurveSelection> AvailablePredictionCurves
        {
            get { return _availablePredictionCurves; }
            set
            {
                if (ReferenceEquals(_availablePredictionCurves, value)) return;
                _availablePredictionCurves = value;
                OnPropertyChanged("AvailablePredictionCurves");
            }
        }

        private PredictionCurveSelection _selectedPredictionCurve;
        /// <summary>
        /// Setting a curve stores only its CurveName in the Model. A null value stores null, which
        /// makes the next constructor fall back to the first curve.
        /// </summary>
        public PredictionCurveSelection SelectedPredictionCurve
        {
            get { return _selectedPredictionCurve; }
            set
            {
                if (ReferenceEquals(_selectedPredictionCurve, value)) return;
                if (Equals(_selectedPredictionCurve, value)) return;
                _selectedPredictionCurve = value;
                OnPropertyChanged("SelectedPredictionCurve");
                ((Model)Data).SelectedPredictionCurve = value != null ? value.CurveName : null;
                RequestRefresh();
            }
        }

        private bool _shapesSelected = false;
        /// <summary>
        /// Unlike the other toggles, this one lives only in the panel field and is not written to
        /// the Model. It starts false for every new panel.
        /// </summary>
        public bool ShapesSelected
        {
            get { return _shapesSelected; }
            set
            {
                if (_shapesSelected == value) return;
                _shapesSelected = value;
                OnPropertyChanged("ShapesSelected");
                RequestRefresh();
            }
        }

        /// <summary>
        /// Persisted. In 100/15 mode it makes the axis bounds fit the plotted students instead of
        /// the registry models. It has no effect in raw mode.
        /// </summary>
        public bool ScaleToMyData
        {
            get { return ((Model)Data).ScaleToMyData; }
            set
            {
                if (ScaleToMyData == value) return;
                ((Model)Data).ScaleToMyData = value;
                RequestRefresh();
                OnPropertyChanged("ScaleToMyData");
            }
        }

        /// <summary>
        /// Persisted. In 100/15 mode it makes both axes symmetric around 100; see
        /// ApplyAxisBoundaries.
        /// </summary>
        public bool Force100AtCenter
        {
            get { return ((Model)Data).Force100AtCenter; }
            set
            {
                if (Force100AtCenter == value) return;
                ((Model)Data).Force100AtCenter = value;
                RequestRefresh();
                OnPropertyChanged("Force100AtCenter");
            }
        }

        private Exam _entryExam;
        /// <summary>
        /// Resolves the entry exam from the current Level and caches it. Setting null clears the
        /// cache, so the next read looks it up again.
        /// </summary>
        public Exam EntryExam
        {
            get
            {
                if (_entryExam != null) return _entryExam;
                // GetAllInstances is called only when the cache is empty, so repeated reads within
                // one rebuild reuse the same Exam.
                var exams = ServiceLocator.Current.GetAllInstances<Exam>();
                // Each level maps to the exam whose result serves as that level's entry score.
                // Single throws if no exam, or more than one, has the ID.
                switch (Level)
                {
                    case Exam.ExamLevel.Sp:
                        _entryExam = exams.Single(e => e.ID.Equals("obut"));
                        return _entryExam;
                    case Exam.ExamLevel.Gim:
                        _entryExam = exams.Single(e => e.ID.Equals("sp"));
                        return _entryExam;
                    case Exam.ExamLevel.Mat:
                        _entryExam = exams.Single(e => e.ID.Equals("gmp"));
                        return _entryExam;
                    default:
                        // A Level outside Sp, Gim and Mat throws here. That failure surfaces from
                        // anything that reads EntryExam, including UpdateLabels and the tooltips.
                        throw new ArgumentOutOfRangeException();
                }
            }
            set
            {
                if (ReferenceEquals(_entryExam, value)) return;
                _entryExam = value;
                OnPropertyChanged("EntryExam");
            }
        }

        #endregion BindableProperties

        /// <summary>
        /// Rebuilds the chart for the given groups and source years. The steps run in order:
        /// metadata and axes, then one scatter series per group, then axis labels, then optional
        /// prediction curves.
        /// </summary>
        public override void MakeGraph(List<IStudentGroup> groups, List<int> sourceYears)
        {
            // Clearing the cached exam makes the metadata below resolve the entry exam for the
            // current Level, in case Level changed since the last rebuild.
            EntryExam = null;
            var m = InferGraphMetadata(Chart, sourceYears, groups);

            foreach (var g in groups)
            {
                Brush currentBrush;

                // A group that already has a brush keeps it across rebuilds. Otherwise the shared
                // Colors enumerator is advanced by one for this group.
                if (GroupsAndBrushes.ContainsKey(g.Label))
                {
                    currentBrush = GroupsAndBrushes[g.Label];
                }
                else
                {
                    Colors.MoveNext();
                    currentBrush = Colors.Current;
                }

                var marker = MarkerTypes.Square;
                // In shapes mode, groups are told apart by marker shape alone, and every series is
                // drawn in DimGray, overriding the brush chosen above.
                if (ShapesSelected)
                {
                    if (GroupsAndShapes.ContainsKey(g.Label))
                    {
                        marker = GroupsAndShapes[g.Label];
                    }
                    else
                    {
                        Shapes.MoveNext();
                        marker = Shapes.Current;
                    }

                    currentBrush = Brushes.DimGray;
                }

                // Fixed potential colours apply only when groups are not split per source, or
                // there is a single source. Otherwise every group keeps its own brush.
                if ((Data.GroupingModel.IsSeparate == false) || Data.GroupingModel.Sources.Count == 1)
                {
                    // Under the potential grouping, a label containing the low, medium or high
                    // potential text is drawn in gold, steel blue or crimson. Any other label
                    // keeps currentBrush. These fixed colours replace DimGray even in shapes mode.
                    if (Data.GroupingModel.CurrentStudentGrouping.Name.Equals(Properties.Resources.DispersionGraphPanel_MakeGraph_Potencjał))
                    {
                        if (g.Label.ToLower().Contains(Properties.Resources.DispersionGraphPanel_MakeGraph_Potencjał_niski.ToLower()))
                        {
                            RenderGraphSeries(Chart, m, Brushes.Gold, g, marker);
                        }
                        else if (g.Label.ToLower().Contains(Properties.Resources.DispersionGraphPanel_MakeGraph_Potencjał_średni.ToLower()))
                        {
                            RenderGraphSeries(Chart, m, Brushes.SteelBlue, g, marker);
                        }
                        else if (g.Label.ToLower().Contains(Properties.Resources.DispersionGraphPanel_MakeGraph_Potencjał_wysoki.ToLower()))
                        {
                            RenderGraphSeries(Chart, m, Brushes.Crimson, g, marker);
                        }
                        else
                        {
                            RenderGraphSeries(Chart, m, currentBrush, g, marker);
                        }
                    }
                    else
                    {
                        RenderGraphSeries(Chart, m, currentBrush, g, marker);
                    }
                }
                else
                {
                    RenderGraphSeries(Chart, m, currentBrush, g, marker);
                }
            }

            // Called here a second time, after InferGraphMetadata already set the labels. The
            // labels are unchanged, because neither EntryExam nor the scale changes in between.
            UpdateLabels();

            // #### Prediction Curve START ####
            if (PredictedCurveSelected)
            {
                // The string passed to the processor is "100/15" or "raw", matching the scale
                // shown.
                string scaleSelected = Scale10015Selected ? "100/15" : "raw";
                // One curve is drawn for each school type and source year. For example, two school
                // types and three years give up to six curves, fewer when a model is missing.
                var sourceSchoolTypes = GetSourceSchoolTypes();
                foreach (var schoolType in sourceSchoolTypes)
                {
                    foreach (var year in sourceYears)
                    {
                        PrepareAndRenderPredictionCurves(scaleSelected, year, Chart, schoolType);
                    }
                }
            }
            // #### Prediction Curve END ####
        }

        #region Private Methods

        /// <summary>
        /// Builds the X label from the entry exam and the Y label from the selected exam, appending
        /// the in-scale suffix to both in 100/15 mode.
        /// </summary>
        private void UpdateLabels()
        {
            var inScale = LORVAVEX.Common.Properties.Resources.InScale10015;
            XAxisLabel = LORVAVEX.Common.Properties.Resources.GimResult + EntryExam.ShortName;
            YAxisLabel = LORVAVEX.Common.Properties.Resources.GimResult;
            YAxisLabel += SelectedExam.ShortName;

            if (Scale10015Selected)
            {
                XAxisLabel += inScale;
                YAxisLabel += inScale;
            }
        }

        /// <summary>
        /// Resolves the trait names for the current scale and fills GraphMetadata. It also writes
        /// the axis ranges straight into the chart's first X and Y axes.
        /// </summary>
        private GraphMetadata InferGraphMetadata(Chart chart, ICollection<int> sourceYears, IEnumerable<IStudentGroup> groups)
        {
            // The scale name chosen here is passed into GetExitScoreTrait for both exams, so the
            // traits read raw or scaled scores to match the axes.
            string tempScale = Scale10015Selected ? LORVAVEX.Common.Properties.Resources.Scale10015 : LORVAVEX.Common.Properties.Resources.ScaleRaw;
            GraphMetadata m = new GraphMetadata()
            {
                EntryScoreTrait = EntryExam.GetExitScoreTrait(tempScale, ""),
                ExitScoreTrait = SelectedExam.GetExitScoreTrait(tempScale, ""),
                MinExitScore = 0,
                MinEntryScore = 0,
                MaxEntryScore = 200,
                MaxExitScore = 200,
                Random = new Random(),
                ModelList = GetModel10015AvgRanges(sourceYears)
            };

            // The labels are set here because this method runs before any series is added.
            UpdateLabels();

            // Only the 100/15 scale computes bounds. Raw mode uses fixed ranges that sit just
            // above the raw maxima clamped in RenderGraphSeries, 40 on X and 50 on Y.
            if (Scale10015Selected)
            {
                // Calculate minimum and maximum, then apply

                if (ScaleToMyData)
                {
                    // The two bound sources differ: the students' own plotted scores, or the full
                    // spread of the registry models for each source year.
                    CalculateAxisBoundariesWithMyData(m, groups);
                }
                else
                {
                    CalculateAxisBoundaries(m, sourceYears);
                }

                chart.AxesX[0].AxisMinimum = m.MinEntryScore;
                chart.AxesX[0].AxisMaximum = m.MaxEntryScore;

                chart.AxesY[0].AxisMinimum = m.MinExitScore;
                chart.AxesY[0].AxisMaximum = m.MaxExitScore;
            }
            else
            {
                // Fixed raw-point axes. X runs 0 to 42 and Y runs 0 to 52, leaving room above the
                // jitter clamps of 39.8 and 49.8.
                chart.AxesX[0].AxisMinimum = 0;
                chart.AxesX[0].AxisMaximum = 42;
                chart.AxesY[0].AxisMinimum = 0;
                chart.AxesY[0].AxisMaximum = 52;
            }

            return m;
        }

        /// <summary>
        /// Finds the overall minimum and maximum of the entry and exit 100/15 models across all
        /// source years and school types, then rounds them in ApplyAxisBoundaries.
        /// </summary>
        private void CalculateAxisBoundaries(GraphMetadata metadata, IEnumerable<int> sourceYears)
        {
            var iterMaxExitModel = double.NegativeInfinity;
            var iterMinExitModel = double.PositiveInfinity;
            var iterMaxEntryModel = double.NegativeInfinity;
            var iterMinEntryModel = double.PositiveInfinity;
            // Materialized once, because the list is enumerated twice for every year.
            var sts = GetSourceSchoolTypes().ToList();

            foreach (int year in sourceYears)
            {
                // Missing exit and entry models are dropped.
                var gimModels = sts.Select(st => GetExit10015Model(year, st)).Where(model => model != null).ToList();
                var spModels = sts.Select(st => GetEntry10015Model(year, st)).Where(model => model != null).ToList();

                // A year counts only if both an exit and an entry model exist for some school
                // type. A year with only one side contributes to neither axis.
                if (gimModels.Any() && spModels.Any())
                {
                    double max, min;
                    max = gimModels.Max(e => e.Max());
                    min = gimModels.Min(e => e.Min());
                    if (max > iterMaxExitModel) iterMaxExitModel = max;
                    if (min < iterMinExitModel) iterMinExitModel = min;

                    max = spModels.Max(e => e.Max());
                    min = spModels.Min(e => e.Min());
                    if (max > iterMaxEntryModel) iterMaxEntryModel = max;
                    if (min < iterMinEntryModel) iterMinEntryModel = min;
                }
            }

            // When no year had both models, every bound becomes 100. ApplyAxisBoundaries then
            // gives 100 to 110 on both axes, or 90 to 110 with Force100AtCenter.
            if (double.IsNegativeInfinity(iterMaxExitModel)) iterMaxExitModel = 100;
            if (double.IsPositiveInfinity(iterMinExitModel)) iterMinExitModel = 100;
            if (double.IsNegativeInfinity(iterMaxEntryModel)) iterMaxEntryModel = 100;
            if (double.IsPositiveInfinity(iterMinEntryModel)) iterMinEntryModel = 100;

            ApplyAxisBoundaries(metadata, iterMaxEntryModel, iterMinEntryModel, iterMaxExitModel, iterMinExitModel);
        }

        /// <summary>
        /// Derives the bounds from the students actually plotted, taking the entry score for X and
        /// the exit score for Y over all groups.
        /// </summary>
        private void CalculateAxisBoundariesWithMyData(GraphMetadata metadata, IEnumerable<IStudentGroup> groups)
        {
            double maxGim = double.NegativeInfinity;
            double minGim = double.PositiveInfinity;
            double maxSp = double.NegativeInfinity;
            double minSp = double.PositiveInfinity;

            foreach (IStudentGroup group in groups)
            {
                // Students missing either score are not plotted, so they are left out here.
                var plotted = group.Students.Where(s => s[metadata.EntryScoreTrait] != null && s[metadata.ExitScoreTrait] != null).ToList();
                // A group without any student who has both scores is skipped, so it cannot widen
                // the bounds.
                if (!plotted.Any())
                    continue;

                maxSp = Math.Max(maxSp, plotted.Max(s => Convert.ToDouble(s[metadata.EntryScoreTrait])));
                minSp = Math.Min(minSp, plotted.Min(s => Convert.ToDouble(s[metadata.EntryScoreTrait])));
                maxGim = Math.Max(maxGim, plotted.Max(s => Convert.ToDouble(s[metadata.ExitScoreTrait])));
                minGim = Math.Min(minGim, plotted.Min(s => Convert.ToDouble(s[metadata.ExitScoreTrait])));
            }

            // The argument order is entry max, entry min, exit max, exit min, which matches
            // ApplyAxisBoundaries' parameters.
            ApplyAxisBoundaries(metadata, maxSp, minSp, maxGim, minGim);
        }

        /// <summary>
        /// Rounds the raw bounds out to multiples of ten and stores them in the metadata. The
        /// result is used for the chart axes and for clamping jittered points.
        /// </summary>
        private void ApplyAxisBoundaries(GraphMetadata metadata, double entryScoreMax, double entryScoreMin, double exitScoreMax, double exitScoreMin)
        {
            if (Force100AtCenter)
            {
                // The half-range is the larger distance from 100 to either extreme. For example,
                // an exit max of 137 and min of 72 give max(37, 28) = 37.
                double halfRangeY = Math.Max(exitScoreMax - 100d, 100d - exitScoreMin);
                double halfRangeX = Math.Max(entryScoreMax - 100d, 100d - entryScoreMin);

                // Rounds up to the next multiple of ten, strictly above, so 37 becomes 40 and an
                // exact 30 also becomes 40. With 37 this gives an axis of 60 to 140.
                halfRangeY += 10 - halfRangeY % 10;
                halfRangeX += 10 - halfRangeX % 10;

                metadata.MaxExitScore = 100d + halfRangeY;
                metadata.MinExitScore = 100d - halfRangeY;
                metadata.MaxEntryScore = 100d + halfRangeX;
                metadata.MinEntryScore = 100d - halfRangeX;
            }
            else
            {
                // The maximum always moves up to the next multiple of ten, so 137 becomes 140 and
                // 140 becomes 150. The minimum moves down to a multiple of ten, so 63 becomes 60,
                // and 60 stays.
                metadata.MaxExitScore = exitScoreMax + 10d - exitScoreMax % 10d;
                metadata.MinExitScore = exitScoreMin - (exitScoreMin % 10);
                metadata.MaxEntryScore = entryScoreMax + 10 - (entryScoreMax % 10);
                metadata.MinEntryScore = entryScoreMin - (entryScoreMin % 10);
            }
        }

        /// <summary>
        /// Fetches the predicted-score model and group corrections for one exit year and school
        /// type, adds the corrections for the selected curve and draws it.
        /// </summary>
        private void PrepareAndRenderPredictionCurves(string scaleSelected, int year, Chart chart, SchoolType schoolType)
        {
            // Repeated-year curves are recognized by a substring of their display name, not by
            // their enum value. Renaming the resource text changes this test.
            var repeatedYear = SelectedPredictionCurve.CurveName.Contains("drugoroczn");

            // The entry year is found by going back the length of the curriculum, plus one more
            // year for repeaters. For example, exit year 2015 with a three-year curriculum gives
            // 2012, or 2011 for a repeater.
            int passYear = year - School.GetCurriculumDuration(schoolType) - (repeatedYear ? 1 : 0);

            var predictions = LORVAVEXProcessor.Models.PredictedScores(
                passYear,
                year,
                SelectedExam,
                scaleSelected,
                schoolType);
            var correction = LORVAVEXProcessor.Models.Corrections(
                passYear,
                year,
                SelectedExam,
                scaleSelected,
                schoolType);

            // When no model or correction exists for this pair of years, the curve is skipped
            // silently, with no issue raised.
            if (predictions == null || !correction.HasValue) return;

            string context = SelectedPredictionCurve.AdditionalDescription;
            double correctionValue = 0d;
            // Female cases add the female correction and dyslexia cases add the exit dyslexia
            // correction. Both are summed when they apply together, and every case then jumps to
            // the Male case to draw. The second-year variants add the same corrections as their
            // first-year counterparts; they differ only through passYear.
            switch (SelectedPredictionCurve.Curve)
            {
                case PredictionCurveType.FemaleDyslexiaSecondYear:
                    correctionValue += correction.Value.DyslexiaExit + correction.Value.Female;
                    goto case PredictionCurveType.Male;
                case PredictionCurveType.MaleDyslexiaSecondYear:
                    correctionValue += correction.Value.DyslexiaExit;
                    goto case PredictionCurveType.Male;
                case PredictionCurveType.FemaleSecondYear:
                    correctionValue += correction.Value.Female;
                    goto case PredictionCurveType.Male;
                case PredictionCurveType.FemaleDyslexia:
                    correctionValue += correction.Value.DyslexiaExit + correction.Value.Female;
                    goto case PredictionCurveType.Male;
                case PredictionCurveType.MaleDyslexia:
                    correctionValue += correction.Value.DyslexiaExit;
                    goto case PredictionCurveType.Male;
                // Any enum value without a case throws here.
                default:
                    throw new ArgumentOutOfRangeException("scaleSelected");
                case PredictionCurveType.Female:
                    correctionValue += correction.Value.Female;
                    goto case PredictionCurveType.Male;
                case PredictionCurveType.MaleSecondYear:
                case PredictionCurveType.Male:
                    // A non-empty description is wrapped as " (text)" before being formatted into
                    // the legend text.
                    if (!string.IsNullOrEmpty(context))
                        context = string.Format(" ({0})", context);
                    DrawPredictionCurve(chart, year, schoolType, predictions, correctionValue, context);
                    break;
            }
        }

        /// <summary>
        /// Draws one predicted-score line. It trims the flat runs at both ends of the model and
        /// adds the correction to every Y value.
        /// </summary>
        private void DrawPredictionCurve(Chart chart, int year, SchoolType schoolType, double[] predictedValueModel, double correction, string additionalDescription)
        { 
            var ds = new DataSeries
            {
                RenderAs = RenderAs.Line,
                IncludeDataPointsInLegend = false,
                ShowInLegend = true,
                LineThickness = 2,
                MarkerEnabled = false,
                LegendText = string.Format(Properties.Resources.DispersionGraphPanel_DrawPredictionCurve_Krzywa_przewidywanego_wyniku, year, additionalDescription),
                LegendMarkerType = MarkerTypes.Square,
                Legend = chart.Legends[0].Name,
            };

            // In 100/15 mode, each index of the prediction model is mapped to X through the entry
            // model at the same index. In raw mode the index itself is the raw entry score.
            var entryModel = GetEntry10015Model(year, schoolType);
            int idx = 0;
            // Skips the leading run of equal values. For [5, 5, 5, 6, 7, 8, 8] it stops at index
            // 2, the last 5 before the rise.
            for (; idx < predictedValueModel.Length - 1; idx++)
            {
                if (Math.Abs(predictedValueModel[idx] - predictedValueModel[idx + 1]) > 1e-8)
                    break;
            }

            // Skips the trailing flat run using a looser tolerance of 0.01. For the same array it
            // stops at index 5, the first 8. Only points 2 to 5 are drawn.
            int endIdx = predictedValueModel.Length - 1;
            for (; endIdx > 0; endIdx--)
            {
                if (Math.Abs(predictedValueModel[endIdx] - predictedValueModel[endIdx - 1]) > 0.01)
                    break;
            }

            // When every value is equal, the start index ends at the last element and the end
            // index at 0, so no points are added. The series is still added to the chart.
            while (idx <= endIdx)
            {
                ds.DataPoints.Add(new DataPoint()
                {
                    XValue = Scale10015Selected ? entryModel[idx] : idx,
                    YValue = predictedValueModel[idx] + correction,
                    ToolTipText = string.Format(Properties.Resources.DispersionGraphPanel_DrawPredictionCurve_, EntryExam.ShortName, SelectedExam.ShortName)
                });
                idx++;
            }

            // The series is added to the chart without any check that it contains points.
            chart.Series.Add(ds);
        }

        /// <summary>
        /// Looks up the entry-score 100/15 model for a year from the registry. The key is formed
        /// from a school-type-specific prefix plus the year.
        /// </summary>
        private static double[] GetEntry10015Model(int year, SchoolType schoolType)
        {
            var mod = ServiceLocator.Current.GetInstance<IModelRegistry>();
            switch (schoolType)
            {
                case SchoolType.Gimnazjum:
                    return mod.Get<double[]>("sp.100/15." + year);
                case SchoolType.Liceum:
                    return mod.Get<double[]>("mat.gmp.L.100/15." + year);
                case SchoolType.Technikum:
                    return mod.Get<double[]>("mat.gmp.T.100/15." + year);
                case SchoolType.Podstawowa:
                    return mod.Get<double[]>("sp.obut.100/15." + year);
                default:
                    throw new ArgumentOutOfRangeException("schoolType");
            }
        }

        /// <summary>
        /// Looks up the exit-score 100/15 model. For Gimnazjum the key also contains the selected
        /// exam's ID, so it changes with SelectedExam.
        /// </summary>
        private double[] GetExit10015Model(int year, SchoolType schoolType)
        {
            var mod = ServiceLocator.Current.GetInstance<IModelRegistry>();
            switch (schoolType)
            {
                case SchoolType.Gimnazjum:
                    return mod.Get<double[]>("gim." + SelectedExam.ID + ".100/15." + year);
                case SchoolType.Liceum:
                    return mod.Get<double[]>("mat.mma.L.100/15." + year);
                case SchoolType.Technikum:
                    return mod.Get<double[]>("mat.mma.T.100/15." + year);
                case SchoolType.Podstawowa:
                    return mod.Get<double[]>("sp.sp.100/15." + year);
                default:
                    throw new ArgumentOutOfRangeException("schoolType");
            }
        }

        /// <summary>
        /// Adds one scatter series for a group. It skips students outside the exam's years, reports
        /// missing scores as issues, jitters points when enabled and builds a tooltip from the
        /// unjittered scores.
        /// </summary>
        private void RenderGraphSeries(Chart chart, GraphMetadata m, Brush color, IStudentGroup studentGroup, MarkerTypes marker = MarkerTypes.Square)
        {
            var dataSeries = new DataSeries
            {
                RenderAs = RenderAs.Point,
                LegendText = studentGroup.Label,
                LightingEnabled = false,
                Color = color,
                ShowInLegend = true,
                IncludeDataPointsInLegend = false,
                LegendMarkerType = marker,
                MarkerType = ShapesSelected ? marker : MarkerTypes.Circle,
                Legend = chart.Legends[0].Name,
                MarkerSize = 5
            };

            // Every student in the group is checked in turn. A student can be skipped by year, by
            // scale or by a missing score.
            foreach (var st in studentGroup.Students)
            {
                // Students whose school year ends before the exam's first year are skipped.
                if (st.SchoolYear.EndYear < SelectedExam.FromYear)
                    continue;
                // In raw mode, only students whose school year ends in 2011 or earlier are
                // plotted. In 100/15 mode every remaining student is plotted.
                if (!(st.SchoolYear.EndYear > 2011 && !Scale10015Selected))
                {
                    // A missing score adds a data issue instead of a point. The flag passed is
                    // true when the entry score exists, which means the exit score is the missing
                    // one.
                    if (st[m.EntryScoreTrait] == null || st[m.ExitScoreTrait] == null)
                    {
                        GenerateNoDataIssue(studentGroup, st, st[m.EntryScoreTrait] != null);
                        continue;
                    }

                    // These values may be jittered and clamped below. The tooltips reread the
                    // stored scores, so they always show the true values.
                    double xValue = Convert.ToDouble(st[m.EntryScoreTrait]);
                    double yValue = Convert.ToDouble(st[m.ExitScoreTrait]);

                    // Jitter separates students with identical scores, which would otherwise draw
                    // as a single point.
                    if (ResultDispersionSelected)
                    {
                        if (!Scale10015Selected)
                        {
                            // Raw scores get a uniform offset in [-0.5, 0.5) on each axis. Only
                            // the upper side is clamped, to 39.8 on X and 49.8 on Y.
                            double random;
                            random = m.Random.NextDouble() - 0.5;
                            xValue += random;
                            random = m.Random.NextDouble() - 0.5;
                            yValue += random;
                            if (yValue >= 50)
                                yValue = 49.8;
                            if (xValue >= 40)
                                xValue = 39.8;
                        }
                        else
                        {
                            // The jitter width defaults to 1 when no model range exists for the
                            // student's year. If several entries match the year, the last one
                            // wins.
                            double rangePerRegionSp = 1, rangePerRegionGim = 1;
                            foreach (var serie in m.ModelList)
                            {
                                if (serie.Year == st.SchoolYear.EndYear)
                                {
                                    rangePerRegionSp = serie.SpRange;
                                    rangePerRegionGim = serie.GimRange;
                                }
                            }

                            // The offset is uniform over one average model step centred on the
                            // score. For example, a width of 2.4 gives an offset in [-1.2, 1.2).
                            var random = m.Random.NextDouble() * rangePerRegionSp - rangePerRegionSp / 2;
                            xValue += random;
                            random = m.Random.NextDouble() * rangePerRegionGim - rangePerRegionGim / 2;
                            yValue += random;

                            // Points are kept 0.2 inside the axis bounds, so jitter cannot push a
                            // point onto or past the edge of the chart.
                            if (xValue >= m.MaxEntryScore)
                                xValue = m.MaxEntryScore - 0.2;
                            if (xValue <= m.MinEntryScore)
                                xValue = m.MinEntryScore + 0.2;

                            if (yValue >= m.MaxExitScore)
                                yValue = m.MaxExitScore - 0.2;
                            if (yValue <= m.MinExitScore)
                                yValue = m.MinExitScore + 0.2;
                        }
                    }

                    // The tooltips are formatted from the stored trait values rather than from
                    // xValue and yValue, so the jitter never shows in them.
                    string entryTooltip = string.Format(LORVAVEX.Common.Properties.Resources.ToolTipFormat, Convert.ToDouble(st[m.EntryScoreTrait]));
                    string exitTooltip = string.Format(LORVAVEX.Common.Properties.Resources.ToolTipFormat, Convert.ToDouble(st[m.ExitScoreTrait]));
                    string entryRawTooltip = string.Empty;
                    string exitRawTooltip = string.Empty;

                    // In 100/15 mode the tooltip also shows the raw points for each exam in
                    // parentheses.
                    if (Scale10015Selected)
                    {
                        entryRawTooltip = string.Format("({0} {1})", Convert.ToDouble(st[EntryExam.GetExitScoreTrait("raw", "")]), LORVAVEX.Common.Properties.Resources.PointAbbreviation);

                        // At the Mat level, the exit raw score is shown as two variants read from
                        // the "-p" and "-r" traits. A missing "-r" score is shown as a dash.
                        if (Level == Exam.ExamLevel.Mat)
                        {
                            var extendedScore = st[SelectedExam.GetExitScoreTrait("raw", "-r")];
                            string extendedScoreText = extendedScore != null ? Convert.ToDouble(extendedScore).ToString() : "-";

                            exitRawTooltip = string.Format("({0}-P: {1} {2}, {0}-R: {3} {2})",
                                SelectedExam.ShortName,
                                Convert.ToDouble(st[SelectedExam.GetExitScoreTrait("raw", "-p")]),
                                LORVAVEX.Common.Properties.Resources.PointAbbreviation,
                                extendedScoreText);
                        }
                        else
                        {
                            exitRawTooltip = string.Format("({0} {1})", Convert.ToDouble(st[SelectedExam.GetExitScoreTrait("raw", "")]), LORVAVEX.Common.Properties.Resources.PointAbbreviation);
                        }

                    }

                    // The student code prefix is added only when the trait is present and
                    // non-empty.
                    string studentCodeKey = st[LORVAVEX.Common.Properties.Resources.StudentCodeTrait] != null && !st[LORVAVEX.Common.Properties.Resources.StudentCodeTrait].Equals("")
                        ? string.Format(LORVAVEX.Common.Properties.Resources.DispersionGraphPanel_RenderGraphSeries_, st[LORVAVEX.Common.Properties.Resources.StudentCodeTrait])
                        : "";

                    dataSeries.DataPoints.Add(new DataPoint
                    {

                        XValue = xValue,
                        YValue = yValue,

                        ToolTipText = studentCodeKey + string.Format("{0}: {1} {2}  {3}: {4} {5}", EntryExam.ShortName, entryTooltip, entryRawTooltip, SelectedExam.ShortName, exitTooltip, exitRawTooltip)
                    });
                }
            }

            // A group with no plotted students adds no series, so it gets no legend entry either.
            if (dataSeries.DataPoints.Count > 0)
                chart.Series.Add(dataSeries);
        }

        /// <summary>
        /// Records a missing-score issue for a student. The message names the exam whose score is
        /// absent, and the issue carries an action that opens the student's class.
        /// </summary>
        private void GenerateNoDataIssue(IStudentGroup studentGroup, Student student, bool isGim)
        {
            var issue = new DataIssue
                {
                    Actions = new List<Tuple<string, Action>>(),
                    Code = isGim ? DataIssue.IssueCodes.NoGimData : DataIssue.IssueCodes.NoSpData,
                    Group = studentGroup,
                    Container = student.Class,
                    Message = isGim
                        ? string.Format(Properties.Resources.DispersionGraphPanel_GenerateNoDataIssue_Wynik_egzaminu_nie_jest_podany, SelectedExam.ShortName)
                        : string.Format(Properties.Resources.DispersionGraphPanel_GenerateNoDataIssue_Wynik_egzaminu_nie_jest_podany, EntryExam.ShortName),
                    Trait = null
                };
            // The action captures the issue itself and casts its Container to IGuid only when it
            // runs. It opens that container's tab through the workspace controller.
            issue.Actions.Add(new Tuple<string, Action>(Properties.Resources.DispersionGraphPanel_GenerateNoDataIssue_Gotodata, () => ServiceLocator.Current.GetInstance<IWorkspaceController>().OpenTab(issue.Container as IGuid)));
            // Issues go into TempIssues rather than being shown directly.
            TempIssues.Add(issue);
        }

        /// <summary>
        /// For each year, computes the mean difference between neighbouring values of the exit and
        /// entry models. For example, [90, 95, 102] gives gaps 5 and 7 and a mean of 6.
        /// </summary>
        private List<Model10015AvgRange> GetModel10015AvgRanges(IEnumerable<int> years)
        {
            var res = new List<Model10015AvgRange>();
            foreach (var year in years)
            {
                var registry = ServiceLocator.Current.GetInstance<IModelRegistry>();
                var traitG = LORVAVEX.Common.Properties.Resources.GimScoreTrait + SelectedExam.ID + LORVAVEX.Common.Properties.Resources.ScaleScoreTrait + Convert.ToString(year);
                var traitS = LORVAVEX.Common.Properties.Resources.SpScoreTrait + Convert.ToString(year);
                var modelGim = registry.Get<double[]>(traitG);
                var modelSp = registry.Get<double[]>(traitS);

                // Years where either model is missing get no entry, so RenderGraphSeries falls
                // back to a width of 1 for them.
                if (modelGim == null || modelSp == null)
                    continue;

                // A model with n values has n - 1 gaps. Average throws on an empty array, so each
                // model needs at least two values.
                var modelGimRange = new double[modelGim.Count() - 1];
                var modelSpRange = new double[modelSp.Count() - 1];
                for (int i = 0; i < modelGim.Count(); i++)
                {
                    if (i + 1 < modelGim.Count())
                        modelGimRange[i] = modelGim[i + 1] - modelGim[i];
                }

                for (int i = 0; i < modelSp.Count(); i++)
                {
                    if (i + 1 < modelSp.Count())
                        modelSpRange[i] = modelSp[i + 1] - modelSp[i];
                }

                // Only the mean gap is kept. Gaps are assumed uniform enough that one width per
                // year and axis suits every score.
                res.Add(new Model10015AvgRange { Year = year, GimRange = modelGimRange.Average(), SpRange = modelSpRange.Average() });
            }

            return res;
        }

        #endregion
    }
}
