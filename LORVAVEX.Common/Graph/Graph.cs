/*
 * Serves as the abstract base for chart panel view models: it wraps a graph model held in Data,
 * exposes bindable settings that mostly read and write through to that model, and rebuilds the
 * chart when they change. Setters call DataChanged on a PanelRefreshHelper built around
 * RefreshGraph, and RefreshGraph queues a pass through the Dispatcher wrapper that may show a
 * cached bitmap, runs RefreshGraphAsync and then clears the activity state. RefreshGraphAsync
 * filters the selected student groups, derives their source years, collects issues in TempIssues
 * (some go straight to Issues and hide the chart), calls the derived MakeGraph, writes
 * descriptions and finally renders the chart into a cached bitmap. Student grouping changes flow
 * through StudentCollectionChanged, which resets level and exam list before requesting a refresh.
 */
using LORVAVEX.Common.Helpers;
using LORVAVEX.Common.Processor;
using LORVAVEX.Common.Properties;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Visifire.Charts;
using Visifire.Commons;
using BitmapConverter = LORVAVEX.Common.Helpers.BitmapConverter;


namespace LORVAVEX.Common.Graph
{
    /// <summary>
    /// Implements a number of properties and methods for all graph models. 
    /// </summary>
    public abstract class Graph : INotifyPropertyChanged
    {

        #region Private Fields
        /// <summary>
        /// Constructed only outside design mode, with RefreshGraph passed in; setters call
        /// DataChanged on it to request a redraw, and the View setter hands it the current view.
        /// </summary>
        private readonly PanelRefreshHelper _refreshHelper;
        /// <summary>
        /// Resolved once in the constructor; RefreshGraphAsync publishes an empty message on it at
        /// the start of every pass, before any early return.
        /// </summary>
        private readonly PanelRefreshedEvent _panelRefreshedEvent;

        /// <summary>
        /// Working list of issues for the current pass: cleared at the start of RefreshGraphAsync,
        /// filled by the issue generators and OnProcessorIssue, read by VerifyIfDrawable, then
        /// deduplicated and copied into Issues by CleanUpIssues.
        /// </summary>
        protected IList<Issue> TempIssues;

        private Exam _selectedExam;
        private UserControl _view;
        
        /// <summary>
        /// Last non-null exam assigned to SelectedExam; UpdateAvailableExams restores it when the
        /// selection is empty, and StudentCollectionChanged clears it when the grouping has no
        /// sources.
        /// </summary>
        private Exam _lastSelectedExam;
        #endregion

        #region Public Fields
        /// <summary>
        /// Wraps the dispatcher of the thread that runs the constructor; RefreshGraph queues its
        /// three steps through it in order.
        /// </summary>
        public IUITasks Dispatcher;

        private bool _showActivity;
        /// <summary>
        /// Enumerators and group-name-keyed maps that give each student group a brush and a marker
        /// shape; ManageGroupingColorsAndShapes creates them lazily, rebuilds them and adds to
        /// them, and StudentCollectionChanged nulls the color ones.
        /// </summary>
        public IEnumerator<Brush> Colors = null;
        public IEnumerator<MarkerTypes> Shapes = null;
        public Dictionary<string, Brush> GroupsAndBrushes = null;
        public Dictionary<string, MarkerTypes> GroupsAndShapes = null;

        #endregion


        /// <summary>
        /// Constructor of abstract class Graph, implements all basic methods and interface. 
        /// </summary>
        protected Graph(IGraphModel model)
        {
            // Assigning through the property raises change notifications for every forwarding
            // property, so bindings read the new model's axis and scale values.
            Data = model;
            Issues = new ObservableCollection<Issue>();
            TempIssues = new List<Issue>();
            // These option flags start enabled here; CanRaise2012ScaleIssue, ForceAllExitExams and
            // Show10015InDescription stay false unless a derived class sets them.
            ShouldSetUpIssues = true;
            ShouldClearSeries = true;
            ShowMakeOtherGraphOption = true;
            ShowShortDescriptionsOption = true;
            CanRaiseSchoolTypeMixUpIssue = true;
            CanRaiseNoMmarIssue = true;


            // NewGraphCommand takes the PanelInfo of the panel to create; ReadMoreCommand opens
            // Data.HelpUri.
            NewGraphCommand = new DelegateCommand<PanelInfo>(CreateNewGraph);
            ReadMoreCommand = new DelegateCommand(NavigateToHelp);

            Dispatcher = new DispatcherUITasks(System.Windows.Threading.Dispatcher.CurrentDispatcher);

            LORVAVEXProcessor = new LORVAVEXProcessor();

            // The designer skips everything that needs the service locator or a grouping model.
            if (!IsInDesignMode())
            {
                if (Data.GroupingModel != null)
                {
                    StudentGroupingViewModel = new StudentGroupingControlViewModel(Data.GroupingModel);
                }

                _refreshHelper = new PanelRefreshHelper(RefreshGraph);

                

                if (Data.GroupingModel != null)
                {
                    // The selected groups are the grouping view model's own collection, and each
                    // student change is routed to StudentCollectionChanged, which recomputes level
                    // and exams and then requests a refresh.
                    SelectedStudentGroups = StudentGroupingViewModel.StudentGroups;
                    StudentGroupingViewModel.StudentsChanged += (_, __) => StudentCollectionChanged();
                    // A missing IsSeparate on the model defaults to true.
                    StudentGroupingViewModel.IsSeparate = model.GroupingModel != null && model.GroupingModel.IsSeparate != null ? model.GroupingModel.IsSeparate.Value : true;
                    StudentGroupingViewModel.Level = Level;
                }

                // Related panels are the PanelInfos from every registered provider whose context
                // type implements IRelatablePanelModel, so CreateNewGraph can copy this panel's
                // settings into them.
                var panelProviders = ServiceLocator.Current.GetAllInstances<IPanelProvider>();

                if (panelProviders != null)
                {
                    AvailableRelatedPanels = panelProviders.SelectMany(provider => provider.PanelInfos)
                        .Where(pi => typeof (IRelatablePanelModel).IsAssignableFrom(pi.ContextType)).ToList();
                }

                if (panelProviders != null && !(Data is ConfidenceIntervalGraph.ConfidenceIntervalGraphPanel.Model))
                {
                    // Every graph except the confidence-interval model drops the entry named by
                    // this resource from its list; when no entry matches, Remove gets null and
                    // leaves the list unchanged.
                    var val = AvailableRelatedPanels.FirstOrDefault(p => p.Name == Resources.OtherPanelProvider_PanelInfoList_Tabela_wskaźników);
                    AvailableRelatedPanels.Remove(val);
                }
            }

            // A null result from the locator is replaced by a new EventAggregator, whose events
            // reach only subscribers of that new instance.
            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>() ?? new EventAggregator();
            _panelRefreshedEvent =
                eventAggregator.GetEvent<PanelRefreshedEvent>();

            AutoScaleSelectionDescription = Resources.AutoScaleLabel;
            // Requests the first draw as soon as construction finishes.
            _refreshHelper.DataChanged();
        }

        private List<PanelInfo> _availableRelatedPanels;
        /// <summary>
        /// Entries offered by NewGraphCommand; set once in the constructor outside design mode.
        /// </summary>
        public List<PanelInfo> AvailableRelatedPanels {
            get { return _availableRelatedPanels; }
            set
            {
                if(_availableRelatedPanels == value)
                    return;
                _availableRelatedPanels = value;
                OnPropertyChanged("AvailableRelatedPanels");
            }
        }

        /// <summary>
        /// Builds a new panel model from pi, lets it copy this panel's settings when it supports
        /// that, and announces it through PanelCreatedEvent with this panel's Folder as the group.
        /// </summary>
        private void CreateNewGraph(PanelInfo pi)
        {
            var pm = pi.CreateContext();
            var schoolType = SchoolType.Unknown;

            // School type comes from the first student of the first grouping source; it stays
            // Unknown when that source has no students.
            var firstSource = Data.GroupingModel.Sources[0];
            var firstStudent = firstSource.Students.FirstOrDefault();

            if (firstStudent != null)
                schoolType = firstStudent.School.Type;
            
            var relatedPanel = pm as IRelatablePanelModel;
            // Only relatable models receive this panel's settings and the detected school type;
            // other models are published as created.
            if (relatedPanel != null)
            {
                relatedPanel.CopyFromRelatedPanel((PanelModel)Data,schoolType);
                pm = relatedPanel as PanelModel;
            }

            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            // Nothing is published when no aggregator resolves or Data is not a PanelModel,
            // because the message needs the model's Folder.
            if (eventAggregator != null && Data is PanelModel)
                eventAggregator.GetEvent<PanelCreatedEvent>().Publish(new PanelCreatedMsg { Group = ((PanelModel)Data).Folder, Panel = pm });
        }

