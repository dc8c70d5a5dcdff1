/*
 * Draws predicted-score curves on a Visifire chart for the selected exam. For each checked year
 * and curve type, it reads predicted scores and corrections from the processor's models, shifts
 * them by gender and dyslexia corrections, and plots them against the entry-exam scale. The nested
 * Model holds the serialized selections, while YearSelection and CurveSelection items back the
 * view's checkboxes, and toggling one requests a refresh. The constructor builds the curve and
 * year lists, restores selections from the model and wires the change handlers; MakeGraph copies
 * the checked items back into the model before drawing. The selected exam's level decides the
 * school type, entry exam, axis labels and offered years, so changing SelectedExam rebuilds years
 * and labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using LORVAVEX.Common;
using LORVAVEX.Common.Graph;
using LORVAVEX.Common.Processor;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Panels.Other.Properties;
using Microsoft.Practices.ServiceLocation;
using Visifire.Charts;

namespace LORVAVEX.Panels.Other
{
	/// <summary>
	/// Data is cast to the nested Model throughout, so it must hold a Model instance.
	/// </summary>
	public class PredictionCurvePanel : Graph
	{
		/// <summary>
		/// Written and returned only by EntryExam, which recomputes it on every read.
		/// </summary>
		private Exam _entryExam;

		private string _xAxisLabel;
		private string _yAxisLabel;

		public string XAxisLabel
		{
			get { return _xAxisLabel; }
			set
			{
				_xAxisLabel = value;
				OnPropertyChanged("XAxisLabel");
			}
		}

		public string YAxisLabel
		{
			get { return _yAxisLabel; }
			set
			{
				_yAxisLabel = value;
				OnPropertyChanged("YAxisLabel");
			}
		}

		/// <summary>
		/// Maps the selected level to an entry exam ID: Sp gives "obut", Gim gives "sp" and Mat
		/// gives "gmp". Single throws if no registered Exam, or more than one, has that ID. Any
		/// other level, Obut included, throws ArgumentOutOfRangeException.
		/// </summary>
		public Exam EntryExam
		{
			get
			{
				IEnumerable<Exam> exams = ServiceLocator.Current.GetAllInstances<Exam>();

				switch (SelectedExam.Level)
				{
					case Exam.ExamLevel.Sp:
						_entryExam = exams.Single(e => e.ID.Equals("obut"));
						break;
					case Exam.ExamLevel.Gim:
						_entryExam = exams.Single(e => e.ID.Equals("sp"));
						break;
					case Exam.ExamLevel.Mat:
						_entryExam = exams.Single(e => e.ID.Equals("gmp"));
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				return _entryExam;
			}
		}

		/// <summary>
		/// Checkbox item for one year. The panel subscribes to PropertyChanged and refreshes when
		/// Selected changes, and MakeGraph reads the checked Year values into Model.SelectedYears.
		/// </summary>
		public class YearSelection : INotifyPropertyChanged
		{
			private string _yearName;

			public string YearName
			{
				get { return _yearName; }
				set
				{
					_yearName = value;
					OnPropertyChanged("YearName");
				}
			}

			private int _year;

			public int Year
			{
				get { return _year; }
				set
				{
					_year = value;
					OnPropertyChanged("Year");
				}
			}

			private bool _selected;

			public bool Selected
			{
				get { return _selected; }
				set
				{
					_selected = value;
					OnPropertyChanged("Selected");
				}
			}

			#region INotifyPropertyChanged Members

			public event PropertyChangedEventHandler PropertyChanged;

			#endregion

			public virtual void OnPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
					handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Checkbox item for one curve type, wired the same way as YearSelection; MakeGraph reads
		/// the checked Curve values into Model.SelectedCurves.
		/// </summary>
		public class CurveSelection : INotifyPropertyChanged
		{
			private string _curveName;

			public string CurveName
			{
				get { return _curveName; }
				set
				{
					_curveName = value;
					OnPropertyChanged("CurveName");
				}
			}


			private CurveType _curve;

			public CurveType Curve
			{
				get { return _curve; }
				set
				{
					_curve = value;
					OnPropertyChanged("Curve");
				}
			}

			private bool _selected;

			public bool Selected
			{
				get { return _selected; }
				set
				{
					_selected = value;
					OnPropertyChanged("Selected");
				}
			}

			#region INotifyPropertyChanged Members

			public event PropertyChangedEventHandler PropertyChanged;

			#endregion

			public virtual void OnPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
					handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// UpdateAvailableYears replaces this list as a whole, and the notification lets the view
		/// rebind.
		/// </summary>
		private List<YearSelection> _availableYears;

		public List<YearSelection> AvailableYears
		{
			get { return _availableYears; }
			set
			{
				_availableYears = value;
				OnPropertyChanged("AvailableYears");
			}
		}

		private List<CurveSelection> _availableCurves;

		public List<CurveSelection> AvailableCurves
		{
			get { return _availableCurves; }
			set
			{
				_availableCurves = value;
				OnPropertyChanged("AvailableCurves");
			}
		}

		/// <summary>
		/// Kept on the Model so it is serialized with it. The setter refreshes, and the
		/// constructor's PropertyChanged handler refreshes again on the same notification.
		/// </summary>
		public bool SecondYearCurves
		{
			get { return ((Model) Data).SecondYearCurves; }
			set
			{
				((Model) Data).SecondYearCurves = value;
				RequestRefresh();
				OnPropertyChanged("SecondYearCurves");
			}
		}

		/// <summary>
		/// For the Mat level this picks Liceum when true and Technikum when false. Besides the
		/// refresh here, the notification makes the constructor's handler rebuild AvailableYears,
		/// because the offered years depend on the school type.
		/// </summary>
		public bool LOSelected
		{
			get { return ((Model) Data).LOSelected; }
			set
			{
				((Model) Data).LOSelected = value;
				RequestRefresh();
				OnPropertyChanged("LOSelected");
			}
		}

		/// <summary>
		/// The inverse of LOSelected, with no setter of its own.
		/// </summary>
		public bool TechnikumSelected
		{
			get { return !((Model) Data).LOSelected; }
		}


		private Visibility _matTypeSelectionVisibility;

		public Visibility MatTypeSelectionVisibility
		{
			get { return _matTypeSelectionVisibility; }
			set
			{
				_matTypeSelectionVisibility = value;
				OnPropertyChanged("MatTypeSelectionVisibility");
			}
		}

		public Visibility SecondYearAvailable
		{
			get { return Visibility.Visible; }
		}

		/// <summary>
		/// DataContract and EnumMember let Model.SelectedCurves serialize these values by member
		/// name.
		/// </summary>
		[DataContract]
		public enum CurveType
		{
			[EnumMember] Male, [EnumMember] Female, [EnumMember] MaleDyslexia, [EnumMember] FemaleDyslexia
		}

		/// <summary>
		/// Persistent state of the panel. Only the DataMember properties (years, curves, fresh
		/// flag, description, exam ID, second-year and LO flags) take part in data-contract
		/// serialization; the axis and scale fields do not.
		/// </summary>
		public class Model : PanelModel, IGraphModel
		{
			private List<int> _selectedYears;

			[DataMember]
			public List<int> SelectedYears
			{
				get { return _selectedYears; }
				set
				{
					// Notifies only when the contents change, so assigning a new list equal to
					// [2015, 2014] over [2015, 2014] raises nothing. Once a list is held, value
					// must be non-null, since SequenceEqual throws ArgumentNullException on a null
					// argument.
					if (_selectedYears == null || !_selectedYears.SequenceEqual(value))
					{
						_selectedYears = value;
						OnPropertyChanged("SelectedYears");
					}
				}
			}

			private List<CurveType> _selectedCurves;

			[DataMember]
			public List<CurveType> SelectedCurves
			{
				get { return _selectedCurves; }
				set
				{
					// Same content check as SelectedYears, with the same non-null requirement.
					if (_selectedCurves == null || !_selectedCurves.SequenceEqual(value))
					{
						_selectedCurves = value;
						OnPropertyChanged("SelectedCurves");
					}
				}
			}

			/// <summary>
			/// True until the first panel is built on this model; that constructor then checks the
			/// first year and first curve as defaults and clears the flag.
			/// </summary>
			private bool _freshModel;

			[DataMember]
			public bool FreshModel
			{
				get { return _freshModel; }
				set
				{
					_freshModel = value;
					OnPropertyChanged("FreshModel");
				}
			}

			private string _description;

			[DataMember]
			public string Description
			{
				get { return _description; }
				set
				{
					_description = value;
					OnPropertyChanged("Description");
				}
			}

			private Common.StudentGroupingControl.StudentGroupingControlModel _groupingModel;

			public Common.StudentGroupingControl.StudentGroupingControlModel GroupingModel
			{
				get { return _groupingModel; }
				set
				{
					_groupingModel = value;
					OnPropertyChanged("GroupingModel");
				}
			}

			private double _minAxisY;

			public double MinAxisY
			{
				get { return _minAxisY; }
				set
				{
					_minAxisY = value;
					OnPropertyChanged("MinAxisY");
				}
			}

			private double _maxAxisY;

			public double MaxAxisY
			{
				get { return _maxAxisY; }
				set
				{
					_maxAxisY = value;
					OnPropertyChanged("MaxAxisY");
				}
			}

			public override PanelInfo PanelInfo
			{
				// First throws if OtherPanelProvider lists no entry whose ContextType is Model.
				get { return OtherPanelProvider.PanelInfoList.First(pi => pi.ContextType == typeof (Model)); }
			}

			private string _selectedExamID;

			[DataMember]
			public string SelectedExamID
			{
				get { return _selectedExamID; }
				set
				{
					_selectedExamID = value;
					OnPropertyChanged("SelectedExamID");
				}
			}

			private bool _autoScaleSelected;

			public bool AutoScaleSelected
			{
				get { return _autoScaleSelected; }
				set
				{
					_autoScaleSelected = value;
					OnPropertyChanged("AutoScaleSelected");
				}
			}

			private bool _scale10015Selected;

			public bool Scale10015Selected
			{
				get { return _scale10015Selected; }
				set
				{
					_scale10015Selected = value;
					OnPropertyChanged("Scale10015Selected");
				}
			}

			private double _minAxisX;

			public double MinAxisX
			{
				get { return _minAxisX; }
				set
				{
					_minAxisX = value;
					OnPropertyChanged("MinAxisX");
				}
			}

			private double _maxAxisX;

			public double MaxAxisX
			{
				get { return _maxAxisX; }
				set
				{
					_maxAxisX = value;
					OnPropertyChanged("MaxAxisX");
				}
			}

			public Uri HelpUri { get { return new Uri(Common.Properties.Resources.UrlAddress + Common.Properties.Resources.UrlKrzywe); } }

			private bool _secondYearCurves;

			[DataMember]
			public bool SecondYearCurves
			{
				get { return _secondYearCurves; }
				set
				{
					_secondYearCurves = value;
					OnPropertyChanged("SecondYearCurves");
				}
			}

			private bool _LOSelected;

			[DataMember]
			public bool LOSelected
			{
				get { return _LOSelected; }
				set
				{
					_LOSelected = value;
					OnPropertyChanged("LOSelected");
				}
			}

			/// <summary>
			/// Starts with empty selections, FreshModel set so the first panel picks defaults, and
			/// Liceum chosen through LOSelected.
			/// </summary>
			public Model()
			{
				Description = Resources.Model_Model_Opis_tabeli;
				Name = Resources.PredictionCurvePanel_PredictionCurvePanel_Krzywe_przewidywanego_wyniku;
				SelectedCurves = new List<CurveType>();
				SelectedYears = new List<int>();
				FreshModel = true;
				LOSelected = true;
				ShouldBeDisplayedInPresenterMode = true;
			}

			/// <summary>
			/// MemberwiseClone copies references, so both selection lists are copied with ToList to
			/// keep the clone's choices independent. Other reference members, such as
			/// GroupingModel, stay shared between the two.
			/// </summary>
			public override object Clone()
			{
				Model clone = (Model) base.MemberwiseClone();

				clone.SelectedYears = SelectedYears.ToList();
				clone.SelectedCurves = SelectedCurves.ToList();

				return clone;
			}

			/// <summary>
			/// The explicit IGraphModel members forward to the same-named members that Model
			/// inherits.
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
		}

		/// <summary>
		/// Running bounds collected over every curve drawn in one MakeGraph call. MakeGraph seeds
		/// them with opposite infinities so that the first curve sets them.
		/// </summary>
		public class Metadata
		{
			public double MinX { get; set; }
			public double MaxX { get; set; }
			public double MinY { get; set; }
			public double MaxY { get; set; }

			public Metadata()
			{

			}
		}

		/// <summary>
		/// Setup order matters here. The chart comes from the view, so the view is created first.
		/// Curves are listed before their handlers are attached, and handlers are attached before
		/// saved selections are restored, so each restore also requests a refresh. Defaults are
		/// applied only for a fresh model, and the panel's own change handler is attached last.
		/// </summary>
		public PredictionCurvePanel(Model model) : base((IGraphModel)model)
		{
			// In the designer, nothing beyond the base constructor runs.
			if (IsInDesignMode()) return;

			GraphName = Resources.PredictionCurvePanel_PredictionCurvePanel_Krzywe_przewidywanego_wyniku;
			CanRaise2012ScaleIssue = false;
			CanRaiseNoMmarIssue = false;
			ShowMakeOtherGraphOption = false;
			ShowShortDescriptionsOption = false;
			ForceAllExitExams = true;

			var view = new PredictionCurvePanelView {DataContext = this};
			View = view;
			Chart = view.predictionCurveChart;

			InitializeChartEvents();

			Scale10015Selected = true;

			CanRaiseSchoolTypeMixUpIssue = false;

			// MakeGraph ignores its groups argument. This single group, holding one default
			// Student, is what the base class sees when StudentCollectionChanged runs.
			SelectedStudentGroups = new List<IStudentGroup>
			{
				new Core.Models.Traits.SimpleStudentGroup
				{
					Students = new List<Student>
					{
						new Student()
					}
				}
			};

			StudentCollectionChanged();

			// This order is the checkbox order, so for a fresh model Male is the default curve.
			AvailableCurves = new List<CurveSelection>
			{
				new CurveSelection { Curve = CurveType.Male, CurveName = Resources.PredictionCurvePanel_PredictionCurvePanel_Chłopcy },
				new CurveSelection { Curve = CurveType.MaleDyslexia, CurveName = Resources.PredictionCurvePanel_PredictionCurvePanel_Chłopcy_z_dysleksją},
				new CurveSelection { Curve = CurveType.Female, CurveName = Resources.PredictionCurvePanel_PredictionCurvePanel_Dziewczęta2},
				new CurveSelection { Curve = CurveType.FemaleDyslexia, CurveName = Resources.PredictionCurvePanel_PredictionCurvePanel_Dziewczęta_z_dysleksją}
			};

			// Builds the year list for the current exam and school type, and re-checks the years
			// saved in Model.SelectedYears.
			UpdateAvailableYears();

			foreach (CurveSelection curve in AvailableCurves)
			{
				curve.PropertyChanged += (sender, args) =>
				{
					if (args.PropertyName == "Selected")
					{
						RequestRefresh();
					}
				};

				if (model.SelectedCurves.Contains(curve.Curve))
				{
					curve.Selected = true;
				}
			}

			// First throws InvalidOperationException if no year is offered for the chosen school
			// type.
			if (model.FreshModel)
			{
				model.FreshModel = false;
				AvailableYears.First().Selected = true;
				AvailableCurves.First().Selected = true;
			}

			PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == "SecondYearCurves")
				{
					RequestRefresh();
				}

				if (args.PropertyName == "LOSelected")
				{
					UpdateAvailableYears();
					RequestRefresh();
				}

				// A new exam can change the school type, so the years, the axis labels and the
				// Mat-only LO/Technikum switch are all recomputed.
				if (args.PropertyName == "SelectedExam")
				{
					UpdateMatTypeSelectionVisibility();
					UpdateAvailableYears();
					UpdateLabels();
				}
			};

			UpdateMatTypeSelectionVisibility();
			UpdateLabels();
		}

		/// <summary>
		/// The Y axis names the selected exam and the X axis names the entry exam for its level,
		/// using the same mapping as EntryExam; both end with the in-scale suffix. Any level other
		/// than Sp, Gim or Mat throws.
		/// </summary>
		private void UpdateLabels()
		{
			string inSkali10015 = Common.Properties.Resources.InScale10015;
			YAxisLabel = String.Format(Resources.PredictionCurvePanelGraphAxis, SelectedExam.ShortName) + inSkali10015;

			switch (SelectedExam.Level)
			{
				case Exam.ExamLevel.Sp:
					XAxisLabel = String.Format(Resources.PredictionCurvePanelGraphAxis, Resources.OBUT) + inSkali10015;
					break;
				case Exam.ExamLevel.Gim:
					XAxisLabel = String.Format(Resources.PredictionCurvePanelGraphAxis, Resources.SP) + inSkali10015;
					break;
				case Exam.ExamLevel.Mat:
					XAxisLabel = String.Format(Resources.PredictionCurvePanelGraphAxis, Resources.GMP) + inSkali10015;
					break;
				default:
					throw new ArgumentOutOfRangeException("Improper exam level was used");
			}
		}

		/// <summary>
		/// Rebuilds the offered years for the current school type and re-checks the saved ones. It
		/// then trims Model.SelectedYears to the years still offered, so a year dropped after
		/// switching from Liceum to Technikum is no longer saved.
		/// </summary>
		private void UpdateAvailableYears()
		{
			SchoolType chosenSchoolType = GetSchoolType();

			// Each provider contributes (school type, year) pairs. Duplicates are removed, the
			// pairs are sorted newest first, and a year is kept only if it matches the chosen
			// school type and PredictedScores returns data for it. With a curriculum duration of
			// 3, for example, year 2015 is checked against source year 2012.
			AvailableYears = ServiceLocator.Current.GetAllInstances<IModelProvider>().SelectMany(m => m.SchoolTypeYears)
				.Distinct()
				.OrderByDescending(y => y)
				.Where(y => LORVAVEXProcessor.Models.PredictedScores(y.Item2 - School.GetCurriculumDuration(chosenSchoolType), y.Item2, SelectedExam, "100/15", chosenSchoolType) != null && y.Item1.Equals(chosenSchoolType))
				.Select(y => new YearSelection
				{
					Year = y.Item2,
					YearName = String.Format("{0} {1}", y.Item1, y.Item2)
				})
				.ToList();

			// Each call creates new YearSelection objects, so handlers are attached afresh here.
			foreach (YearSelection year in AvailableYears)
			{
				year.PropertyChanged += (sender, args) =>
				{
					if (args.PropertyName == "Selected")
					{
						RequestRefresh();
					}
				};

				if (((Model) Data).SelectedYears.Contains(year.Year))
				{
					year.Selected = true;
				}
			}

			((Model) Data).SelectedYears = ((Model) Data).SelectedYears.Where(sy => AvailableYears.Any(ay => ay.Year == sy)).ToList();
		}

		/// <summary>
		/// The LO/Technikum choice matters only for Mat. Hidden, unlike Collapsed, keeps the
		/// control's layout space.
		/// </summary>
		private void UpdateMatTypeSelectionVisibility()
		{
			if (SelectedExam.Level == Exam.ExamLevel.Mat)
			{
				MatTypeSelectionVisibility = Visibility.Visible;
			}
			else
			{
				MatTypeSelectionVisibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Entry point for callers that hold a PanelModel; the cast throws InvalidCastException
		/// unless the model is a Model.
		/// </summary>
		public PredictionCurvePanel(PanelModel model) : this((Model) model)
		{
		}

		public PredictionCurvePanel() : this((Model) null)
		{
		}

		/// <summary>
		/// First writes the checked years and curves into the Model so its saved state matches what
		/// is drawn. It then draws every year and curve pair into the shared metadata bounds,
		/// rounds the axes to multiples of 10, and hands the drawn years back through sourceYears.
		/// </summary>
		public override void MakeGraph(List<IStudentGroup> groups, List<int> sourceYears)
		{
			((Model) Data).SelectedYears = AvailableYears.Where(ay => ay.Selected).Select(ay => ay.Year).ToList();
			((Model) Data).SelectedCurves = AvailableCurves.Where(ac => ac.Selected).Select(ac => ac.Curve).ToList();

			var metadata = new Metadata
			{
				MaxX = Double.NegativeInfinity,
				MinX = Double.PositiveInfinity,
				MaxY = Double.NegativeInfinity,
				MinY = Double.PositiveInfinity
			};

			// Each year and curve pair draws one series, plus a second-year series when
			// SecondYearCurves is set. A pair without data draws nothing.
			foreach (int year in ((Model) Data).SelectedYears)
			{
				foreach (CurveType curve in ((Model) Data).SelectedCurves)
				{
					SchoolType chosenSchoolType = GetSchoolType();
					RenderPredictionCurve("100/15", year, Chart, chosenSchoolType, "", curve, metadata, false);

					if (SecondYearCurves)
						RenderPredictionCurve("100/15", year, Chart, chosenSchoolType, "", curve, metadata, true);
				}
			}

			// Minimums round down and maximums round up past the next multiple of 10. MinX 73.4
			// gives 70 and MaxX 128.2 gives 130, while an exact 130 gives 140.
			Chart.AxesX[0].AxisMinimum = metadata.MinX - metadata.MinX % 10;
			Chart.AxesY[0].AxisMinimum = metadata.MinY - metadata.MinY % 10;
			Chart.AxesX[0].AxisMaximum = metadata.MaxX + 10 - (metadata.MaxX % 10);
			Chart.AxesY[0].AxisMaximum = metadata.MaxY + 10 - (metadata.MaxY % 10);

			// The caller's list is filled in place, and its contents are replaced with the years
			// just drawn.
			sourceYears.Clear();
			sourceYears.AddRange(((Model) Data).SelectedYears);
		}

		/// <summary>
		/// For the Mat level, LOSelected chooses between the two school types. Obut falls back to
		/// Podstawowa, as Sp does.
		/// </summary>
		private SchoolType GetSchoolType()
		{
			switch (SelectedExam.Level)
			{
				case Exam.ExamLevel.Sp:
					return SchoolType.Podstawowa;
				case Exam.ExamLevel.Gim:
					return SchoolType.Gimnazjum;
				case Exam.ExamLevel.Mat:
					if (!LOSelected)
					{
						return SchoolType.Technikum;
					}
					return SchoolType.Liceum;
				case Exam.ExamLevel.Obut:
					return SchoolType.Podstawowa;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// This returns the same school type as GetSchoolType for the Mat, Gim and Sp levels, and
		/// it returns Podstawowa for every other level.
		/// </summary>
		public override IList<SchoolType> GetSourceSchoolTypes()
		{
			if (SelectedExam.Level == Exam.ExamLevel.Mat)
			{
				if (!LOSelected)
				{
					return new List<SchoolType> {SchoolType.Technikum};
				}
				else
					return new List<SchoolType> {SchoolType.Liceum};
			}
			else if(SelectedExam.Level == Exam.ExamLevel.Gim)
				return new List<SchoolType>() { SchoolType.Gimnazjum };

			return new List<SchoolType> { SchoolType.Podstawowa };
		}
		/// <summary>
		/// Builds one line series for a year and curve type. It loads scores and corrections,
		/// offsets the scores by the curve's correction, trims flat runs at both ends and widens
		/// the shared bounds. It then adds the series to the chart.
		/// </summary>
		private void RenderPredictionCurve(string scaleSelected, int year, Chart chart, SchoolType schoolType, string labelPostfix, CurveType type, Metadata metadata, bool secondYear)
		{
			// The source year is the exam year minus the curriculum length, one year further back
			// for second-year curves. With a duration of 3, year 2015 reads 2012, or 2011 when
			// secondYear is set.
			int sourceYear = year - School.GetCurriculumDuration(schoolType) - (secondYear ? 1 : 0);
			double[] scores = LORVAVEXProcessor.Models.PredictedScores(sourceYear, year, SelectedExam, scaleSelected, schoolType);
			Corrections? corrections = LORVAVEXProcessor.Models.Corrections(sourceYear, year, SelectedExam, scaleSelected, schoolType);

			// Missing scores or corrections leave both the chart and the metadata unchanged.
			if (scores == null || !corrections.HasValue) return;

			string descriptionRight = "";
			double correction = 0;

			// Male is the baseline with no offset. Female adds the Female correction, MaleDyslexia
			// adds DyslexiaExit, and FemaleDyslexia adds both. With Female 2.5 and DyslexiaExit
			// -1.0, FemaleDyslexia shifts every score by 1.5.
			switch (type)
			{
				case CurveType.Male:
					descriptionRight = Common.Properties.Resources.PredictionCurvePanel_RenderPredictionCurve_Chłopcy_bez_dysleksji;
					break;
				case CurveType.Female:
					correction += corrections.Value.Female;
					descriptionRight = Resources.PredictionCurvePanel_PredictionCurvePanel_Dziewczęta2;
					break;
				case CurveType.MaleDyslexia:
					correction += corrections.Value.DyslexiaExit;
					descriptionRight = Resources.PredictionCurvePanel_PredictionCurvePanel_Chłopcy_z_dysleksją;
					break;
				case CurveType.FemaleDyslexia:
					correction += corrections.Value.DyslexiaExit + corrections.Value.Female;
					descriptionRight = Resources.PredictionCurvePanel_PredictionCurvePanel_Dziewczęta_z_dysleksją;
					break;
				default:
					throw new ArgumentOutOfRangeException("type");
			}

			// A second-year curve appends its label after a comma, and the whole description is
			// then wrapped as " (…)" for the legend text.
			if (secondYear)
			{
				if (!String.IsNullOrEmpty(descriptionRight)) descriptionRight += ", ";
				descriptionRight += Resources.PredictionCurvePanel_RenderPredictionCurve_drugoroczni;
			}

			if (!String.IsNullOrEmpty(descriptionRight)) descriptionRight = String.Format(" ({0})", descriptionRight);

			// Lines have no markers and are shown in the chart's first legend as a single entry
			// per series.
			var series = new DataSeries
			{
				RenderAs = RenderAs.Line,
				IncludeDataPointsInLegend = false,
				ShowInLegend = true,
				LineThickness = 2,
				MarkerEnabled = false,
				LegendText = String.Format(Resources.PredictionCurvePanel_RenderPredictionCurve_Krzywa_przewidywanego_wyniku__0__1__2_, year, labelPostfix, descriptionRight),
				LegendMarkerType = Visifire.Commons.MarkerTypes.Square,
				Legend = chart.Legends[0].Name,
			};

			// Entry-scale x positions for this year and school type, used when Scale10015Selected
			// is set.
			IEnumerable<double> entry10015Model = GetEntry10015Model(year, schoolType);
			int firstNonEqual = 0;

			// Stops at the first index whose next score differs by more than 1e-08, so a leading
			// flat run keeps only its last point. For [50, 50, 50, 52], firstNonEqual is 2.
			for (; firstNonEqual < scores.Length - 1; firstNonEqual++)
			{
				if (Math.Abs(scores[firstNonEqual] - scores[firstNonEqual + 1]) > 1e-08)
					break;
			}

			// Walks left to the first index that differs from its predecessor by more than 0.01,
			// so a trailing flat run keeps only its first point. For […, 148, 150, 150], it stops
			// on the first 150.
			int firstNonEqualFromRight = scores.Length - 1;
			for (; firstNonEqualFromRight > 0; firstNonEqualFromRight--)
			{
				if (Math.Abs(scores[firstNonEqualFromRight] - scores[firstNonEqualFromRight - 1]) > 0.01)
					break;
			}

			// On the 100/15 scale, the x values come from the entry model array and are indexed by
			// the same positions as the scores. Otherwise the x values are the raw indexes.
			var xValues = Scale10015Selected ? entry10015Model.ToList() : Enumerable.Range(0, scores.Length).Select(n => (double)n).ToList();

			// The bounds use the full arrays rather than the trimmed span, and include this
			// curve's correction.
			metadata.MaxX = Math.Max(metadata.MaxX, xValues.Max());
			metadata.MinX = Math.Min(metadata.MinX, xValues.Min());
			metadata.MaxY = Math.Max(metadata.MaxY, scores.Max() + correction);
			metadata.MinY = Math.Min(metadata.MinY, scores.Min() + correction);

			// Draws only the span between the two trim points, pairing each x with its corrected
			// score. xValues must be at least as long as scores.
			for (int i = firstNonEqual; i <= firstNonEqualFromRight; i++)
			{
				if (i > firstNonEqualFromRight)
					continue;

				// EntryExam is looked up through the service locator again for every point's
				// tooltip.
				series.DataPoints.Add(new DataPoint
				{
					XValue = xValues[i],
					YValue = scores[i] + correction,
					ToolTipText = String.Format(Resources.PredictionCurvePanel_RenderPredictionCurve_, EntryExam.ShortName, SelectedExam.ShortName)
				});
			}

			chart.Series.Add(series);
		}

		/// <summary>
		/// Picks the registry key by school type and appends the year, so Podstawowa with year 2015
		/// reads "sp.obut.100/15.2015". Any other school type throws.
		/// </summary>
		private static IEnumerable<double> GetEntry10015Model(int year, SchoolType schoolType)
		{
			IModelRegistry registry = ServiceLocator.Current.GetInstance<IModelRegistry>();

			switch (schoolType)
			{
				case SchoolType.Podstawowa:
					return registry.Get<double[]>("sp.obut.100/15." + year);
				case SchoolType.Gimnazjum:
					return registry.Get<double[]>("sp.100/15." + year);
				case SchoolType.Liceum:
					return registry.Get<double[]>("mat.gmp.L.100/15." + year);
				case SchoolType.Technikum:
					return registry.Get<double[]>("mat.gmp.T.100/15." + year);
				default:
					throw new ArgumentOutOfRangeException("schoolType");
			}
		}
	}
}
