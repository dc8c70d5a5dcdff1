/*
 * Draws a 100%-stacked column chart of how each student group's 100/15-scale scores fall into nine
 * stanine bands, shown either as nine series or merged into three potential bands (low, medium,
 * high). MakeGraph attaches the cached series for the current mode, empties the collections they
 * are bound to, then feeds each group through UpdateGraphData. UpdateGraphData counts scores
 * against fixed boundaries and appends one CountData per non-empty band, and because each series
 * is bound to its collection, those additions are what fill the chart. Groups with missing scores
 * also produce a DataIssue. The nested Model holds the panel settings, including the stanine flag
 * that MakeGraph and UpdateGraphData read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Media;
using LORVAVEX.Common.Processor;
using LORVAVEX.Common.Properties;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;
using Visifire.Charts;
using Visifire.Commons;
using Binding = System.Windows.Data.Binding;
using Exam = LORVAVEX.Core.Models.Exam;
using IStudentGroup = LORVAVEX.Core.Models.IStudentGroup;

namespace LORVAVEX.Common.Graph.Stacked10015Graph
{
    public class Stacked10015GraphPanel : Graph
    {
        #region Constants
        /// <summary>
        /// These two values are also the third and sixth entries of StanineBoundaries, so the
        /// three-stanine sums in UpdateGraphData split exactly here: below 88.75 is low, 111.25 and
        /// above is high.
        /// </summary>
        private const double LowBoundary = 88.75;
        private const double HighBoundary = 111.25;
        #endregion

        #region Fields
        /// <summary>
        /// Each series list is paired with its data list by position when binding, so series n
        /// always shows collection n; both are built on first use and reused by later rebuilds.
        /// </summary>
        private IList<DataSeries> _potentialDataSeries;
        private IList<IList<CountData>> _potentialData;
        private IList<DataSeries> _stanineDataSeries;
        /// <summary>
        /// Stays null until stanine mode is drawn for the first time, which is why MakeGraph checks
        /// it before clearing.
        /// </summary>
        private IList<IList<CountData>> _stanineData;
        #endregion

        public PanelModel PanelModel;

        private ObservableCollection<CountData> _highPotentialData;
        private ObservableCollection<CountData> _mediumPotentialData;
        private ObservableCollection<CountData> _lowPotentialData;
        /// <summary>
        /// Eight ascending, exclusive upper bounds for stanines 1 to 8; UpdateGraphData adds
        /// positive infinity as a ninth so every finite score lands in some stanine.
        /// </summary>
        private static readonly double[] StanineBoundaries = new[] { 73.75, 81.25, LowBoundary, 96.25, 103.75, HighBoundary, 118.75, 126.25 };
        #region Poperties

        /// <summary>
        ///     Pobrane wyniki uczniów
        /// </summary>
        public ObservableCollection<CountData> HighPotentialData
        {
            get { return _highPotentialData; }
            set
            {
                // Assigning the same instance is ignored, so a change notification is raised only
                // when the collection is really replaced; the other two collection properties
                // follow the same rule.
                if (_highPotentialData == value)
                {
                    return;
                }
                _highPotentialData = value;
                OnPropertyChanged("HighPotentialData");
            }
        }
        public ObservableCollection<CountData> MediumPotentialData
        {
            get { return _mediumPotentialData; }
            set
            {
                if (_mediumPotentialData == value)
                {
                    return;
                }
                _mediumPotentialData = value;
                OnPropertyChanged("MediumPotentialData");
            }
        }
        public ObservableCollection<CountData> LowPotentialData
        {
            get { return _lowPotentialData; }
            set
            {
                if (_lowPotentialData == value)
                {
                    return;
                }
                _lowPotentialData = value;
                OnPropertyChanged("LowPotentialData");
            }
        }
        
        /// <summary>
        ///     Czy wykres ma przedstawiać podział uczniów na staniny?
        /// </summary>
        public bool UseStanines
        {
            get
            {
                // The flag lives only on the model, so it is kept with the model's persisted
                // settings; the setter compares against the model's value and writes there too.
                return ((Model) Data).UseStanines;
            }
            set
            {
                if (UseStanines == value)
                {
                    return;
                }
                ((Model) Data).UseStanines = value;
                // The model is updated before RefreshGraph because MakeGraph and UpdateGraphData
                // read the flag from the model, not from this property.
                RefreshGraph();
                OnPropertyChanged("UseStanines");
            }
        }
        #endregion

        public Stacked10015GraphPanel(Model model)
            : base((IGraphModel)model)
        {
            // In the designer the constructor stops here, leaving the view, chart and collections
            // unset.
            if (IsInDesignMode())
            {
                return;
            }

            GraphName = Resources.Stacked10015GraphName;
            Show10015InDescription = true;
            Scale10015Selected = true;

            ShouldSetUpIssues = false;
            ShouldClearSeries = false;

            // These collections must exist before InitializePotentialSeries runs, since it
            // captures these exact instances into _potentialData and binds the series to them.
            HighPotentialData = new ObservableCollection<CountData>();
            MediumPotentialData = new ObservableCollection<CountData>();
            LowPotentialData = new ObservableCollection<CountData>();

            // The view gets this panel as its data context, and its grouping control gets the base
            // class's grouping view model.
            var stackedChartView = new Stacked10015GraphPanelView()
            {
                DataContext = this,
                GroupingControl =
                {
                    ViewModel = StudentGroupingViewModel
                }
            };
            View = stackedChartView;
            // Chart must be assigned before InitializeChartEvents and before any MakeGraph call,
            // since both work on it.
            Chart = stackedChartView.stackedChart;

            InitializeChartEvents();
        }

        public Stacked10015GraphPanel(PanelModel model)
            : this((Model)model)
        {
        }

        /// <summary>
        /// Wypełnia wykres grupami
        /// </summary>
        public override void MakeGraph(List<IStudentGroup> groups, List<int> sourceYears)
        {
            // Only the active mode's series are attached; the other mode's series stay built but
            // detached.
            Chart.Series.Clear();
            Chart.SnapsToDevicePixels = true;
            
            if (((Model)Data).UseStanines)
            {
                InitializeStanineSeries();
                Chart.Series.AddRange(_stanineDataSeries);
            }
            else
            {
                InitializePotentialSeries();
                Chart.Series.AddRange(_potentialDataSeries);
            }

            // Usunięcie wszystkich grup z danych do wykresu
            HighPotentialData.Clear();
            // Clearing the bound collections empties the existing series in place without
            // rebinding. The stanine collections are cleared as well, so items from an earlier
            // stanine drawing do not reappear after switching back.
            MediumPotentialData.Clear();
            LowPotentialData.Clear();
            if (_stanineData != null)
            {
                foreach (var data in _stanineData)
                {
                    data.Clear();
                }
            }
            // scoreTrait is the key used to read each student's score in UpdateGraphData.
            string scoreTrait = SelectedExam.GetExitScoreTrait("100/15", "");

            // Uzupełnienie serii grupami
            int i = 0;
            foreach (var group in groups)
            {
                UpdateGraphData(group, scoreTrait, ref i);
                i++;
            }
        }

        #region Series Initialization
        private void InitializePotentialSeries()
        {
            // Built only once; later calls just rebind the same collections.
            if (_potentialDataSeries == null)
            {
                // Low, Medium, High here must be in the same order as the series below, because
                // Zip pairs them by position.
                _potentialData = new List<IList<CountData>> {LowPotentialData, MediumPotentialData, HighPotentialData};
                _potentialDataSeries = new List<DataSeries>
                {
                    CreatePotentialSeries(Resources.StackedLowPotentialLegend, Resources.StackedLowPotentailToolTip, Brushes.Gold),
                    CreatePotentialSeries(Resources.StackedMediumPotentialLegend, Resources.StackedMediumPotentailToolTip, Brushes.SteelBlue),
                    CreatePotentialSeries(Resources.StackedHighPotentialLegend, Resources.StackedHighPotentailToolTip, Brushes.Crimson)
                };
            }
            // Binding each series' DataSource to its collection makes the chart follow later
            // additions and Clear calls with no further code.
            foreach (var dsDataPair in _potentialDataSeries.Zip(_potentialData, (ds, d) => new { DataSeries = ds, Data = d }))
            {
                var binding = new Binding { Source = dsDataPair.Data };
                dsDataPair.DataSeries.SetBinding(DataSeries.DataSourceProperty, binding);
            }
        }
        private void InitializeStanineSeries()
        {
            if (_stanineDataSeries == null)
            {
                _stanineData = new List<IList<CountData>>();
                _stanineDataSeries = new List<DataSeries>();
                // Nine brushes, one per stanine and three shades for each of the low, medium and
                // high bands, indexed by stanine number minus one.
                var brushes = new[]
                {
                        new SolidColorBrush(Color.FromRgb(168, 142, 0)),
                        new SolidColorBrush(Color.FromRgb(199, 168, 0)),
                        Brushes.Gold,
                        new SolidColorBrush(Color.FromRgb(40, 80, 112)),
                        new SolidColorBrush(Color.FromRgb(58, 111, 156)),
                        Brushes.SteelBlue,
                        new SolidColorBrush(Color.FromRgb(140, 11, 37)),
                        new SolidColorBrush(Color.FromRgb(176, 14, 46)),
                        Brushes.Crimson
                    };
                // The counter is zero-based, and legends and tooltips show stanine + 1, so the
                // labels run from 1 to 9.
                for (int stanine = 0; stanine < 9; stanine++)
                {
                    _stanineData.Add(new ObservableCollection<CountData>());
                    _stanineDataSeries.Add(
                        CreatePotentialSeries(string.Format("Stanin {0}", stanine + 1), string.Format("#AxisXLabel, Stanin {0}: #Percentage% (#YValue uczniów)", stanine + 1),
                            brushes[stanine]));
                }
            }
            
            foreach (var dsDataPair in _stanineDataSeries.Zip(_stanineData, (ds, d) => new { DataSeries = ds, Data = d }))
            {
                var binding = new Binding { Source = dsDataPair.Data };
                dsDataPair.DataSeries.SetBinding(DataSeries.DataSourceProperty, binding);
            }
        }

        /// <summary>
        /// Used for both modes. StackedColumn100 scales each X position's stack to 100%, so the
        /// columns show each band's share of a group rather than raw counts.
        /// </summary>
        private DataSeries CreatePotentialSeries(string legend, string tooltip, Brush color)
        {
            return new DataSeries
            {
                LegendText = legend,
                ToolTipText = tooltip,
                Color = color,
                RenderAs = RenderAs.StackedColumn100,
                LightingEnabled = false,
                LabelEnabled = true,
                LabelText = "#Percentage%",
                LabelStyle = LabelStyles.Inside,
                LabelFontSize = 12,
                SnapsToDevicePixels = true,
                AutoFitToPlotArea = true,
                BorderStyle = BorderStyles.Solid,
                BorderColor = color,
                BorderThickness = new System.Windows.Thickness(5),
                DataMappings = new DataMappingCollection {
				new DataMapping
					{
						// Maps CountData onto the chart: Group becomes the axis label, Count the
						// stacked value and Index the X position. Percent is not mapped; labels
						// use the chart's own #Percentage.
						MemberName = "AxisXLabel",
						Path = "Group"
					},
                new DataMapping
					{
						MemberName = "YValue",
						Path = "Count"
					},				
					new DataMapping
					{
						MemberName = "XValue",
						Path = "Index"
					}
				}
            };
        }
        #endregion

        #region Update graph data
        /// <summary>
        /// Uzupełnia dane wykresu wynikami uczniów z danej grupy
        /// </summary>
        /// <param name="studentGroup">Lista dzieci, z której mają zostać pobrane dane</param>
        private void UpdateGraphData(IStudentGroup studentGroup, string scoreTrait, ref int index)
        {
            string group = studentGroup.Label;

            // counters[i] holds the number of scores in stanine i + 1.
            var counters = new int[9];
            var bounds = new double[9];
            for (int i = 0; i < 9; i++)
            {
                // Only the ninth position falls beyond the eight boundaries, and it gets positive
                // infinity.
                bounds[i] = i < StanineBoundaries.Length ? StanineBoundaries[i] : double.PositiveInfinity;
            }
            // Students whose score is null are skipped here, so they are not part of total.
            foreach (double wynik in studentGroup.Students.Where(s => s[scoreTrait] != null).Select(s => Convert.ToDouble(s[scoreTrait])))
            {
                // Each score goes to the first stanine whose bound exceeds it. A score of 100 is
                // not below 73.75, 81.25, 88.75 or 96.25 but is below 103.75, so it lands in
                // counters[4] (stanine 5); exactly 88.75 lands in counters[3].
                for (int i = 0; i < bounds.Length; i++)
                {
                    if (wynik < bounds[i])
                    {
                        counters[i]++;
                        break;
                    }
                }
            }

            // Stanines 7 to 9 are high, 4 to 6 medium and 1 to 3 low. Counters 1,1,1,2,2,1,1,0,1
            // give low 3, medium 5, high 2 and total 10.
            int high = counters[8] + counters[7] + counters[6];
            int medium = counters[5] + counters[4] + counters[3];
            int low = counters[2] + counters[1] + counters[0];
            int total = high + medium + low;

            // A mismatch means some students had a null score. They are reported, but the
            // remaining scores are still drawn.
            if (total != studentGroup.Students.Count())
            {
                GenerateNoScoreIssue(studentGroup, scoreTrait);
            }

            // When the base check fails, nothing is added and index is decremented so the next
            // group takes this position.
            if (VerifyIfDrawable(studentGroup, true))
            {
                if (((Model) Data).UseStanines)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        // Empty bands add no item, so a series can have no point at some X
                        // position. Percent is the count over total times 100, so 5 of 10 gives
                        // 50.
                        if (counters[i] > 0)
                        {
                            _stanineData[i].Add(new CountData { Group = group, Count = counters[i], Index = index, Percent = counters[i] / (double)total * 100 });
                        }
                    }
                }
                else
                {
                    if (high > 0)
                    {
                        // With the example counts, high 2 of 10 gives 20, medium 5 gives 50 and
                        // low 3 gives 30.
                        HighPotentialData.Add(new CountData { Group = group, Count = high, Index = index, Percent = high / (double) total * 100 });
                    }
                    if (medium > 0)
                    {
                        MediumPotentialData.Add(new CountData { Group = group, Count = medium, Index = index, Percent = medium / (double) total * 100 });
                    }
                    if (low > 0)
                    {
                        LowPotentialData.Add(new CountData { Group = group, Count = low, Index = index, Percent = low / (double) total * 100 });
                    }
                }
            }
            else index--;
        }

        /// <summary>
        /// Reports missing scores for a group and points the issue at the class of the first
        /// student whose score is null.
        /// </summary>
        private void GenerateNoScoreIssue(IStudentGroup studentGroup, string scoreTrait)
        {
            var issue = new DataIssue
                {
                    Actions = new List<Tuple<String,Action>>(),
                    Code = DataIssue.IssueCodes.ExitResultMissing,
                    Group = studentGroup,
                    Container = studentGroup.Students.First(s => s[scoreTrait] == null).Class,
                    Message = string.Format(Resources.Stacked10015GraphPanel_GenerateNoScoreIssue_Wynik__0__nie_jest_podany_dla_niektórych_uczniów_, SelectedExam.ShortName),
                    Trait = null
                };
            // The action resolves IWorkspaceController only when it is invoked and opens the
            // issue's container as an IGuid tab.
            issue.Actions.Add(new Tuple<string, Action>(Resources.DispersionGraphPanel_GenerateNoDataIssue_Gotodata, () =>
            {
                ServiceLocator.Current.GetInstance<IWorkspaceController>().OpenTab(issue.Container as IGuid);
            }));
            TempIssues.Add(issue);
        }
        #endregion
        #region Graph overrides

        protected override void UpdateAvailableExams()
        {
            // All exams registered in the service locator, filtered below by a fixed ID for each
            // level.
            var ex = ServiceLocator.Current.GetAllInstances<Exam>().ToList();

            switch (Level)
            {
                case Exam.ExamLevel.Obut:
                    AvailableExams = ex.Where(e => e.ID.Equals("obut")).ToList();
                    break;
                case Exam.ExamLevel.Sp:
                    AvailableExams = ex.Where(e => e.ID.Equals("sp")).ToList();
                    break;
                case Exam.ExamLevel.Gim:
                    AvailableExams = ex.Where(e => e.ID.Equals("gmp")).ToList();
                    break;
                case Exam.ExamLevel.Mat:
                    AvailableExams = ex;
                    break;
                case Exam.ExamLevel.Undefined:
                    // Without sources there is no level, so no exam is offered.
                    AvailableExams = new List<Exam>();
                    break;
                default:
                    // Any level without a case here throws, so adding a level needs a new case.
                    throw new ArgumentOutOfRangeException();
            }

            // Jeśli nie wybrano egzaminu, wybierany jest zapisany lub pierwszy dostępny
            if (SelectedExam == null)
            {
                // An exam that is already selected is kept. Otherwise the exam whose ID is saved
                // on the model is chosen, then the first available one, or null if the list is
                // empty.
                SelectedExam = AvailableExams.FirstOrDefault(x => x.ID == Data.SelectedExamID) ?? AvailableExams.FirstOrDefault();
            }
        }
        #endregion

        /// <summary>
        /// Settings for the panel. Only the DataMember properties go through data contract
        /// serialization (Description, GroupingModel, SelectedExamID and UseStanines); axis limits,
        /// axis labels and scale flags do not.
        /// </summary>
        [DataContract]
        public class Model : PanelModel, IGraphModel, IRelatablePanelModel
        {
            #region Fields

            private PanelInfo _panelInfo;
            private double _maxAxisY;
            private bool _autoScaleSelected;
            private string _description;
            private StudentGroupingControlModel _groupingModel;
            private double _minAxisY;
            private string _selectedExamID;
            private string _yAxisLabel;
            private string _xAxisLabel;
            private double _minAxisX;
            private double _maxAxisX;
            private bool _useStanines;

            #endregion

            /// <summary>
            /// A new model starts with the default graph name and description and an empty grouping
            /// model.
            /// </summary>
            public Model()
            {
                Name = Resources.Stacked10015GraphName;
                GroupingModel = new StudentGroupingControlModel();
                Description = Resources.GraphDescription;
            }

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

            public override PanelInfo PanelInfo
            {
                get
                {
                    // Looked up once, then cached on this instance.
                    if (_panelInfo != null) return _panelInfo;
                    // filterSp is always true, so provider entries at the SP level are never
                    // matched.
                    bool filterSp = true;
                    // Single throws unless exactly one provider entry matches this model type at a
                    // non-SP level.
                    _panelInfo = ServiceLocator.Current.GetAllInstances<IPanelProvider>().SelectMany(pp => pp.PanelInfos).Single(pi => pi.ContextType == typeof(Model) && (!filterSp || pi.Level != Exam.ExamLevel.Sp)); ;
                    return _panelInfo;
                }
            }

            public override object Clone()
            {
                // MemberwiseClone copies shallowly. GroupingModel is cloned separately so the copy
                // gets its own grouping, while other references such as the cached panel info stay
                // shared.
                var clone = (Model) MemberwiseClone();
                clone.GroupingModel = GroupingModel.Clone();
                return clone;
            }

            public void CopyFromRelatedPanel(PanelModel related, SchoolType schoolType)
            {
                // Only a related graph model is copied from; any other panel model leaves this one
                // unchanged.
                var relatedGraph = related as IGraphModel;
                if (relatedGraph != null)
                {
                    GroupingModel = relatedGraph.GroupingModel.Clone();
                    Level = related.Level;
                    SelectedExamID = relatedGraph.SelectedExamID;
                    Scale10015Selected = relatedGraph.Scale10015Selected;
                }
            }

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

            [DataMember]
            public string Description
            {
                get { return _description; }
                set
                {
                    if (string.Equals(_description, value))
                    {
                        return;
                    }
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }

            /// <summary>
            /// Stored under the name "Accumulator"; changing that name changes the serialized
            /// element name, so data saved under the old name would no longer fill this property.
            /// </summary>
            [DataMember(Name = "Accumulator")]
            public StudentGroupingControlModel GroupingModel
            {
                get { return _groupingModel; }
                set
                {
                    if (_groupingModel == value)
                    {
                        return;
                    }
                    _groupingModel = value;
                    OnPropertyChanged("GroupingModel");
                }
            }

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

            /// <summary>
            /// Stored as "SelectedDataTypeID"; UpdateAvailableExams matches it against exam IDs to
            /// restore the selection.
            /// </summary>
            [DataMember(Name = "SelectedDataTypeID")]
            public string SelectedExamID
            {
                get { return _selectedExamID; }
                set
                {
                    if (string.Equals(_selectedExamID, value))
                    {
                        return;
                    }
                    _selectedExamID = value;
                    OnPropertyChanged("SelectedExamID");
                }
            }

            /// <summary>
            /// A plain auto-property, so changes to it raise no notification.
            /// </summary>
            public bool Scale10015Selected { get; set; }

            public string YAxisLabel
            {
                get { return _yAxisLabel; }
                set
                {
                    if (string.Equals(_yAxisLabel, value)) { return; }
                    _yAxisLabel = value;
                    OnPropertyChanged("YAxisLabel");
                }
            }

            public string XAxisLabel
            {
                get { return _xAxisLabel; }
                set
                {
                    if (string.Equals(_xAxisLabel, value)) { return; }
                    _xAxisLabel = value;
                    OnPropertyChanged("XAxisLabel");
                }
            }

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
            /// Persisted mode flag, read through the panel's UseStanines property and directly by
            /// MakeGraph and UpdateGraphData.
            /// </summary>
            [DataMember]
            public bool UseStanines
            {
                get {
                    return _useStanines;
                }
                set {
                    if (_useStanines == value)
                    {
                        return;
                    }
                    _useStanines = value;
                    OnPropertyChanged("UseStanines");
                }
            }

            /// <summary>
            /// A new Uri is built on every read by joining two resource strings.
            /// </summary>
            public Uri HelpUri { get { return new Uri(Resources.UrlAddress + Resources.UrlUprzednieOsiagniecia); } }
            /// <summary>
            /// These explicit IGraphModel members forward to the base PanelModel properties, so the
            /// interface and the base class share the same storage.
            /// </summary>
            string IGraphModel.ShortDescription
            {
                get { return base.ShortDescription; }
                set { base.ShortDescription = value; }
            }
            string IGraphModel.TreeLevelIconPath
            {
                get { return base.TreeLevelIconPath; }
                set { base.TreeLevelIconPath = value; }
            }
            bool IGraphModel.TreeLevelIconVisibility
            {
                get { return base.TreeLevelIconVisibility; }
                set { base.TreeLevelIconVisibility = value; }
            }
            string IGraphModel.TempBitmapInString
            {
                get { return base.TempBitmapInString; }
                set { base.TempBitmapInString = value; }
            }
            System.Windows.Media.Imaging.BitmapImage IGraphModel.TempBitmap
            {
                get { return base.TempBitmap; }
                set { base.TempBitmap = value; }
            }
        }
    }

    /// <summary>
    /// One stacked segment for one group and band. Group, Count and Index reach the chart through
    /// the series' data mappings; Percent is computed but not mapped.
    /// </summary>
    public class CountData
    {
        public string Group { get; set; }
        public double Percent { get; set; }
        public int Count { get; set; }
        public int Index { get; set; }
    }
}