        private void NavigateToHelp()
        {
            // Passes the absolute help URI to Process.Start.
            Process.Start(new ProcessStartInfo(Data.HelpUri.AbsoluteUri));
        }

        /// <summary>
        /// The cast picks the IGraphModel constructor, so this overload does not resolve back to
        /// itself.
        /// </summary>
        protected Graph(PanelModel model) : this((IGraphModel)model)
        {
        }



        /// <summary>
        /// Off by default; when true, RefreshGraphAsync runs CheckAndRaise2012ScaleIssue before the
        /// other issue checks.
        /// </summary>
        private bool _canRaise2012ScaleIssue;
        /// <summary>
        /// Represents checkbox "W skali 100-15", which is check if <code>LORVAVEX.Core.Issue</code> 
        /// should be generated, such as if exam is from year earlier than 2012. 
        /// </summary>
        protected bool CanRaise2012ScaleIssue
        {
            get { return _canRaise2012ScaleIssue; }

            set
            {
                if (_canRaise2012ScaleIssue == value)
                    return;

                _canRaise2012ScaleIssue = value;
                OnPropertyChanged("CanRaise2012ScaleIssue");
            }
        }

        /// <summary>
        /// On by default; SetUpIssues consults it only when the selected exam is at Mat level.
        /// </summary>
        private bool _canRaiseNoMmarIssue;
        /// <summary>
        /// Works with <code>NoMmarIssue</code>, manages if issue should be filled, 
        /// </summary>
        protected bool CanRaiseNoMmarIssue
        {
            get { return _canRaiseNoMmarIssue; }

            set
            {
                if (_canRaiseNoMmarIssue == value)
                    return;

                _canRaiseNoMmarIssue = value;
                OnPropertyChanged("CanRaiseNoMmarIssue");
            }
        }


        #region Public Properties

        /// <summary>
        /// Represents checkbox "Automatyczna skala wykresu", which is checked or not, 
        /// depending on which scale is currently used. 
        /// </summary>
        public bool AutoScaleSelected
        {
            // Stored on Data, so the setting lives with the model; a change requests a redraw
            // before notifying.
            get { return Data.AutoScaleSelected; }

            set
            {
                if (AutoScaleSelected == value)
                    return;

                Data.AutoScaleSelected = value;
                _refreshHelper.DataChanged();

                OnPropertyChanged("AutoScaleSelected");
            }
        }

        /// <summary>
        /// Set to Resources.AutoScaleLabel by the constructor.
        /// </summary>
        private string _autoScaleSelectionDescription;
        /// <summary>
        /// Represents a shortcut description, which appears next to "Automatective skala wykresu" checkbox. 
        /// </summary>
        public string AutoScaleSelectionDescription
        {
            get { return _autoScaleSelectionDescription; }

            set
            {
                if (string.Equals(_autoScaleSelectionDescription, value))
                    return;

                _autoScaleSelectionDescription = value;
                OnPropertyChanged("AutoScaleSelectionDescription");
            }
        }

        /// <summary>
        /// Filled by UpdateAvailableExams, ordered by descending Rank.
        /// </summary>
        private IList<Exam> _availableExams;
        /// <summary>
        /// Defines a list of exams that can be currently chosen in drop-down menu. 
        /// </summary>
        public IList<Exam> AvailableExams
        {
            get { return _availableExams; }

            set
            {
                if (_availableExams == value)
                    return;

                _availableExams = value;
                OnPropertyChanged("AvailableExams");
            }
        }

        /// <summary>
        /// On by default; when false SetUpIssues skips the whole level-versus-school-type check.
        /// </summary>
        private bool _canRaiseSchoolTypeMixUpIssue;
        /// <summary>
        /// Manages, when <code>LORVAVEX.Core.Models.Issue SchoolTypeMixUpIssue</code> should be risen. 
        /// Issue should appear when source has not been switched<code>Level.School</code>drop-down menu.
        /// </summary>
        protected bool CanRaiseSchoolTypeMixUpIssue
        {
            get { return _canRaiseSchoolTypeMixUpIssue; }

            set
            {
                if (_canRaiseSchoolTypeMixUpIssue == value)
                    return;

                _canRaiseSchoolTypeMixUpIssue = value;
                OnPropertyChanged("CanRaiseSchoolTypeMixUpIssue");
            }
        }


        /// <summary>
        ///     Represents the chart. 
        /// </summary>
        private Chart _chart;
        /// <summary>
        /// Set by the derived class; RefreshGraphAsync and InitializeChartEvents both dereference
        /// it, so it must exist before either runs.
        /// </summary>
        public Chart Chart
        {
            get
            {
                return _chart;
            }
            set 
            {
                if (ReferenceEquals(_chart, value))
                    return;
                _chart = value;
                OnPropertyChanged("Chart");
            }
        }



        private bool _chartVisible;
        /// <summary>
        /// Defines if chart should be visible (since graphs won't be aggregated if there is not enough data or other issues). 
        /// </summary>
        public virtual bool ChartVisible
        {
            // RefreshGraphAsync sets it true once groups have students, the mix-up issue
            // generators set it false, and the pass stops before MakeGraph when it ends up false.
            get { return _chartVisible; }

            set
            {
                if (_chartVisible == value)
                    return;

                _chartVisible = value;
                OnPropertyChanged("ChartVisible");
            }
        }


        private IGraphModel _data;
        /// <summary>
        /// Holds the persisted model that most axis, scale and exam settings read and write
        /// through; replacing it raises notifications but does not itself request a redraw.
        /// </summary>
        public IGraphModel Data
        {
            get { return _data; }

            set
            {
                if (ReferenceEquals(_data, value))
                    return;

                _data = value;
                OnPropertyChanged("AutoScaleSelected");
                OnPropertyChanged("Level");
                OnPropertyChanged("MaxAxisY");
                OnPropertyChanged("MinAxisY");
                OnPropertyChanged("Scale10015Selected");
                OnPropertyChanged("MaxAxisX");
                OnPropertyChanged("MinAxisX");
                OnPropertyChanged("Data");
            }
        }



        /// <summary>
        /// Returns processor of LORVAVEX model. 
        /// </summary>
        public LORVAVEXProcessor LORVAVEXProcessor
        {
            // Created in the constructor; SetUpIssues points its IssueCallback at
            // OnProcessorIssue.
            get { return _lorvavexProcessor; }

            set
            {
                if (_lorvavexProcessor == value)
                    return;

                _lorvavexProcessor = value;
                OnPropertyChanged("LORVAVEXProcessor");
            }
        }


        private string _graphName;
        /// <summary>
        ///     Defines name of the current file. 
        /// </summary>
        public string GraphName
        {
            // Starts the long description whenever CustomLongDescription is empty.
            get { return _graphName; }
            protected set
            {
                if (string.Equals(_graphName, value))
                    return;

                _graphName = value;
                OnPropertyChanged("GraphName");
            }


        }


        /// <summary>
        /// When true, UpdateAvailableExams ignores student years and Level and offers every exam
        /// except the Sp and Obut levels.
        /// </summary>
        private bool _forceAllExitExams;
        /// <summary>
        /// Determines whether there should be items form <code>AvailableExams</code> restricted. 
        /// </summary>
        protected bool ForceAllExitExams
        {
            get { return _forceAllExitExams; }
            set
            {
                if (_forceAllExitExams == value)
                    return;

                _forceAllExitExams = value;
                OnPropertyChanged("ForceAllExitExams");
            }
        }


        /// <summary>
        /// Replaces GraphName at the start of the long description when non-empty.
        /// </summary>
        private string _customLongDescription;
        /// <summary>
        /// Represents long description of the file. 
        /// </summary>
        protected String CustomLongDescription
        {
            get { return _customLongDescription; }

            set
            {
                if (string.Equals(_customLongDescription, value))
                    return;

                _customLongDescription = value;
                OnPropertyChanged("CustomLongDescription");
            }
        }

        /// <summary>
        /// The list the view shows; CleanUpIssues replaces its content with the deduplicated
        /// TempIssues, while the school-type mix-up generators add to it directly.
        /// </summary>
        private ObservableCollection<Issue> _issues;
        /// <summary>
        ///     Colection of models' issues. 
        /// </summary>
        public ObservableCollection<Issue> Issues
        {
            get
            {
                return _issues;
            }
            set 
            {
                if (ReferenceEquals(_issues, value))
                    return;
                _issues = value;
                OnPropertyChanged("Issues");
            }
        }



