/*
 * Plots each selected student group as a central value with an interval around it. The value and
 * interval come either from LORVAVEX.Processor or, when UseAverages is set, from a mean of exit
 * scores computed here. MakeGraph turns each group's result into a CIBar. ChooseConfidenceFactor
 * decides whether that bar uses the 90 or the 95 interval. RenderBars or RenderRawAverageBars then
 * fills the chart, and UpdateAxis replaces the Y range when auto scale is off. The nested Model
 * holds the serialized settings that every method here reads through casts of Data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using EnumTools;

using LORVAVEX.Common.Processor;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using static LORVAVEX.Core.Models.ModelGroups;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Utils;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Common.Properties;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.ServiceLocation;
using Visifire.Charts;
using Visifire.Commons;

namespace LORVAVEX.Common.Graph.ConfidenceIntervalGraph
{
	/// <summary>
	/// Every ((Model) Data) cast in this class assumes the panel was built from the nested Model,
	/// which both constructors guarantee.
	/// </summary>
	public class ConfidenceIntervalGraphPanel : Graph
	{
		/// <summary>
		/// Set to 100 by RenderBars when averages are shown on the "100/15" scale, and to 0 in
		/// every other render path.
		/// </summary>
		private double _trendLineHeight;

		/// <summary>
		/// In design mode this returns before View and Chart exist. Chart must be assigned from the
		/// view before InitializeChartEvents so the events attach to that chart.
		/// </summary>
		public ConfidenceIntervalGraphPanel(Model model) : base((IGraphModel)model)
        {
			if( IsInDesignMode() )
				return;

			// Title and subtitle are fixed from UseAverages at construction time.
			GraphName = model.UseAverages
					? Resources.AveragesGraph
					: Resources.ConfidenceIntervalGraph;
			Show10015InDescription = true;
			CustomLongDescription = model.UseAverages
					? Resources.AveragesGraphSubtitle
					: Resources.ConfidenceIntervalGraphSubtitle;

			var view = new ConfidenceIntervalPanelView
			{
				DataContext = this,
				GroupingControl = { ViewModel = StudentGroupingViewModel }
			};
			View = view;
			Chart = view.confidenceIntervalChart;
            InitializeChartEvents();
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException when the PanelModel is not this panel's
        /// Model.
        /// </summary>
        public ConfidenceIntervalGraphPanel(PanelModel model)
            : this((Model)model)
        { }

		public double TrendLineHeight
		{
			get => _trendLineHeight;
			set
			{
				// The comparison suppresses change notifications when the same height is set again
				// on each render.
				if( _trendLineHeight == value )
					return;
				_trendLineHeight = value;
				OnPropertyChanged(nameof(TrendLineHeight));
			}
        }

		/// <summary>
		/// In averages mode, an exam is offered when at least one student in any selected group has
		/// a value under its "100/15" or its "raw" exit trait. Offered exams are sorted by Rank,
		/// highest first.
		/// </summary>
		protected override void UpdateAvailableExams()
		{
			if( !((Model) Data).UseAverages )
				base.UpdateAvailableExams();
			else
			{
				var items = ServiceLocator.Current.GetAllInstances<Exam>();
				var groups = SelectedStudentGroups.ToList();
				// The result is enumerated once per candidate exam, so it is materialised unless
				// it is already a list.
				IList<Exam> all = items as IList<Exam> ?? items.ToList();
				var availableExams = all
						.Where(exam => groups
								.SelectMany(group => group.Students)
								.Any(s => s[exam.GetExitScoreTrait("100/15", "")] != null || s[exam.GetExitScoreTrait("raw", "")] != null));

				AvailableExams = availableExams.OrderByDescending(e => e.Rank).ToList();
				// At Mat level, five exams are removed by ID after sorting.
				if (Level == Exam.ExamLevel.Mat)
				{
					AvailableExams = AvailableExams.Where(e => 
							e.ID != "gm-m" && e.ID != "gm-p" && 
							e.ID != "gh" && e.ID != "gh-p" && e.ID != "gh-h").ToList();
				}
			}

			// An existing selection is kept. Otherwise the exam stored in the model is preferred,
			// then the first one offered; the selection stays null when nothing is available.
			if( SelectedExam == null )
				SelectedExam = AvailableExams.FirstOrDefault(x => x.ID == Data.SelectedExamID) ?? AvailableExams.FirstOrDefault();
		}

		/// <summary>
		/// Groups with a null result, or that VerifyIfDrawable rejects, are skipped. The counter
		/// advances only for drawn bars, so bar Ids run 0, 1, 2… without gaps. When no bar is
		/// drawn, the chart is left unrendered, but UpdateAxis still runs if auto scale is off.
		/// </summary>
		public override void MakeGraph(List<IStudentGroup> groups, List<int> sourceYears)
        {
			UpdateLabels();
            var tempSeries = new List<CIBar>();
			// The same scale key is passed to both the averaging path and the processor path.
			string extScore = Scale10015Selected ? "100/15" : "raw";
            int counter = 0;
            foreach (IStudentGroup studentGroup in groups)
            {
				ProcessingResult processingResult = ((Model) Data).UseAverages
						? GetAverage(studentGroup, SelectedExam, extScore)
						: LORVAVEXProcessor.ProcessGroup(studentGroup, SelectedExam, extScore);
				if( processingResult != null)
                {
                    // The factor is chosen per group, because the 90/95 choice depends on the
                    // group's source and size.
                    var chosenConfidenceFactor = ChooseConfidenceFactor(studentGroup);
                    if (VerifyIfDrawable(studentGroup, true))
                        tempSeries.Add(chosenConfidenceFactor(processingResult, studentGroup, counter++));
                }
            }
            if (tempSeries.Count > 0)
            {
				// Only averages on the raw scale are drawn as columns from zero. Averages on
				// "100/15" and all non-average results are drawn as floating intervals.
				if( ((Model) Data).UseAverages && !Scale10015Selected )
					RenderRawAverageBars(Chart, tempSeries);
				else
					RenderBars(Chart, tempSeries);
            }

			// This overwrites the axis range the render methods just set with the user's
			// MinAxisY/MaxAxisY.
			if( !AutoScaleSelected )
				UpdateAxis(Chart);
		}

		/// <summary>
		/// Queues one ExitResultMissing issue in TempIssues. Its single action opens the workspace
		/// tab of the student's class.
		/// </summary>
		private void GenerateNoDataIssue(IStudentGroup studentGroup, Student student)
		{
			var issue = new DataIssue
			{
				Actions = new List<Tuple<string, Action>>(),
				Code = DataIssue.IssueCodes.ExitResultMissing,
				Group = studentGroup,
				Container = student.Class,
				Message = string.Format(Resources.DispersionGraphPanel_GenerateNoDataIssue_Wynik_egzaminu_nie_jest_podany, SelectedExam.ShortName),
				Trait = null
			};

			issue.Actions.Add(new Tuple<string, Action>(Resources.DispersionGraphPanel_GenerateNoDataIssue_Gotodata, () => ServiceLocator.Current.GetInstance<IWorkspaceController>().OpenTab(issue.Container as IGuid)));
			TempIssues.Add(issue);
		}

		/// <summary>
		/// Uses Welford's running mean: m2 accumulates squared deviations, and m2/((j-1)·j) is the
		/// sample variance divided by j, so stdDev is the standard error. Example: 90, 100, 110
		/// gives mean 100 and m2 200, so stdDev = √(200/6) ≈ 5.77 and Ci95 ≈ 11.3. An empty group
		/// returns mean 0, both intervals 0 and Count 0.
		/// </summary>
		private ProcessingResult GetAverage(IStudentGroup studentGroup, Exam selectedExam, string scale)
		{
			var exit = selectedExam.GetExitScoreTrait(scale, "");
			var students = studentGroup.Students;
			var raws = students
					.Select(s => s.NumericTrait(exit))
					.Where(s => s != null)
					.Select(s => s != null ? s.Value : 0)
					.ToList();
			// When any student lacks a score, a single issue is raised, naming only the first such
			// student.
			if( students.Count() != raws.Count() )
				GenerateNoDataIssue(studentGroup, students.First(s => s.NumericTrait(exit) == null));

			double mean = 0.0, m2 = 0.0, stdDev = 0.0;
			int j = 0;

			foreach( var v in raws )
			{
				var x = v;
				++j;
				var delta = x - mean;
				mean = mean + (delta / j);
				m2 = m2 + (delta * (x - mean));
			}

			// With fewer than two scores, stdDev stays 0, so the interval has zero width.
			if( j > 1 )
				stdDev = Math.Sqrt(m2 / ((j - 1) * j));

			return new ProcessingResult
			{
				LORVAVEX = mean,
				Ci90 = 1.64 * stdDev,
				Ci95 = 1.96 * stdDev,
				Count = j
			};
		}

		/// <summary>
		/// Draws each interval as stacked columns: a transparent segment from zero to the near end,
		/// then a coloured segment spanning the interval, with a black square at the value on top.
		/// For example, 1.2..2.0 stacks transparent 1.2 plus coloured 0.8, and −2..−1 stacks
		/// transparent −1 plus coloured −1. An interval crossing zero, such as −0.5..0.7, gets two
		/// coloured segments, one on each side of zero.
		/// </summary>
		private void RenderBars(Chart chart, IEnumerable<CIBar> tempSeries)
		{
			chart.DataPointWidth = 0.3;
			var series = new DataSeries
			{
				RenderAs = RenderAs.Point,
				ShowInLegend = false,
				MarkerColor = Brushes.Black,
				MarkerType = MarkerTypes.Square,
				MarkerSize = 5,
				Color = Brushes.Black,
				LightingEnabled = false
			};

			var seriesLineAbove = new DataSeries
			{
				RenderAs = RenderAs.StackedColumn,
				ShowInLegend = false,
				Color = Brushes.Transparent,
				LightingEnabled = false
			};

			var seriesLineBelow = new DataSeries
			{
				RenderAs = RenderAs.StackedColumn,
				ShowInLegend = false,
				LightingEnabled = false
			};

			// These track the lowest StartValue and highest EndValue, which set the symmetric axis
			// below.
			double max = double.MinValue;
			double min = double.MaxValue;

			foreach (var barData in tempSeries)
			{
				var desc = TrimLabelDesc(barData.Description);
				Brush pointColor;
				// Bars share a colour through the label text before the first colon. An unmatched
				// label takes the next colour from Colors, advancing it for every such bar.
				if (GroupsAndBrushes.ContainsKey(desc))
					pointColor = GroupsAndBrushes[desc];
				else
				{
					Colors.MoveNext();
					pointColor = Colors.Current;
				}

				series.DataPoints.Add(new DataPoint { AxisXLabel = barData.Text, YValue = barData.Value, ToolTipText = barData.Description });

				if (barData.StartValue >= 0 && barData.EndValue >= 0)
				{
					seriesLineAbove.DataPoints.Add(new DataPoint { AxisXLabel = barData.Text, YValue = barData.StartValue, ToolTipText = null });
					seriesLineBelow.DataPoints.Add(new DataPoint { AxisXLabel = barData.Text, YValue = barData.EndValue - barData.StartValue, Color = pointColor, ToolTipText = barData.Description });
				}
				else if (barData.StartValue < 0 && barData.EndValue < 0)
				{
					seriesLineAbove.DataPoints.Add(new DataPoint { AxisXLabel = barData.Text, YValue = barData.EndValue, ToolTipText = null });
					seriesLineBelow.DataPoints.Add(new DataPoint { AxisXLabel = barData.Text, YValue = barData.StartValue - barData.EndValue, Color = pointColor, ToolTipText = barData.Description });
				}
				else
				{
					seriesLineAbove.DataPoints.Add(new DataPoint { AxisXLabel = barData.Text, YValue = barData.StartValue, Color = pointColor, ToolTipText = barData.Description });
					seriesLineBelow.DataPoints.Add(new DataPoint { AxisXLabel = barData.Text, YValue = barData.EndValue, Color = pointColor, ToolTipText = barData.Description });
				}

				if (barData.StartValue < min)
					min = barData.StartValue;

				if (barData.EndValue > max)
					max = barData.EndValue;
			}

			// The marker series is added last, after both stacked series.
			chart.Series.Add(seriesLineAbove);
			chart.Series.Add(seriesLineBelow);
			chart.Series.Add(series);

			// Averages on the "100/15" scale are centred on 100, so the range is shifted to be
			// relative to 100 and the trend line moves there.
			bool moveUp = ((Model) Data).UseAverages && ((Model) Data).Scale10015Selected;
			TrendLineHeight = moveUp ? 100 : 0;
			if( moveUp )
			{
				min -= 100;
				max -= 100;
			}
			// Pads by 0.2, rounds outward, and adds one. Example: min −1.3 → −2 and max 2.1 → 3,
			// so absMax is 3, and a non-average graph uses the fixed −4..4 with interval 2.
			// Averages 92..108 shift to −8..8, become −9..9, and the axis is 91..109 with interval
			// 4.5.
			min = Math.Ceiling(min - 0.2) - 1;
			max = Math.Floor(max + 0.2) + 1;
			var absMax = Math.Max(Math.Abs(min), Math.Abs(max));
			if( !((Model) Data).UseAverages && absMax <= 4 )
			{
				chart.AxesY[0].AxisMinimum = -4;
				chart.AxesY[0].AxisMaximum = +4;
				chart.AxesY[0].Interval = 2;
			}
			else
			{
				chart.AxesY[0].AxisMinimum = -absMax + (moveUp ? 100 : 0);
				chart.AxesY[0].AxisMaximum = +absMax + (moveUp ? 100 : 0);
				chart.AxesY[0].Interval = absMax / 2;
			}
		}

		/// <summary>
		/// Returns the text before the first colon, e.g. "A: x" → "A". A label starting with a
		/// colon, or without one, is returned whole.
		/// </summary>
		private string TrimLabelDesc(string label)
		{
			var colonIndex = label.IndexOf(":", StringComparison.Ordinal);
			if (colonIndex > 0)
				return label.Substring(0, colonIndex);
			return label;
		}

		/// <summary>
		/// Draws filled columns from zero up to each value, with a black candlestick per bar. The
		/// candlestick's last two Y values carry the interval end and start, and its first two are
		/// zero.
		/// </summary>
		private void RenderRawAverageBars(Chart chart, IEnumerable<CIBar> tempSeries)
		{
			double max = double.MinValue;
			double min = double.MaxValue;
			var columns = new DataSeries
			{
				RenderAs = RenderAs.Column,
				ShowInLegend = false,
				LightingEnabled = false,
				ShadowEnabled = false,
				Bevel = false
			};

			var errorBoxes = new DataSeries
			{
				RenderAs = RenderAs.CandleStick,
				ShowInLegend = false,
				LightingEnabled = false,
				ShadowEnabled = false,
				PriceDownColor = Brushes.Black,
				PriceUpColor = Brushes.Black
			};

			// MakeGraph passes Chart itself as the chart argument, so this width applies to the
			// chart being filled.
			Chart.DataPointWidth = 5;
			foreach (var barData in tempSeries)
			{
				var desc = TrimLabelDesc(barData.Description);
				Brush pointColor;
				if (GroupsAndBrushes.ContainsKey(desc))
					pointColor = GroupsAndBrushes[desc];
				else
				{
					Colors.MoveNext();
					pointColor = Colors.Current;
				}

				columns.DataPoints.Add(new DataPoint { AxisXLabel = barData.Text, YValue = barData.Value, ToolTipText = barData.Description, Color = pointColor });
				errorBoxes.DataPoints.Add(new DataPoint { AxisXLabel = barData.Text, YValues = new double[] { 0, 0, barData.EndValue, barData.StartValue }, ToolTipText = barData.Description });

				if (barData.StartValue < min)
					min = barData.StartValue;

				if (barData.EndValue > max)
					max = barData.EndValue;
			}

			chart.Series.Add(columns);
			chart.Series.Add(errorBoxes);

			TrendLineHeight = 0;
			// The axis always starts at zero. For example, a highest end of 47.9 gives
			// floor(48.1)+1 = 49, with gridlines every 10.
			max = Math.Floor(max + 0.2) + 1;
			chart.AxesY[0].AxisMinimum = 0;
			chart.AxesY[0].AxisMaximum = max;
			chart.AxesY[0].Interval = 10;
		}

		/// <summary>
		/// Sp level always gets 90. A merged (not separate) grouping whose sources include a school
		/// year, school or project gets 95 for the group whose count equals all sources combined. A
		/// group that is not a SimpleStudentGroup, has no source, or belongs to a user-defined
		/// grouping gets 90. Any other group gets 95 only if its own source is a school year,
		/// school or project.
		/// </summary>
		private Func<ProcessingResult, IStudentGroup, int, CIBar> ChooseConfidenceFactor(IStudentGroup group)
		{
			if( Level == Exam.ExamLevel.Sp )
				return Ci90CIBar;

			var ssg = group as SimpleStudentGroup;

			Func<SimpleStudentGroup, bool> isSchoolYearOrMore = g => g != null &&
					(g.Source.Source is SchoolYear || g.Source.Source is School || g.Source.Source is Project);
			Func<SourceStudentGroup, bool> isSourceGroupSchoolYearOrMore = g => g != null &&
					(g.Source is SchoolYear || g.Source is School || g.Source is Project);
			var student_grouping_model = StudentGroupingViewModel.Context;
			if (student_grouping_model.IsSeparate == false)
			{
				var anySchoolYearOrMore = student_grouping_model.Sources.Any(
						source => isSourceGroupSchoolYearOrMore(source as SourceStudentGroup));
				if (anySchoolYearOrMore && ssg != null)
				{
					var sum = student_grouping_model.Sources.Sum(g => g.StudentCount);
					// Example: sources of 30 and 25 students; the merged group of 55 matches the
					// sum and gets the 95 interval.
					if (sum == ssg.StudentCount)
						return Ci95CIBar;
				}
			}
			if( ssg == null || ssg.Source == null )
				return Ci90CIBar;

			var grouping = student_grouping_model.CurrentStudentGrouping;
			if (!(grouping is NoGrouping) && !(grouping is SchoolGrouping) && !(grouping is SchoolYearGrouping))
			{
				// group is user grouping

				return Ci90CIBar;
			}

			return isSchoolYearOrMore(ssg)
					? (Func<ProcessingResult, IStudentGroup, int, CIBar>) Ci95CIBar
					: Ci90CIBar;
		}
		//LORVAVEX +- ci
		private CIBar Ci90CIBar(ProcessingResult result, IStudentGroup studentGroup, int counter)
		{
			// The format is picked for averages or index mode, and the bar is built with the 90
			// half-width.
			var descriptionFormat = ((Model) Data).UseAverages
					? Resources.ConfidenceIntervalGraphPanel_GroupSeriesDescription90Format_avg
					: Resources.ConfidenceIntervalGraphPanel_GroupSeriesDescription90Format_;
			return CreateCIBar(result, studentGroup, counter, result.Ci90, descriptionFormat);
		}

		//LORVAVEX +/- ci
		private CIBar Ci95CIBar(ProcessingResult result, IStudentGroup studentGroup, int counter)
		{
			// Same as the 90 variant, but uses the 95 half-width and formats.
			var descriptionFormat = ((Model) Data).UseAverages
					? Resources.ConfidenceIntervalGraphPanel_GroupSeriesDescription95Format_avg
					: Resources.ConfidenceIntervalGraphPanel_GroupSeriesDescription95Format_;
			return CreateCIBar(result, studentGroup, counter, result.Ci95, descriptionFormat);
		}

		/// <summary>
		/// When some students had no result, the trailing "(…)" of the label is replaced with the
		/// count actually used. For example, "3A (28)" with 25 results becomes "3A (25)"; this path
		/// requires the label to contain '('. The tooltip still formats the original label.
		/// </summary>
		private static CIBar CreateCIBar(ProcessingResult result, IStudentGroup studentGroup, int counter, double ci, string descriptionFormat)
		{
			var text = studentGroup.Label;
			var count = studentGroup.Students.Count() - result.Count;
			if (count > 0)
			{
				text = text.Remove(text.LastIndexOf('('));
				text += $"({result.Count})";
			}
            return new CIBar
            {
                Id = counter.ToString(CultureInfo.InvariantCulture),
                Text = text,
                Value = result.LORVAVEX,
                StartValue = result.LORVAVEX - ci,
                EndValue = result.LORVAVEX + ci,
                Description = string.Format(descriptionFormat, studentGroup.Label, result.LORVAVEX, ci)
            };
        }

		/// <summary>
		/// The exam short name is appended directly, with no separator.
		/// </summary>
		public void UpdateLabels()
		{
			YAxisLabel = ((Model) Data).UseAverages
					? Resources.ConfidenceIntervalGraphPanel_UpdateLabels_Średni_wynik_
					: Resources.Lorvavex;
			if( SelectedExam != null )
				YAxisLabel += SelectedExam.ShortName;
		}

		/// <summary>
		/// Applies the user's Y range and searches for a division count, starting at 6, that puts a
		/// gridline exactly on zero, or on 100 for averages on "100/15". Example: −0.5..3 gives an
		/// increment of 0.583 at 6 divisions, which is wider than 0.5, so the loop moves to 7
		/// divisions (step 0.5). The interval is then −0.5/−1 = 0.5.
		/// </summary>
		protected void UpdateAxis(Chart chart)
		{
			chart.AxesY[0].AxisMaximum = MaxAxisY;
			chart.AxesY[0].AxisMinimum = MinAxisY;
			chart.AxesY[0].Interval = 1;

			bool exitsAdded = ((Model) Data).UseAverages && Scale10015Selected;
			int startingIncrement = 6;
			int zero = exitsAdded ? 100 : 0;
			double increment;
			while (true)
			{
				increment = (MaxAxisY - MinAxisY) / startingIncrement;
				double step = ((Model) Data).UseAverages && Scale10015Selected
						? Math.Ceiling((zero - MinAxisY) / increment)
						: Math.Ceiling(MinAxisY / increment);
				// A ceiling of zero or more while Min is below zero means one increment is wider
				// than the distance to zero, so more divisions are tried.
				if (!((Model) Data).UseAverages && step >= zero && MinAxisY < zero)
				{
					startingIncrement++;
					continue;
				}
				if (((Model) Data).UseAverages && Math.Abs(step-0.0) < 0.001 && MinAxisY < zero && MaxAxisY > zero)
				{
					startingIncrement++;
					continue;
				}
				break;
			}

			// The interval divides the gap from Min to zero (or 100) into whole steps. Example:
			// averages on "100/15" with 75..125 give an increment of 8.33, so 25/3 = 8.33. With
			// Min at or above zero, the increment is just rounded up.
			if (MinAxisY >= zero)
				chart.AxesY[0].Interval = Math.Ceiling(increment);
			else
			{
				chart.AxesY[0].Interval = ((Model) Data).UseAverages && Scale10015Selected
						? (zero - MinAxisY)/Math.Ceiling((zero - MinAxisY)/increment)
						: MinAxisY/Math.Ceiling(MinAxisY/increment);
			}
		}

        /// <summary>
        /// Value is the centre. StartValue and EndValue are the centre minus and plus the chosen
        /// half-width. Text is the X label; Description is the tooltip and the colour key.
        /// </summary>
        internal class CIBar
        {
            public string Id { get; set; }

			public string Text { get; set; }

            public double EndValue { get; set; }

            public double StartValue { get; set; }

			public double Value { get; set; }

            public string Description { get; set; }

        }
		/// <summary>
		/// The data contract for the panel. The names given in DataMember attributes are what saved
		/// data is matched on.
		/// </summary>
		[DataContract]
		public class Model : PanelModel, IGraphModel, IRelatablePanelModel
		{
			#region Members

			/// <summary>
			/// Cache for PanelInfo; it is not serialized and is rebuilt lazily on first access.
			/// </summary>
			[NonSerialized]
			private PanelInfo _panelInfo;

			protected bool _scale10015Selected;

			private bool _autoScaleSelected;
			private string _description;
			private StudentGroupingControlModel _groupingModel;
			private double _minAxisY;
			private double _maxAxisY;
			private string _selectedExamID;
			private string _yAxisLabel;
			private string _xAxisLabel;
			private double _minAxisX;
			private double _maxAxisX;
			private bool _useAverages;

			#endregion

			/// <summary>
			/// A shallow copy with its own GroupingModel clone, so copies do not share grouping
			/// state; other references remain shared.
			/// </summary>
			public override object Clone()
			{
				var model = (Model) MemberwiseClone();
				model.GroupingModel = GroupingModel.Clone();
				return model;
			}

			/// <summary>
			/// Index mode starts at ±3 and averages start at 75..125. Both start with the "100/15"
			/// scale and auto scale selected.
			/// </summary>
			public Model(StudentGroupingControlModel groupingModel = null, bool useAverages = false)
			{
				UseAverages = useAverages;
				Name = useAverages
						? Resources.AveragesGraph
						: Resources.ConfidenceIntervalGraph;
				GroupingModel = groupingModel ?? new StudentGroupingControlModel();
				Description = Resources.GraphDescription;
				Scale10015Selected = true;
				AutoScaleSelected = true;
				if (!UseAverages)
				{
					MaxAxisY = 3.0;
					MinAxisY = -3.0;
				}
				else
				{
					MaxAxisY = 125;
					MinAxisY = 75;
				}
			}

			/// <summary>
			/// Copies only from IGraphModel panels. The grouping is cloned, and the level is set
			/// before the scale so the copied values match the source panel.
			/// </summary>
			public void CopyFromRelatedPanel(PanelModel related, SchoolType schoolType)
			{
				var graph_related = related as IGraphModel;
				if( graph_related != null )
				{
					GroupingModel = graph_related.GroupingModel.Clone();
					Level = related.Level;
					SelectedExamID = graph_related.SelectedExamID;
					Scale10015Selected = graph_related.Scale10015Selected;
				}
			}

			#region Properties

			[DataMember]
			public bool AutoScaleSelected
			{
				get => _autoScaleSelected;
				set
				{
					if( _autoScaleSelected == value )
						return;
					_autoScaleSelected = value;
					OnPropertyChanged(nameof(AutoScaleSelected));
				}
			}

			[DataMember]
			public string Description
			{
				get => _description;
				set
				{
					if( string.Equals(_description, value) )
						return;
					_description = value;
					OnPropertyChanged(nameof(Description));
				}
			}

			/// <summary>
			/// Serialized as "Accumulator". Changing this Name would stop saved grouping data from
			/// being read.
			/// </summary>
			[DataMember(Name = "Accumulator")]
			public StudentGroupingControlModel GroupingModel
			{
				get => _groupingModel;
				set
				{
					if( _groupingModel == value )
						return;
					_groupingModel = value;
					OnPropertyChanged(nameof(GroupingModel));
				}
			}

			[DataMember]
			public double MinAxisY
			{
				get => _minAxisY;
				set
				{
					if( _minAxisY == value )
						return;
					_minAxisY = value;
					OnPropertyChanged(nameof(MinAxisY));
				}
			}

			[DataMember]
			public double MaxAxisY
			{
				get => _maxAxisY;
				set
				{
					if( _maxAxisY == value )
						return;
					_maxAxisY = value;
					OnPropertyChanged(nameof(MaxAxisY));
				}
			}

			/// <summary>
			/// Picks the single registered PanelInfo whose context is this Model, whose tag matches
			/// the averages flag, and whose level is not Sp. Single throws if none or several
			/// match.
			/// </summary>
			public override PanelInfo PanelInfo
			{
				get
				{
					if( _panelInfo != null ) return _panelInfo;

					bool filterSp = true;
					var requiredTag = UseAverages ? "average" : null;
					_panelInfo = ServiceLocator.Current
							.GetAllInstances<IPanelProvider>()
							.SelectMany(pp => pp.PanelInfos).Single(pi =>
							{
								if( pi.ContextType != typeof(Model)
										|| pi.Tag != requiredTag )
									return false;
								if( filterSp )
									return pi.Level != Exam.ExamLevel.Sp;
								return true;
							});

					return _panelInfo;
				}
			}

			/// <summary>
			/// Serialized as "SelectedDataTypeID", so saved data keeps that key.
			/// </summary>
			[DataMember(Name = "SelectedDataTypeID")]
			public string SelectedExamID
			{
				get => _selectedExamID;
				set
				{
					if( string.Equals(_selectedExamID, value) )
						return;
					_selectedExamID = value;
					OnPropertyChanged(nameof(SelectedExamID));
				}
			}

			[DataMember]
			public bool Scale10015Selected
			{
				// Outside Gim level this always reads true. Only at Gim does the stored flag
				// decide.
				get => Level != Exam.ExamLevel.Gim || _scale10015Selected;
				set
				{
					if( _scale10015Selected == value ) return;
					_scale10015Selected = value;
					OnPropertyChanged(nameof(Scale10015Selected));
				}
			}

			[DataMember]
			public string YAxisLabel
			{
				get => _yAxisLabel;
				set
				{
					if( string.Equals(_yAxisLabel, value) )
						return;
					_yAxisLabel = value;
					OnPropertyChanged(nameof(YAxisLabel));
				}
			}

			public string XAxisLabel
			{
				get => _xAxisLabel;
				set
				{
					if( string.Equals(_xAxisLabel, value) )
						return;
					_xAxisLabel = value;
					OnPropertyChanged(nameof(XAxisLabel));
				}
			}

			public double MinAxisX
			{
				get => _minAxisX;
				set
				{
					if( _minAxisX == value )
						return;
					_minAxisX = value;
					OnPropertyChanged(nameof(MinAxisX));
				}
			}

			public double MaxAxisX
			{
				get => _maxAxisX;
				set
				{
					if( _maxAxisX == value )
						return;
					_maxAxisX = value;
					OnPropertyChanged(nameof(MaxAxisX));
				}
			}

			/// <summary>
			/// Points to one of two help pages, built by concatenating resource strings.
			/// </summary>
			public Uri HelpUri => !UseAverages
					? new Uri(LORVAVEX.Common.Properties.Resources.UrlAddress +
							LORVAVEX.Common.Properties.Resources.UrlWskazniki)
					: new Uri(LORVAVEX.Common.Properties.Resources.UrlAddress +
							LORVAVEX.Common.Properties.Resources.UrlSrednieWyniki);

			/// <summary>
			/// IsRequired=false lets older data without this member load, leaving the flag false.
			/// </summary>
			[DataMember(IsRequired = false)]
			public bool UseAverages
			{
				get => _useAverages;
				set
				{
					if( _useAverages == value )
						return;
					_useAverages = value;
					// Raised for PanelInfo and HelpUri as well, because both are derived from this
					// flag.
					OnPropertyChanged(nameof(PanelInfo));
					OnPropertyChanged(nameof(HelpUri));
					OnPropertyChanged(nameof(UseAverages));
				}
			}
			#endregion

			// re-type these because interface implementation in LORVAVEX.Core is a little convoluted
			string IGraphModel.ShortDescription { get => base.ShortDescription; set => base.ShortDescription = value; }
			/// <summary>
			/// Each explicit implementation forwards to the base PanelModel member of the same
			/// name.
			/// </summary>
			string IGraphModel.TreeLevelIconPath { get => base.TreeLevelIconPath; set => base.TreeLevelIconPath = value; }
			bool IGraphModel.TreeLevelIconVisibility { get => base.TreeLevelIconVisibility; set => base.TreeLevelIconVisibility = value; }
			string IGraphModel.TempBitmapInString { get => base.TempBitmapInString; set => base.TempBitmapInString = value; }
			System.Windows.Media.Imaging.BitmapImage IGraphModel.TempBitmap { get => base.TempBitmap; set => base.TempBitmap = value; }
		}
	}
}