        /// <summary>
        /// RefreshGraph copies Data.TempBitmap here while a pass is prepared and sets it back to
        /// null afterwards.
        /// </summary>
        private BitmapImage _tempBitmap;
        /// <summary>
        /// Represents a time-elapsed image during chart loading. 
        /// </summary>
        public BitmapImage TempBitmap
        {
            get { return _tempBitmap; }

            set
            {
                if (_tempBitmap == value)
                    return;

                _tempBitmap = value;
                OnPropertyChanged("TempBitmap");
            }
        }

        private bool _tempBitmapVisibility;
        /// <summary>
        /// Defines when time-elapsed of chart should be visible. 
        /// </summary>
        public bool TempBitmapVisibility
        {
            get { return _tempBitmapVisibility; }

            set
            {
                if (_tempBitmapVisibility == value)
                    return;

                _tempBitmapVisibility = value;
                OnPropertyChanged("TempBitmapVisibility");
            }
        }

        private string _currentStudentGrouping;
        /// <summary>
        /// Name of the grouping whose groups currently own entries in the brush and shape maps;
        /// null until the first assignment, and RefreshGraph shows the cached bitmap only while it
        /// is null.
        /// </summary>
        private string CurrentStudentGrouping
        {
            get { return _currentStudentGrouping; }
            set {
                if (string.Equals(_currentStudentGrouping, value))
                    return;

                _currentStudentGrouping = value;
                OnPropertyChanged("CurrentStudentGrouping"); 
            }
        }

        private Exam _previousSelectedExam;
        /// <summary>
        /// Exam that was selected when colors were last assigned; a different exam makes
        /// ManageGroupingColorsAndShapes rebuild all colors.
        /// </summary>
        private Exam PreviousSelectedExam
        {
            get { return _previousSelectedExam; }
            set 
            {
                if (_previousSelectedExam == value)
                    return;

                _previousSelectedExam = value; 
                OnPropertyChanged("PreviousSelectedExam");
            }
        }

        /// <summary>
        /// An ExamLevel enum representing the current level of the graph. 
        /// Depending on the exam level either G, GM or GH is a default exam in drop-down menu. 
        /// </summary>
        public Exam.ExamLevel Level
        {
            // Read from PanelModel.Level; falls back to Gim when Data is not a PanelModel or has
            // no level.
            get
            {
                if (Data is PanelModel)
                {
                    Exam.ExamLevel? level = ((PanelModel)Data).Level;
                    
                    if(level!=null)
                    return ((PanelModel)Data).Level.Value; 
                }
                return Exam.ExamLevel.Gim;
            }
            set
            {
                // For a Data that is not a PanelModel the value is not stored, so the getter keeps
                // returning Gim after the notification.
                if(Level==value)
                    return;
                if (Data is PanelModel)
                    ((PanelModel)Data).Level = value;
                OnPropertyChanged("Level");
            }
        }

        /// <summary>
        /// Defines value of maximum point of left axis. 
        /// </summary>
        public double MaxAxisY
        {
            get { return Data.MaxAxisY; }

            set
            {
                if (MaxAxisY == value)
                    return;

                // A value at or below the minimum throws: with MinAxisY 0, setting 0 or -5 fails
                // while 0.1 succeeds.
                if (value <= Data.MinAxisY)
                    throw new ArgumentException(Resources.Graph_MaxAxisY_Wartość_maksymalna);
                Data.MaxAxisY = value;
                _refreshHelper.DataChanged();
                // Besides notifying the refresh helper, the Y axis setters redraw immediately by
                // calling RefreshGraph directly.
                RefreshGraph();

                OnPropertyChanged("MaxAxisY");
            }
        }


        /// <summary>
        /// Defines value of minimal point of left axis. on chart. 
        /// </summary>
        public double MinAxisY
        {
            get { return Data.MinAxisY; }

            set
            {
                if (MinAxisY == value)
                    return;

                // Mirror of the maximum check: the new minimum must be strictly below
                // Data.MaxAxisY.
                if (Data.MaxAxisY <= value)
                    throw new ArgumentException(Resources.Graph_MinAxisY_Wartość_minimalna);

                Data.MinAxisY = value;
                _refreshHelper.DataChanged();
                RefreshGraph();

                OnPropertyChanged("MinAxisY");
            }
        }

        /// <summary>
        /// Axis ranges remembered per scale, so toggling Scale10015Selected on the
        /// confidence-interval view with averages restores the other scale's range; these are the
        /// starting values before any toggle.
        /// </summary>
        private double _previousMinAxisValScaled = 75;

        private double _previousMaxAxisValScaled = 125;
        private double _previousMaxAxisValRaw = 60;

        private double _previousMinAxisValRaw = 0;


        /// <summary>
        /// Defines if check-box "W skali 100-15" is selected or not. 
        /// </summary>
        public bool Scale10015Selected
        {
            get { return Data.Scale10015Selected; }

            set
            {
                if (Scale10015Selected == value)
                    return;

                if (Data.Scale10015Selected != value)
                {
                    if (View is ConfidenceIntervalGraph.ConfidenceIntervalPanelView &&
                        ((ConfidenceIntervalGraph.ConfidenceIntervalGraphPanel.Model) Data).UseAverages)
                    {
                        // Order matters because each axis setter throws when min would not stay
                        // below max. Leaving the 100/15 scale at 75..125 with a saved raw 0..60,
                        // the minimum goes to 0 first (0 < 125), then the maximum to 60; setting
                        // the maximum first would try 60 against a minimum of 75 and throw.
                        if (Data.Scale10015Selected)
                        {
                            _previousMinAxisValScaled = MinAxisY;
                            MinAxisY = _previousMinAxisValRaw;

                            _previousMaxAxisValScaled = MaxAxisY;
                            MaxAxisY = _previousMaxAxisValRaw;
                        }
                        else
                        {
                            // Entering the 100/15 scale from raw 0..60, the maximum moves first to
                            // 125 so the new minimum 75 stays below it; the reverse order would
                            // set 75 against a maximum of 60 and throw.
                            _previousMaxAxisValRaw = MaxAxisY;
                            MaxAxisY = _previousMaxAxisValScaled;
                            
                            _previousMinAxisValRaw = MinAxisY;
                            MinAxisY = _previousMinAxisValScaled;
                        }

                    }

                    // Stored only after the axes are swapped, so the redraws triggered by the axis
                    // setters still run with the old scale.
                    Data.Scale10015Selected = value;
                    _refreshHelper.DataChanged();
                }
                OnPropertyChanged("Scale10015Selected");
            }
        }

        /// <summary>
        /// Represents currently selected exam (which history chart will be drawn based on).  
        /// </summary>
        public Exam SelectedExam
        {
            get { return _selectedExam; }

            set
            {
                // The reference check catches the same instance; Equals then also treats an equal
                // exam object as no change.
                if (_selectedExam == value)
                    return;
                
                if (!Equals(_selectedExam, value))
                {
                    _selectedExam = value;
                    OnPropertyChanged("SelectedExam");

                    // Null is never remembered, so clearing the selection keeps the previous exam
                    // for UpdateAvailableExams to restore.
                    if (value != null)
                        _lastSelectedExam = value;

                    var selectedExamID = value == null ? null : value.ID;
                    // Writes the exam ID into Data unless Data already holds that same non-null
                    // ID; a null selection stores a null ID.
                    if (Data.SelectedExamID == null || Data.SelectedExamID != null && Data.SelectedExamID != selectedExamID)
                        Data.SelectedExamID = selectedExamID;
                    _refreshHelper.DataChanged();
                }
            }
        }

        private bool _show10015InDescription;
        /// <summary>
        /// When true and the 100/15 scale is selected, LongDescription appends the InScale10015
        /// text.
        /// </summary>
        public bool Show10015InDescription
        {
            get { return _show10015InDescription; }

            set
            {
                if (_show10015InDescription == value)
                    return;

                _show10015InDescription = value;
                OnPropertyChanged("Show10015InDescription");
            }
        }

        private StudentGroupingControlViewModel _studentGroupingViewModel;
        public StudentGroupingControlViewModel StudentGroupingViewModel
        {
            get { return _studentGroupingViewModel; }

            set
            {
                if (_studentGroupingViewModel == value)
                    return;

                _studentGroupingViewModel = value;
                OnPropertyChanged("StudentGroupingViewModel");
            }
        }

        private IEnumerable<IStudentGroup> _selectedStudentGroups;
        /// <summary>
        /// Points at the grouping view model's StudentGroups collection from the constructor; it is
        /// enumerated anew on every refresh and by UpdateAvailableExams.
        /// </summary>
        public IEnumerable<IStudentGroup> SelectedStudentGroups
        {
            get
            {
                return _selectedStudentGroups;
            }
            set
            {
                if (_selectedStudentGroups == value)
                    return;

                _selectedStudentGroups = value;
                OnPropertyChanged("SelectedStudentGroups");
            }
        }


        /// <summary>
        /// Represents current graph (chart and values) "drawn" in a panel. 
        /// </summary>
        public UserControl View
        {
            // Set by the derived class; the setter also passes the view to the refresh helper, and
            // Scale10015Selected checks its type.
            get { return _view; }

            protected set
            {
                if (_view == value)
                    return;

                _view = value;
                OnPropertyChanged("View");
                _refreshHelper.View = _view;
            }
        }

        private bool _showMakeOtherGraphOption;
        /// <summary>
        /// Manages visibility of "Stwórz inny wykres" sub-menu. Should be always visible. 
        /// </summary>
        public bool ShowMakeOtherGraphOption
        {
            get { return _showMakeOtherGraphOption; }

            set
            {
                if (_showMakeOtherGraphOption == value)
                    return;

                _showMakeOtherGraphOption = value;
                OnPropertyChanged("ShowMakeOtherGraphOption");
            }
        }


        private bool _showShortDescriptionsOption;
        /// <summary>
        /// Refers to checkbox of short description. 
        /// </summary>
        public bool ShowShortDescriptionsOption
        {
            get { return _showShortDescriptionsOption; }

            set
            {
                if (_showShortDescriptionsOption == value)
                    return;

                _showShortDescriptionsOption = value;
                OnPropertyChanged("ShowShortDescriptionsOption");
            }
        }


        private string _xAxisLabel;
        /// <summary>
        /// Represents name of X axis label, used for graph label models. 
        /// </summary>
        public string XAxisLabel
        {
            get { return _xAxisLabel; }

            set
            {
                if (string.Equals(_xAxisLabel, value))
                    return;

                _xAxisLabel = value;
                OnPropertyChanged("XAxisLabel");
            }
        }

        private string _yAxisLabel;
        /// <summary>  
        /// Represents name of Y axis label, used for graph label models. 
        /// </summary>
        public string YAxisLabel
        {
            get { return _yAxisLabel; }

            set
            {
                if (string.Equals(_yAxisLabel, value))
                    return;

                _yAxisLabel = value;
                OnPropertyChanged("YAxisLabel");
            }
        }


        /// <summary>
        /// Represents bottom X axis scale of right axis of the chart. 
        /// </summary>
        public double MaxAxisX
        {
            // Same strict ordering rule as the Y axis, but the X setters only request a redraw
            // through RequestRefresh.
            get { return Data.MaxAxisX; }

            set
            {
                if (MaxAxisX == value)
                    return;

                if (value <= Data.MinAxisX)
                    throw new ArgumentException(Resources.Graph_MaxAxisY_Wartość_maksymalna);

                Data.MaxAxisX = value;
                RequestRefresh();

                OnPropertyChanged("MaxAxisX");
            }
        }


        /// <summary>
        ///     Represents top X axis scale of right axis of the chart.
        /// </summary>
        public double MinAxisX
        {
            get { return Data.MinAxisX; }

            set
            {
                if (MinAxisX == value)
                    return;

                if (Data.MaxAxisX <= value)
                    throw new ArgumentException(Resources.Graph_MinAxisY_Wartość_minimalna);

                Data.MinAxisX = value;
                RequestRefresh();

                OnPropertyChanged("MinAxisX");
            }
        }

        private PanelInfo _panelInfo;
        public PanelInfo PanelInfo
        {
            get { return _panelInfo; }
            set
            {
                if (_panelInfo == value)
                    return;
                _panelInfo = value;
                OnPropertyChanged("PanelInfo");
            }
        }

        #endregion  // Public Properties

        /// <summary>
        ///     Shows or hides the wait mouse cursor.
        /// </summary>
        public bool ShowActivity
        {
            // Mouse.OverrideCursor applies to the whole application, so the wait cursor shows over
            // every window until this is set false again.
            get
            {
                return _showActivity;
            }
            set
            {
                if (_showActivity == value)
                    return;

                _showActivity = value;
                OnPropertyChanged("ShowActivity");
                
                Mouse.OverrideCursor = _showActivity ? Cursors.Wait : null;
            }
        }

        private bool _allowAsync;
        public bool AllowAsync
        {
            get { return _allowAsync; }

            set
            {
                if (_allowAsync == value)
                    return;

                _allowAsync = value;
                OnPropertyChanged("AllowAsync");
            }
        }

        /// <summary>
        ///     Command, that creates new graph in a new panel. 
        /// </summary>
        private DelegateCommand<PanelInfo> _newGraphCommand;
        public DelegateCommand<PanelInfo> NewGraphCommand
        {
            get { return _newGraphCommand; }

            set
            {
                if (_newGraphCommand == value)
                    return;

                _newGraphCommand = value;
                OnPropertyChanged("NewGraphCommand");
            }
        }



        private DelegateCommand _readMoreCommand;
        /// <summary>
        ///     Command that opens help in a browser. 
        /// </summary>
        public DelegateCommand ReadMoreCommand
        {
            get { return _readMoreCommand; }

            set
            {
                if (_readMoreCommand == value)
                    return;

                _readMoreCommand = value;
                OnPropertyChanged("ReadMoreCommand");
            }
        }



        #region Public Methods



        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Derived classes call this once Chart and its PlotArea exist; each call subscribes the
        /// handler once more.
        /// </summary>
        protected void InitializeChartEvents()
        {
            Chart.PlotArea.MouseLeftButtonDown += PlotArea_MouseLeftButtonDown;
        }

        /// <summary>
        /// Marks left clicks in the plot area handled unless the left Ctrl key is down, so plain
        /// clicks stop here and only Ctrl-clicks reach handlers that skip handled events.
        /// </summary>
        void PlotArea_MouseLeftButtonDown(object sender, PlotAreaMouseButtonEventArgs e)
        {
            if (!Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                e.MouseButtonEventArgs.Handled = true;
            }
        }

        #endregion


        /// <summary>
        /// Filters out doubled issues and refreshes the graph. 
        /// </summary>
        protected void CleanUpIssues()
        {
            // Distinct with IssueComparer keeps the first issue of each equal set in original
            // order. Issues is cleared and refilled rather than replaced, so bindings to the same
            // collection instance see the change.
            TempIssues = TempIssues.Distinct(new IssueComparer()).ToList();
            Issues.Clear();
            foreach (var issue in TempIssues)
            {
                Issues.Add(issue);
            }
        }

        /// <summary>
        /// Lets derived graphs ask for a redraw without reaching the private refresh helper.
        /// </summary>
        protected void RequestRefresh()
        {
            _refreshHelper.DataChanged();
        }


        /// <summary>
        /// Makes issues appear if user tries to draw Matura graph (with gimnazjum scope)
        /// and if user compares gims&licea from 2012 with others.
        /// </summary>
        /// <param name="sourceYears"></param>
        protected void SetUpIssues(IEnumerable<int> sourceYears) 
        {
            // The 2012 exam check needs a selected exam, while the school-type check runs on the
            // current Level and the grouping's sources.
            if (SelectedExam != null)
            {
                GenerateGimExamIsFrom2012OnlyIssue(sourceYears);
            }

            // With no SourceStudentGroup sources GetSourceSchoolTypes reports Gimnazjum only, so
            // such groupings pass the Gim check and fail the Mat one.
            IList<SchoolType> sourceSchoolTypes = GetSourceSchoolTypes();
            if (CanRaiseSchoolTypeMixUpIssue)
            {
                // Each level accepts only matching school types: Sp needs all Podstawowa, Gim all
                // Gimnazjum, and Mat rejects Gimnazjum and any mix of several types. For Mat with
                // Liceum and Technikum sources only the mix issue fires; with Gimnazjum and Liceum
                // both fire. Levels not listed, such as Obut, throw.
                switch (Level)
                {
                    case Exam.ExamLevel.Undefined:
                        break;
                    case Exam.ExamLevel.Sp:
                        if (sourceSchoolTypes.Any(st => st != SchoolType.Podstawowa))
                        {
                            GenerateSchoolTypeMixUpIssue(isGim: false);
                        }
                        break;
                    case Exam.ExamLevel.Gim:
                        if (sourceSchoolTypes.Any(st => st != SchoolType.Gimnazjum))
                        {
                            GenerateSchoolTypeMixUpIssue(isGim: true);
                        }
                        break;
                    case Exam.ExamLevel.Mat:
                        if (sourceSchoolTypes.Any(st => st == SchoolType.Gimnazjum))
                        {
                            GenerateSchoolTypeMixUpIssue(isGim: false);
                        }
                        if (sourceSchoolTypes.Distinct().Count() > 1)
                        {
                            GenerateMatSchoolTypeMixUpIssue();
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (CanRaiseNoMmarIssue && SelectedExam != null && SelectedExam.Level == Exam.ExamLevel.Mat)
            {
                GenerateNoMmarIssueIfNeeded();
            }

            // The callback is assigned rather than added, so repeated setup leaves a single
            // handler on the processor.
            LORVAVEXProcessor.IssueCallback = OnProcessorIssue;
        }

        private void GenerateNoMmarIssueIfNeeded()
        {
            // Looks for the first group in which some student has neither of the two mma-r traits;
            // only that group gets an issue and the loop ends there, so at most one issue is
            // raised per pass.
            foreach (var group in SelectedStudentGroups)
            {
                if (!group.Students.All(s => s.HasTrait("mat.score.mma-r@raw") ||
                                             s.HasTrait("mat.score.mma-r@percent")))
                {
                    // The first such student supplies the Container, its class, which the issue's
                    // action opens in a workspace tab.
                    var faultyStudent = group.Students.FirstOrDefault(
                        s =>
                            !s.HasTrait("mat.score.mma-r@raw") &&
                            !s.HasTrait("mat.score.mma-r@percent"));
                    
                    var issue = new DataIssue
                        {
                            Group = group,
                            Message = Resources.Graph_GenerateNoMmarIssueIfNeeded_NoMmarTraitIssue, 
                            Actions = new List<Tuple<string, Action>>(),
                            Code = DataIssue.IssueCodes.NoMmarTrait,
                            Container = faultyStudent != null ? faultyStudent.Class : null
                        };
                    
                    issue.Actions.Add(
                        new Tuple<string, Action>(Resources.DispersionGraphPanel_GenerateNoDataIssue_Gotodata,
                            () =>
                            {
                                var workspaceController = ServiceLocator.Current.GetInstance<IWorkspaceController>();
                                workspaceController.OpenTab(issue.Container as IGuid);
                            }));
                   
                    // Goes to TempIssues, so it reaches Issues only through CleanUpIssues after
                    // MakeGraph.
                    TempIssues.Add(issue);
                    break;
                }
            }
        }

        private void GenerateMatSchoolTypeMixUpIssue()
        {
            // Added straight to Issues and hides the chart; RefreshGraphAsync then returns before
            // CleanUpIssues, so these direct entries are what Issues shows for that pass.
            Issues.Add(new DataIssue
            {
                Group = null,
                Message = Resources.Graph_GenerateMatSchoolTypeMixUpIssue_Nie_można_narysować_wykresu_1,
                Actions = new List<Tuple<string, Action>>()
            });
            
            ChartVisible = false;
        }

        private void GenerateSchoolTypeMixUpIssue(bool isGim)
        {
            Issues.Add(new DataIssue
            {
                Group = null,
                Message = isGim ? Resources.Graph_GenerateSchoolTypeMixUpIssue_Nie_można_narysować_wykresu_2 : Resources.Graph_GenerateSchoolTypeMixUpIssue_Nie_można_narysować_wykresu_3,
                Actions = new List<Tuple<string, Action>>()
            }); 
            
            ChartVisible = false;
        }

        /// <summary>
        /// Verify if every student from Gimnazjum group is from 2012 year, as LORVAVEX model requires. 
        /// </summary>
        /// <param name="sourceYears">List of IEmuerable school years that where filters from studentGroups and checked if those are all from 2012 year. </param>
        protected void GenerateGimExamIsFrom2012OnlyIssue(IEnumerable<int> sourceYears)
        {
            // Fires only for an exam whose range starts exactly at 2012 and only if some source
            // year is earlier, e.g. years [2011, 2013] with FromYear 2012.
            if (SelectedExam.FromYear == 2012)
            {
                if (sourceYears.Any(year => year < 2012))
                {
                    TempIssues.Add(new DataIssue
                        {
                            Group = null,
                            Message = string.Format(Resources.Graph_GenerateGimExamIsFrom2012OnlyIssue_dane_z_lat_wcześniejszych, SelectedExam.ShortName),
                            Actions = new List<Tuple<string, Action>>
                                {
                                    new Tuple<string, Action>(
                                        Resources.Graph_GenerateGimExamIsFrom2012OnlyIssue_Przełącz_na_egzamin_dostępny_dla_wszystkich_serii_danych,
                                        () =>
                                            {
                                                // The action switches to the exam with ID gh when
                                                // the current short name contains GH, otherwise to
                                                // gmp; if AvailableExams lacks that ID the selection
                                                // becomes null.
                                                SelectedExam = SelectedExam.ShortName.Contains("GH")
                                                                   ? AvailableExams.FirstOrDefault(exam => exam.ID.Equals("gh"))
                                                                   : AvailableExams.FirstOrDefault(exam => exam.ID.Equals("gmp"));
                                            })
                                },
                            Code = DataIssue.IssueCodes.ExamIsFrom2012Only
                        });
                }
            }
        }

        /// <summary>
        /// Returns the sorted distinct end years for the groups, or null for an empty sequence.
        /// Groups that are not SourceStudentGroup contribute only when no group is one.
        /// </summary>
        public static List<int> GetSourceYears(IEnumerable<IStudentGroup> groups)
        {
            if (!groups.Any())
                return null;
            
            List<SourceStudentGroup> sources = groups.OfType<SourceStudentGroup>().ToList();
            
            // Without source groups the years come from each student's SchoolYear; students with
            // none are skipped, e.g. students ending 2014, 2013, 2014 yield [2013, 2014].
            if (sources.Count == 0)
            {
                List<int> years = new List<int>();

                foreach (var group in groups)
                {
                    foreach (var student in group.Students)
                    {
                        if (student.SchoolYear != null && years.All(year => year != student.SchoolYear.EndYear))
                            years.Add(student.SchoolYear.EndYear);
                    }
                }

                years.Sort();
                return years;
            }

            // Sources are split by the kind of object they wrap and other kinds add no years: a
            // class contributes its own school year, a school all its years, a project the years
            // of all its schools.
            IEnumerable<Class> classes = sources.Select(s => s.Source).OfType<Class>();
            IEnumerable<SchoolYear> schoolYearsSources = sources.Select(s => s.Source).OfType<SchoolYear>();
            IEnumerable<School> schools = sources.Select(s => s.Source).OfType<School>();
            IEnumerable<Project> projects = sources.Select(s => s.Source).OfType<Project>();
            
            // Union and Distinct remove repeats: a class in a year ending 2013 plus a school with
            // years ending 2012 and 2013 gives [2012, 2013] after sorting.
            var schoolYears = classes.Select(c => c.SchoolYear)
                                     .Union(schoolYearsSources)
                                     .Union(schools.SelectMany(school => school.SchoolYears))
                                     .Union(projects.SelectMany(p => p.Schools).SelectMany(s => s.SchoolYears))
                                     .Select(sy => sy.EndYear)
                                     .Distinct()
                                     .ToList();
            schoolYears.Sort();
            return schoolYears;
        }

        #endregion

        /// <summary>
        /// Reads the default metadata value of the designer flag, which is false at runtime and
        /// true when a WPF designer hosts the control.
        /// </summary>
        protected static bool IsInDesignMode()
        {
            DependencyProperty prop = DesignerProperties.IsInDesignModeProperty;
            return (bool)DependencyPropertyDescriptor.FromProperty(prop, typeof(FrameworkElement)).Metadata.DefaultValue;
        }


        /// <summary>
        /// Draws the series for the given groups; RefreshGraphAsync calls it only with a non-empty
        /// list of groups that have students, sorted distinct source years, and a chart left
        /// visible by the issue checks.
        /// </summary>
        abstract public void MakeGraph(List<IStudentGroup> groups, List<int> sourceYears);



        /// <summary>
        /// Receives issues from the processor; every one is treated as a DataIssue.
        /// </summary>
        private void OnProcessorIssue(Issue issue)
        {
            // A missing exit result counts as model-triggered when the exam starts in 2012 or
            // later and the issue's group holds a student whose year ends before 2012;
            // VerifyIfDrawable already refuses such a group, so the issue is dropped.
            bool isModelTriggeredNoResult = ((DataIssue)issue).Code == DataIssue.IssueCodes.ExitResultMissing &&
                                            SelectedExam.FromYear >= 2012 &&
                                            ((DataIssue)issue).Group.Students.Any(s => s.SchoolYear.EndYear < 2012);

            // An equal issue already in TempIssues is removed so this instance, with its actions,
            // takes its place.
            if(TempIssues.Any(i => issue.Equals(i) && !isModelTriggeredNoResult))
                TempIssues.Remove(TempIssues.First(i => i.Equals(issue)));

            if (isModelTriggeredNoResult)
                return;

            if (issue.Actions == null)
                issue.Actions = new List<Tuple<string, Action>>();

            var dataIssue = (DataIssue)issue;

            // Issues tied to a container get a go-to-data action that opens it in the workspace;
            // NoRawModel issues instead get an action that switches to the 100/15 scale.
            if (dataIssue.Container != null &&
                dataIssue.Code != DataIssue.IssueCodes.NoRawModel)
                issue.Actions.Add(new Tuple<string, Action>(Resources.DispersionGraphPanel_GenerateNoDataIssue_Gotodata,
                    () =>
                    {
                        var workspaceController = ServiceLocator.Current.GetInstance<IWorkspaceController>();
                        workspaceController.OpenTab(dataIssue.Container as IGuid);
                    }));

            if (dataIssue.Code == DataIssue.IssueCodes.NoRawModel)
                issue.Actions.Add(new Tuple<string, Action>(Resources.Graph_OnProcessorIssue_Przełącz_na_skalę_100_15,
                    () =>
                    {
                        Scale10015Selected = true;
                    }));


            TempIssues.Add(issue);
        }

        public void RefreshGraph()
        {
            // Nothing is drawn in the designer.
            if(IsInDesignMode()) return;
            // A stored exam ID without a selection is resolved through UpdateAvailableExams first,
            // so the pass has an exam.
            if (_selectedExam == null && Data.SelectedExamID != null)
            {
                UpdateAvailableExams();
            }

            // Three steps are queued in order: show the wait cursor and, while no grouping colors
            // are assigned, the cached bitmap; run the pass; then hide cursor and bitmap.
            Dispatcher.RunTask(() =>
            {
                ShowActivity = true;
                if (CurrentStudentGrouping == null)
                {
                    TempBitmap = Data.TempBitmap;
                    TempBitmapVisibility = true;
                }
                // A cached bitmap makes the chart area visible right away.
                if (Data.TempBitmap != null)
                    ChartVisible = true;
            });
            Dispatcher.RunTaskLater(RefreshGraphAsync);
            Dispatcher.RunTaskLater(() =>
            {
                ShowActivity = false;
                TempBitmapVisibility = false;
                TempBitmap = null;
            });
        }

        /// <summary>
        /// Initiates model asynchronically, based on LORVAVEX assumptions. Synchronized ResfreshGraph() method. 
        /// Manages if chart should be redrawn or added to the exisitng one. 
        /// </summary>
        public void RefreshGraphAsync()
        {
            // Group colors and shapes are settled before any series is built.
            if (Data.GroupingModel != null)
                ManageGroupingColorsAndShapes();

            // With ShouldClearSeries off, series from earlier passes stay on the chart.
            if (ShouldClearSeries)
                Chart.Series.Clear();

            Issues.Clear();
            TempIssues.Clear();

            _panelRefreshedEvent.Publish(new PanelRefreshedEventMsg());

            // A null selection, or one whose groups are all empty, hides the chart and blanks the
            // short description.
            List<IStudentGroup> groups = SelectedStudentGroups != null ? SelectedStudentGroups.ToList() : null;

            if (groups == null)
            {
                Data.ShortDescription = "";
                ChartVisible = false;
                return;
            }
            // Groups with no students are dropped before years or issues are computed.
            groups = groups.Where(g => g.Students.Any()).ToList();

            if (!groups.Any())
            {
                ChartVisible = false;
                Data.ShortDescription = "";
                return;
            }

            // Visible by default for this pass; the issue checks below may turn it off.
            ChartVisible = true;

            // Non-null here because groups is non-empty.
            List<int> sourceYears = GetSourceYears(groups);

            if (CanRaise2012ScaleIssue)
            {
                CheckAndRaise2012ScaleIssue(sourceYears);
            }

            if (ShouldSetUpIssues)
            {
                SetUpIssues(sourceYears);
            }
            
            if (!ChartVisible) // chart visibility may be changed by graph generation error model's issues
            {
                Data.ShortDescription = "";
                return;
            }
            MakeGraph(groups, sourceYears);

            // The long description starts with CustomLongDescription or GraphName; carriage
            // returns are stripped, and Data is written only when the text differs.
            var longDescription = LongDescription(string.IsNullOrEmpty(CustomLongDescription) ? GraphName : CustomLongDescription, Scale10015Selected, sourceYears, Show10015InDescription);
            longDescription = longDescription.Replace("\r", "");
            if (Data.Description != longDescription)
                Data.Description = longDescription;

            // Needs a selected exam at this point, since its short name heads the short
            // description.
            var shortDescription = ShortDescription(SelectedExam.ShortName, sourceYears).Replace("\r", "");
            if (Data.ShortDescription != shortDescription)
                Data.ShortDescription = shortDescription;

            // Issues become visible only now, after MakeGraph may have added to or amended
            // TempIssues.
            CleanUpIssues();
            TempBitmapVisibility = false;
            // Cycle background color because the bitmap is used for caching, therefore it needs 
            //  to first render the Chart background and then the Series, otherwise the background will be empty.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                {
                    // The background ends white; the brief AliceBlue value forces a real change
                    // between the two white assignments.
                    Chart.Background = Brushes.White;
                    var tmpBrush = Chart.Background;

                    Chart.Background = Brushes.AliceBlue;
                    Chart.Background = tmpBrush;
                    // The capture runs at ApplicationIdle priority, after the Background-priority
                    // work and pending layout and rendering.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                        {
                            RenderTempBitmap(Chart);
                        }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Visible means IsVisible and overlapping the parent's area; an element without a
        /// FrameworkElement parent throws ArgumentNullException.
        /// </summary>
        private static bool IsUserVisible(UIElement element)
        {
            if (!element.IsVisible)
                return false;
            var container =
                VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (container == null) throw new ArgumentNullException("container");

            // The element's bounds are mapped into its parent's coordinates; a chart scrolled
            // entirely outside its parent's rectangle fails the intersection test.
            Rect bounds =
                element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.RenderSize.Width, element.RenderSize.Height));
            Rect rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
            return rect.IntersectsWith(bounds);
        }

        /// <summary>
        /// Stores a snapshot of the chart in Data, as an image and as a Base64 string, which
        /// RefreshGraph shows while a pass is prepared as long as no grouping colors are assigned.
        /// </summary>
        private void RenderTempBitmap(FrameworkElement surface)
        {
            if (!IsUserVisible(surface))
                return;

            // A zero or negative size would give an empty bitmap, so nothing is captured.
            if (Chart.ActualHeight<=0 || Chart.ActualWidth<=0)
                return;
            // The layout transform is removed during capture and restored afterwards, so the
            // snapshot is rendered without it.
            Transform temp = surface.LayoutTransform;
            surface.LayoutTransform = null;
            // Sized from Chart at 96 DPI, one pixel per device-independent unit; the casts
            // truncate, so a 400.7 by 300.2 chart gives a 400 by 300 bitmap.
            var bmp = new RenderTargetBitmap((int)Chart.ActualWidth, (int)Chart.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            
            bmp.Render(surface);
            // Freezing makes the bitmap read-only and usable from other threads.
            bmp.Freeze();

            Data.TempBitmap = BitmapConverter.ConvertRenderTargetBitmapToBitmapImage(bmp);
            Data.TempBitmapInString = Convert.ToBase64String(BitmapConverter.ConvertBitmapImageToByteArray(Data.TempBitmap));

            surface.LayoutTransform = temp;
        }

        /// <summary>
        /// Assigns each group of the grouping model a brush and a marker shape keyed by group name,
        /// keeping earlier assignments stable while the grouping and exam stay the same.
        /// </summary>
        private void ManageGroupingColorsAndShapes()
        {
            if (Colors == null)
                Colors = GetColors();

            if (GroupsAndBrushes == null)
                GroupsAndBrushes = new Dictionary<string, Brush>();

            if (Shapes == null)
                Shapes = new ShapesCycler().Sequence().GetEnumerator();

            if (GroupsAndShapes == null)
                GroupsAndShapes = new Dictionary<string, MarkerTypes>();

            // A different grouping name or exam restarts both sequences and assigns them to the
            // groups in order, so the first group gets the first color. Group names must be unique
            // here, since Dictionary.Add throws on a repeated key.
            if ((CurrentStudentGrouping != Data.GroupingModel.CurrentStudentGroupingName) || (SelectedExam != PreviousSelectedExam))
            {
                Colors = GetColors();
                GroupsAndBrushes = new Dictionary<string, Brush>();
                Shapes = new ShapesCycler().Sequence().GetEnumerator();
                GroupsAndShapes = new Dictionary<string, MarkerTypes>();
                CurrentStudentGrouping = Data.GroupingModel.CurrentStudentGroupingName;

                foreach (var group in Data.GroupingModel.Groups)
                {
                    Colors.MoveNext();
                    GroupsAndBrushes.Add(group.Name, Colors.Current);

                    Shapes.MoveNext();
                    GroupsAndShapes.Add(group.Name, Shapes.Current);

                }
            }
            else
            {
                // Otherwise only unseen names take the next color and shape, e.g. with A and B
                // assigned a new group C takes the third pair; empty maps are left empty.
                foreach (var group in Data.GroupingModel.Groups)
                {
                    if (!GroupsAndBrushes.ContainsKey(group.Name) && GroupsAndBrushes.Any())
                    {
                        Colors.MoveNext();
                        GroupsAndBrushes.Add(group.Name, Colors.Current);
                    }
                    if (!GroupsAndShapes.ContainsKey(group.Name) && GroupsAndShapes.Any())
                    {
                        Shapes.MoveNext();
                        GroupsAndShapes.Add(group.Name, Shapes.Current);
                    }
                }
            }
            // Remembered so the next call can detect an exam change.
            PreviousSelectedExam = SelectedExam;

        }

        /// <summary>
        /// The sequence flag is true when the selected exam's short name contains GM, and false
        /// with no exam.
        /// </summary>
        private IEnumerator<Brush> GetColors()
        {
            if (SelectedExam == null)
                return new ColorCycler().Sequence(false).GetEnumerator();
            return new ColorCycler().Sequence(SelectedExam.ShortName.Contains("GM")).GetEnumerator();

        }

        #region Private Fields

        private LORVAVEXProcessor _lorvavexProcessor;

        private bool _shouldClearSeries;
        /// <summary>
        /// On by default; when false RefreshGraphAsync keeps the existing series on the chart.
        /// </summary>
        protected bool ShouldClearSeries
        {
            get { return _shouldClearSeries; }

            set
            {
                if (_shouldClearSeries == value)
                    return;

                _shouldClearSeries = value;
                OnPropertyChanged("ShouldClearSeries");
            }
        }

        private bool _shouldSetUpIssues;
        /// <summary>
        /// On by default; when false RefreshGraphAsync skips SetUpIssues, and with it the
        /// OnProcessorIssue hookup made there.
        /// </summary>
        protected bool ShouldSetUpIssues
        {
            get { return _shouldSetUpIssues; }

            set
            {
                if (_shouldSetUpIssues == value)
                    return;

                _shouldSetUpIssues = value;
                OnPropertyChanged("ShouldSetUpIssues");
            }
        }
        #endregion

        /// <summary>
        /// Raised only in the raw scale when some year is 2012 or later; sourceYears is sorted, so
        /// the message names the earliest such year, e.g. 2013 for [2011, 2013, 2014]. The issue
        /// has no Group, so VerifyIfDrawable never matches it to a series.
        /// </summary>
        private void CheckAndRaise2012ScaleIssue(List<int> sourceYears)
        {
            if (!Scale10015Selected)
                if (sourceYears.Any(year => year >= 2012))
                {
                    TempIssues.Add(new DataIssue(){Message = String.Format(Resources.Graph_CheckAndRaise2012ScaleIssue_Model_LORVAVEX_dla_rocznika_jest_niedostępny, sourceYears.First(y => y >= 2012)), Actions = new List<Tuple<string, Action>>
			                                      	{
			                                      		new Tuple<string, Action>(Resources.Graph_OnProcessorIssue_Przełącz_na_skalę_100_15, () => Scale10015Selected = true)
			                                      	}, Code = DataIssue.IssueCodes.NoRawModel});
                }
        }

        /// <summary>
        /// Recomputes level, tree icon and exam list from the grouping's sources after a student
        /// change, then requests a redraw.
        /// </summary>
        public void StudentCollectionChanged()
        {
            
            SchoolType schoolType=SchoolType.Unknown;
            if (StudentGroupingViewModel != null)
            {
                var sg = StudentGroupingViewModel.Context.Sources;
                // Level follows the school type of the first student in the first source; if that
                // source is empty, the level is left as is and the icon is hidden.
                if (sg.Any())
                {
                    var students = sg.FirstOrDefault().Students; 
                    if (students.Any()) 
                    {
                        schoolType = students.FirstOrDefault().School.Type;
                        Level = Exam.ExamLevelFromSchoolType(schoolType);
                    }
                }
                else
                {
                    // With no sources at all the level becomes Undefined on both models and the
                    // exam, color and grouping state is reset, so the next pass rebuilds colors
                    // whenever the grouping has a non-empty name.
                    StudentGroupingViewModel.Level = Level = Exam.ExamLevel.Undefined;
                    _lastSelectedExam = null;
                    Colors = null;
                    GroupsAndBrushes = null;
                    CurrentStudentGrouping = string.Empty;
                }
            }

            // Liceum and Technikum share the same icon; any other type, including Unknown, hides
            // it.
            switch (schoolType)
            {
                case SchoolType.Gimnazjum:
                    Data.TreeLevelIconPath =
                        "/LORVAVEX.Modules.Gimnazjum;Component/Resources/Icons/gimIcon.png";
                    Data.TreeLevelIconVisibility = true;
                    break;
                case SchoolType.Liceum:
                    Data.TreeLevelIconPath =
                        "/LORVAVEX.Modules.Matura;Component/Resources/Icons/maturaIcon.png";
                    Data.TreeLevelIconVisibility = true;
                    break;
                case SchoolType.Technikum: // technikum includes same matura exams
                    Data.TreeLevelIconPath =
                        "/LORVAVEX.Modules.Matura;Component/Resources/Icons/maturaIcon.png";
                    Data.TreeLevelIconVisibility = true;
                    break;
                default:
                    Data.TreeLevelIconVisibility = false;
                    break;
            }

            UpdateAvailableExams();
            _refreshHelper.DataChanged();
        }

        /// <summary>
        /// Rebuilds AvailableExams from every registered Exam and, when nothing is selected, picks
        /// one.
        /// </summary>
        protected virtual void UpdateAvailableExams()
        {
            var groups = SelectedStudentGroups.ToList();

            var all = ServiceLocator.Current.GetAllInstances<Exam>();

            // Otherwise an exam qualifies when it matches Level and at least one selected
            // student's school year ends within FromYear..ToYear, e.g. a student ending 2014
            // admits an exam of the same level spanning 2012 to 2016.
            if (ForceAllExitExams)
                AvailableExams = all.Where(e => e.Level != Exam.ExamLevel.Sp && e.Level != Exam.ExamLevel.Obut).OrderByDescending(e => e.Rank).ToList();
            else
                AvailableExams = all
                    .Where(
                        exam =>
                        groups.SelectMany(group => group.Students)
                              .Any(
                                  s =>
                                  s.SchoolYear.EndYear >= exam.FromYear && s.SchoolYear.EndYear <= exam.ToYear &&
                                  exam.Level == Level))
                              .OrderByDescending(e => e.Rank)
                              .ToList();

            // The last remembered exam is restored even when the new list lacks it; otherwise the
            // ID saved in Data wins, then the first exam by rank, or null when the list is empty.
            if (SelectedExam == null)
            {
                // When student grouping change (school type)
                // we need to replace the WPF selected item (prev removed)
                // this is most "fluent" solution, because otherwise if
                // there seems to be no available exams panel may replace
                // the previous school level in LORVAVEX Model with the undefined state from selecting
                // an empty item
                if (_lastSelectedExam != null)
                    SelectedExam = _lastSelectedExam;
                else
                    SelectedExam = AvailableExams.FirstOrDefault(x => x.ID == Data.SelectedExamID) ??
                                   AvailableExams.FirstOrDefault();
            }
        }

        /// <summary>
        /// Decides whether a group's series may be drawn from year compatibility and the group's
        /// issues in TempIssues, so it gives its full answer only after those issues are collected.
        /// </summary>
        protected bool VerifyIfDrawable(IStudentGroup studentGroup, bool isGraph = true)
        {
            // An exam starting in 2012 or later cannot draw a group with any student whose year
            // ends before 2012.
            if (SelectedExam.FromYear >= 2012)
            {
                if (studentGroup.Students.Any(s => s.SchoolYear.EndYear < 2012))
                {
                    return false;
                }
            }

            foreach (var lorvavexIssue in TempIssues)
            {
                if (lorvavexIssue is DataIssue)
                {
                    var lorvavexDataIssue = (DataIssue) lorvavexIssue;
                    // Only issues tied to this exact group count; group-less issues such as the
                    // 2012 scale issue are ignored.
                    if (lorvavexDataIssue.Group != null && lorvavexDataIssue.Group.Equals(studentGroup))
                    {
                        if (lorvavexDataIssue.Code == DataIssue.IssueCodes.NoRawModel)
                            return false;

                        // For missing-data codes, groups of 10 students or fewer are refused
                        // outright. With isGraph the issue's Message is extended in place, so each
                        // such call appends the text again.
                        if (lorvavexDataIssue.Code == DataIssue.IssueCodes.EntryResultMissing ||
                            lorvavexDataIssue.Code == DataIssue.IssueCodes.ExitResultMissing ||
                            lorvavexDataIssue.Code == DataIssue.IssueCodes.TraitMissing)
                        {
                            if (studentGroup.Students.Count() <= 10)
                            {
                                if (isGraph)
                                    lorvavexDataIssue.Message += " " +
                                                            Resources.
                                                                Graph_VerifyIfDrawable_Seria_danych_nie_została_wyświetlona_na_wykresie_;
                                return false;
                            }

                            // Larger groups count the students missing the relevant value, reading
                            // the exit score under the current scale.
                            int numberOfMissingResults = 0;
                            string scale = Scale10015Selected ? "100/15" : "raw";
                            switch (lorvavexDataIssue.Code)
                            {
                                case DataIssue.IssueCodes.EntryResultMissing:
                                    string entryScoreTrait = "";
                                    // The entry score trait depends on Level; other levels throw.
                                    switch (Level)
                                    {
                                        case Exam.ExamLevel.Sp:
                                            entryScoreTrait = "obut.score.obut@raw";
                                            break;
                                        case Exam.ExamLevel.Gim:
                                            entryScoreTrait = "sp.score@raw";
                                            break;
                                        case Exam.ExamLevel.Mat:
                                            entryScoreTrait = "gim.score.gmp@raw";
                                            break;
                                        default:
                                            throw new ArgumentOutOfRangeException();
                                    }
                                	numberOfMissingResults =
                                        studentGroup.Students.Count(
                                            s =>
                                            s.NumericTrait(entryScoreTrait) ==
                                            null);
                                    break;
                                case DataIssue.IssueCodes.ExitResultMissing:
                                	numberOfMissingResults =
                                        studentGroup.Students.Count(
                                            s =>
                                            s.NumericTrait(
                                                SelectedExam.GetExitScoreTrait(scale,"")) ==
                                            null);
                                    break;
                                case DataIssue.IssueCodes.TraitMissing:
                                	numberOfMissingResults =
                                        studentGroup.Students.Count(
                                            s =>
                                            s[lorvavexDataIssue.Trait] == null);
                                    break;
                                case DataIssue.IssueCodes.InvalidEntryYear:
                                	numberOfMissingResults =
                                        studentGroup.Students.Count(
                                            s =>
                                            s[lorvavexDataIssue.Trait] == null);
                                    break;
                            }

                        	// Twenty percent or more missing refuses the group: with 40 students,
                        	// 8 missing (8 >= 8.0) refuses it, while 7 missing draws it with those
                        	// students skipped.
                        	if (numberOfMissingResults >= (studentGroup.Students.Count() * 0.2)) // 20%
                            {
                                if (isGraph)
                                    lorvavexDataIssue.Message += " " +
                                                            Resources.
                                                                Graph_VerifyIfDrawable_Seria_danych_nie_została_wyświetlona_na_wykresie_;
                                return false;
                            }

                            // Below the threshold the group stays drawable and the scan continues
                            // with the remaining issues.
                            if (isGraph)
                                lorvavexDataIssue.Message += " " +
                                                        Resources.
                                                            Graph_VerifyIfDrawable_Uczniowie_z_brakującymi_danymi_zostali_pominięci_;
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Builds the exam name, an optional school-type suffix at Mat level and the year list; the
        /// suffix follows the first type from GetSourceSchoolTypes, and types other than Liceum and
        /// Technikum add none.
        /// </summary>
        private string ShortDescription<T>(string examShortName, IList<T> sources)
        {
            var listYears = ListYears(sources);
            var scoreType = "";
            if (Level == Exam.ExamLevel.Mat)
            {
                var sourceSchoolTypes = GetSourceSchoolTypes();
                var schoolType = sourceSchoolTypes.First();
                switch (schoolType)
                {
                    case SchoolType.Liceum:
                        scoreType = " " + Resources.Graph_ShortDescription_LO;
                        break;
                    case SchoolType.Technikum:
                        scoreType = " " + Resources.Graph_ShortDescription_T;
                        break;
                }
            }
            var description = String.Format(Resources.Graph_ShortDescription_Egzamin, examShortName, scoreType) + listYears;
            return description;
        }


        /// <summary>
        /// Zero sources give an empty string, one uses the singular resource, more join the values
        /// with a comma and space, e.g. [2013, 2014] becomes 2013, 2014.
        /// </summary>
        private static string ListYears<T>(IList<T> sources)
        {
            var years = "";
            if (sources.Count == 1)
                years = String.Format(Resources.Graph_ListYears_Rocznik__0_, sources[0]);
            else if (sources.Count > 1)
                years = String.Format(Resources.Graph_ListYears_Roczniki__0_, String.Join(", ", sources));
            return years;
        }

        /// <summary>
        /// Builds the long description; unlike ShortDescription it tests SelectedExam.Level rather
        /// than Level for the school-type suffix.
        /// </summary>
        private string LongDescription(string graphName, bool scale10015Selected, IList<int> sourceYears,
                                       bool includeScale10015)
        {
            var description = graphName;
            if (SelectedExam.Level == Exam.ExamLevel.Mat)
            {
                var sourceSchoolTypes = GetSourceSchoolTypes();
                var schoolType = sourceSchoolTypes.First();
                switch (schoolType)
                {
                    case SchoolType.Liceum:
                        description += Resources.DescriptionLiceum;
                        break;
                    case SchoolType.Technikum:
                    	description += Resources.DescriptionTechnikum;
                        break;
                }
            }
            description += Resources.GraphDescriptionStart;

            // A single year is always named; with several, the raw scale keeps only years before
            // 2012, e.g. [2011, 2012, 2013] lists just 2011, and an all-later list names none.
            if (sourceYears.Count() == 1)
                description += Resources.GraphDescriptionEndSingle + sourceYears.First();
            else
            {
                description += Resources.GraphDescriptionEndMulti;
                // don't add forms before 2012 if they have not been enabled and converted
                if (!scale10015Selected)
                    sourceYears = sourceYears.Where(y => y < 2012).ToList();
                foreach (var year in sourceYears)
                {
                    description += year;
                    // Years from GetSourceYears are distinct, so comparing with Last() places the
                    // separator between entries only.
                    if (year != sourceYears.Last())
                        description += Resources.GraphDescriptionSeparator;
                }
            }
            // The scale note needs both the 100/15 scale and includeScale10015.
            if (scale10015Selected)
            {
                if (includeScale10015)
                {
                    description += Resources.InScale10015;
                }
            }
            return description;
        }


        /// <summary>
        /// Based on source of a student group, calculates school types. 
        /// If student group is empty, school type is junior_high_school by default. 
        /// </summary>
        /// <returns>Set of enums describing school type. </returns>
        public virtual IList<SchoolType> GetSourceSchoolTypes()
        {
            // No grouping model gives an empty list; no SourceStudentGroup sources give Gimnazjum
            // alone.
            if (Data.GroupingModel == null)
            {
                return new List<SchoolType>();
            }

            List<SourceStudentGroup> sources = Data.GroupingModel.Sources.OfType<SourceStudentGroup>().ToList();

            if (sources.Count == 0)
            {
                return new List<SchoolType> { SchoolType.Gimnazjum };
            }

            IEnumerable<Class> classes = sources.Select(s => s.Source).OfType<Class>();
            IEnumerable<SchoolYear> schoolYearsSources = sources.Select(s => s.Source).OfType<SchoolYear>();
            IEnumerable<School> schools = sources.Select(s => s.Source).OfType<School>();
            IEnumerable<Project> projects = sources.Select(s => s.Source).OfType<Project>();

            // School types are collected from each source's school: a class's school, a school
            // year's school, the school itself, and every school of a project, then deduplicated.
            var typeOfSchools = classes.Select(c => c.School)
                                       .Union(schoolYearsSources.Select(sy => sy.School))
                                       .Union(schools)
                                       .Union(projects.SelectMany(p => p.Schools))
                                       .Select(s => s.Type)
                                       .Distinct()
                                       .ToList();
            return typeOfSchools;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so an unsubscription between the null test and the
            // call cannot leave it null.
            PropertyChangedEventHandler eventHandler = PropertyChanged;

            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
        
}
