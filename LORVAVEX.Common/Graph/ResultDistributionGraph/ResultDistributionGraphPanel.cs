/*
 * Draws smoothed score distributions (Gaussian kernel density estimates) of predicted and actual
 * exam results on the 100/15 scale for the first selected student group. MakeGraph collects actual
 * and predicted scores and raises a data issue when some students lack an actual score. It then
 * builds one shared x-grid in GraphMetaData, renders a filled area and an outline for each
 * distribution, and draws dashed vertical average lines. GraphMetaData is mutated across these
 * calls, so the predicted series must render before the actual one, and average lines only after
 * Ymax is final. Model keeps the persisted panel settings such as axis limits and the auto-scale
 * flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using LORVAVEX.Common.Helpers;
using LORVAVEX.Common.Processor;
using LORVAVEX.Common.Properties;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.ServiceLocation;
using System.Collections;

namespace LORVAVEX.Common.Graph.ResultDistributionGraph
{
	public class ResultDistributionGraphPanel : Graph
	{
		/// <summary>
		/// Number of evaluation points on the x-grid; the step is (Xmax - Xmin) / 200, e.g. 0.45
		/// for a 60 to 150 range.
		/// </summary>
		internal const int PointCount = 201;

		public ResultDistributionGraphPanel(Model model)
			: base((IGraphModel)model)
		{
			// In the designer the view, chart and events are not created at all.
			if (IsInDesignMode())
				return;

			GraphName = Resources.ResultDistributionGraphName;
			Show10015InDescription = true;
			Scale10015Selected = true;

			// Single selection matches MakeGraph, which only reads groups.First().
			StudentGroupingViewModel.SingleGroupSelection = true;
			ResultDistributionGraphPanelView view = new ResultDistributionGraphPanelView
			{
				DataContext = this,
				GroupingControl = { ViewModel = StudentGroupingViewModel }
			};

			View = view;
			Chart = view.resultDistributionChart;
			InitializeChartEvents();
		}

		public ResultDistributionGraphPanel(PanelModel model)
			: this((Model)model)
		{
		}

		public override void MakeGraph(List<IStudentGroup> groups, List<int> sourceYears)
		{
			XAxisLabel = Resources.ResultDistributionXAxisStart + SelectedExam.ShortName + Resources.ResultDistributionXAxisEnd;
			YAxisLabel = Resources.Probability;
			// Enumerable.First throws on an empty list, so at least one group must be passed.
			IStudentGroup analyzedGroup = groups.First();
			ColorCycler cycler = new ColorCycler();

			List<double> scores = new List<double>();
			scores.AddRange(analyzedGroup.Students.Where(s => s[SelectedExam.GetExitScoreTrait("100/15", "")] != null).Select(student => Convert.ToDouble(student[SelectedExam.GetExitScoreTrait("100/15", "")])));
			// A shorter list means at least one student has no actual score, which is what
			// GenerateNoGimResultIssue relies on to find one.
			if (scores.Count != analyzedGroup.Students.Count())
				GenerateNoGimResultIssue(analyzedGroup);

			// Null predictions are dropped, so this list can be shorter than the group.
			var predictedGimValues = (from s in analyzedGroup.Students select LORVAVEXProcessor.PredictedScore(s, SelectedExam, "100/15", analyzedGroup) into score where score != null select (double)score).ToList();
			if (!predictedGimValues.Any())
				return; // jesli nie ma wyników przewidywanych

			// The x-grid spans both lists so both curves share the same points.
			GraphMetaData mData = InferGraphMetadata(scores, predictedGimValues);
			if (VerifyIfDrawable(analyzedGroup, true))
			{
				// Predicted goes first because it sets YMaxPredicted, which the actual series
				// compares against when choosing Ymax.
				RenderGraphSeries(Chart, analyzedGroup, mData, predictedGimValues, false, cycler.BrushColours);

				// Without actual scores Ymax is never set by RenderGraphSeries, so it is taken
				// here from the predicted peak or the manual MaxAxisY.
				if (scores.Any())
					RenderGraphSeries(Chart, analyzedGroup, mData, scores, true, cycler.BrushColours);
				else
					mData.Ymax = AutoScaleSelected ? mData.YMaxPredicted : MaxAxisY;

				double avgPredictedScore = predictedGimValues.Average();

				// Average lines run from 0 up to Ymax, so they must come after Ymax is settled
				// above.
				RenderAvgLine(Chart, mData, false, avgPredictedScore, cycler.BrushColours);
				if (scores.Any())
				{
					double avgActualScore = scores.Average();
					RenderAvgLine(Chart, mData, true, avgActualScore, cycler.BrushColours);
				}
			}
			else
			{
				// An undrawable group hides the chart, clears its description and skips the axis
				// update below.
				ChartVisible = false;
				Data.ShortDescription = "";
				return;
			}

			//wykresy powinny mieć tę samą wysokość
			Chart.AxesY[0].AxisMaximum = mData.Ymax;

			//# sprawdAn czy została wybrana skala automatyczna czy recznie ustawiona
			if (!AutoScaleSelected)
			{
				// Manual mode uses the stored Model limits; auto mode uses 0 to Ymax and the
				// computed Xmin to Xmax.
				UpdateAxis(Chart, MaxAxisY, MinAxisY, MaxAxisX, MinAxisX);
			}
			else
				UpdateAxis(Chart, mData.Ymax, 0, mData.Xmax, mData.Xmin);
		}

		/// <summary>
		/// Sets both axes in one place and hides the Y axis labels in either mode.
		/// </summary>
		internal static void UpdateAxis(Visifire.Charts.Chart chart, double maxY, double minY, double maxX, double minX)
		{
			chart.AxesY[0].AxisMaximum = maxY;
			chart.AxesY[0].AxisMinimum = minY;
			chart.AxesX[0].AxisMaximum = maxX;
			chart.AxesX[0].AxisMinimum = minX;
			chart.AxesY[0].AxisLabels.Enabled = false;
		}

		/// <summary>
		/// Only called after a count mismatch, so First below always finds a student without a
		/// score; its class becomes the issue container.
		/// </summary>
		private void GenerateNoGimResultIssue(IStudentGroup analyzedGroup)
		{
			var issue = new DataIssue
			{
				Actions = new List<Tuple<string, Action>>(),
				Code = DataIssue.IssueCodes.ExitResultMissing,
				Group = analyzedGroup,
				Container = analyzedGroup.Students.First(s => s[SelectedExam.GetExitScoreTrait("100/15", "")] == null).Class,
				Message = string.Format(Resources.ResultDistributionGraphPanel_GenerateNoGimResultIssue_Wynik_egzaminu__0__nie_jest_podany, SelectedExam.ShortName),
				Trait = null
			};

			// The workspace controller is resolved when the action runs, opening the container's
			// tab.
			issue.Actions.Add(new Tuple<string, Action>(Resources.DispersionGraphPanel_GenerateNoDataIssue_Gotodata, () =>
			{
				ServiceLocator.Current.GetInstance<LORVAVEX.Core.Messages.IWorkspaceController>().OpenTab(issue.Container as IGuid);
			}));

			TempIssues.Add(issue);
		}

		#region Visifire

		/// <summary>
		/// Two points at the same x, one at Ymax and one at 0, form a vertical dashed line. Actual
		/// uses colors[0] when the exam short name contains "GH", else colors[1]; predicted uses
		/// colors[2]. With isSP the tooltip is a fixed text without the value.
		/// </summary>
		private void RenderAvgLine(Visifire.Charts.Chart chart, GraphMetaData metadata, bool isGim, double avgValue, Brush[] colors, bool isSP = false)
		{
			string name = isGim ? Resources.ResultDistributionGraphPanel_RenderAvgLine_rzeczywisty : Resources.ResultDistributionGraphPanel_RenderAvgLine_przewidywany;

			string tooltip = isSP
				? Resources.ResultDistributionGraphPanel_RenderAvgLine_Średni_wynik_SP_w_skali_100_15
				: string.Format(Resources.ResultDistributionGraphPanel_RenderAvgLine_Średni_wynik__0____1_0____, name, avgValue);

			var dataSeries = new Visifire.Charts.DataSeries
			{
				RenderAs = Visifire.Charts.RenderAs.Line,
				ShowInLegend = false,
				IncludeDataPointsInLegend = false,
				Color = isGim ? SelectedExam.ShortName.Contains("GH") ? colors[0] : colors[1] : colors[2],
				LightingEnabled = false,
				LineStyle = Visifire.Charts.LineStyles.Dashed,
				LineThickness = 2,
				MarkerEnabled = false,
			};

			dataSeries.DataPoints.Add(new Visifire.Charts.DataPoint { XValue = avgValue, YValue = metadata.Ymax, ToolTipText = tooltip });
			dataSeries.DataPoints.Add(new Visifire.Charts.DataPoint { XValue = avgValue, YValue = 0, ToolTipText = tooltip });

			chart.Series.Add(dataSeries);
		}

		/// <summary>
		/// The density is written into metadata.Xvalues in place, so each call overwrites the
		/// previous Values; data points copy the numbers first, keeping earlier series intact.
		/// </summary>
		private void RenderGraphSeries(Visifire.Charts.Chart chart, IStudentGroup analyzedGroup, GraphMetaData metadata, ICollection<double> gimValues, bool isGim, Brush[] colors, bool isSP = false)
		{
			var distribution = CalculateDistribution(gimValues, metadata.Xvalues, 4.93);

			if (isGim || isSP)
			{
				// The peak is raised by 20% for headroom; under auto scale Ymax becomes the larger
				// of the actual and predicted peaks, otherwise MaxAxisY.
				metadata.YMaxActual = distribution.Select(e => e.Value).ToList().Max();
				metadata.YMaxActual *= 1.2;
				metadata.Ymax = AutoScaleSelected ? metadata.YMaxActual > metadata.YMaxPredicted ? metadata.YMaxActual : metadata.YMaxPredicted : MaxAxisY;
			}
			else
				metadata.YMaxPredicted = distribution.Select(e => e.Value).ToList().Max() * 1.2;

			// Translucent filled area (opacity 0.3) that carries the legend entry.
			var dataSeries1 = new Visifire.Charts.DataSeries
			{
				RenderAs = Visifire.Charts.RenderAs.Area,
				LegendText = isSP ? analyzedGroup.Label : isGim ? analyzedGroup.Label + metadata.TitleEnd : analyzedGroup.Label + metadata.TitleEndPredicted,
				Name = isSP ?
					Resources.ResultDistributionGraphPanel_RenderGraphSeries_Wynik_SP
					: isGim ? Resources.ResultDistributionGraphPanel_RenderGraphSeries_Wynik_rzeczywisty : Resources.ResultDistributionGraphPanel_RenderGraphSeries_Wynik_przewidywany,
				ShowInLegend = true,
				IncludeDataPointsInLegend = false,
				Opacity = 0.3,
				LegendMarkerType = Visifire.Commons.MarkerTypes.Square,
				Bevel = false,
				Color = isGim ? SelectedExam.ShortName.Contains("GH") ? colors[0] : colors[1] : colors[2],
				LightingEnabled = false
			};

			// Opaque outline over the area, kept out of the legend.
			var dataSeries2 = new Visifire.Charts.DataSeries
			{
				RenderAs = Visifire.Charts.RenderAs.Line,
				ShowInLegend = false,
				IncludeDataPointsInLegend = false,
				Opacity = 1,
				Color = isGim ? SelectedExam.ShortName.Contains("GH") ? colors[0] : colors[1] : colors[2],
				MarkerEnabled = false,
				LineThickness = 2,
				LightingEnabled = false
			};

			foreach (CustomDataSeries r in distribution)
			{
				dataSeries1.DataPoints.Add(new Visifire.Charts.DataPoint { XValue = r.XValue, YValue = r.Value, ToolTipText = null });
				dataSeries2.DataPoints.Add(new Visifire.Charts.DataPoint { XValue = r.XValue, YValue = r.Value, ToolTipText = null });
			}

			chart.Series.Add(dataSeries1);
			chart.Series.Add(dataSeries2);
		}
		#endregion

		/// <summary>
		/// Xmin is min - 20, floored, then cut down to a multiple of 10; Xmax likewise from max +
		/// 20. E.g. min 87.3 gives floor(67.3) = 67, then 60; max 132.6 gives 152, then 150.
		/// </summary>
		private GraphMetaData InferGraphMetadata(IEnumerable<double> gimValues, List<double> predictedGimValues)
		{
			var mData = new GraphMetaData
			{
				TitleEndPredicted = Resources.ActualResultStart + SelectedExam.ShortName + Resources.PredictedResultEnd,
				TitleEnd = Resources.ActualResultStart + SelectedExam.ShortName + Resources.ActualResultEnd
			};
			double minGym, maxGym;
			// If both lists were empty, Xmin and Xmax stay 0 and every grid point is 0.
			if (predictedGimValues.Any() || gimValues.Any())
			{
				minGym = predictedGimValues.Concat(gimValues).Min();
				minGym = System.Math.Floor(minGym - 20.0);
				mData.Xmin = minGym - minGym % 10;
				maxGym = predictedGimValues.Concat(gimValues).Max();
				maxGym = System.Math.Floor(maxGym + 20.00);
				mData.Xmax = maxGym - maxGym % 10;
			}

			mData.Xvalues =
				Enumerable.Range(0, PointCount)
				.Select(j =>
				{
					// j = 0 gives Xmin and j = 200 gives Xmax exactly.
					double xScore = mData.Xmin + j * ((mData.Xmax - mData.Xmin) / (PointCount - 1));
					return new CustomDataSeries
					{
						Id = j.ToString(CultureInfo.InvariantCulture),
						Text = xScore.ToString("F1"),
						XValue = xScore
					};
				}
			).ToList();
			return mData;
		}

		/// <summary>
		/// Gauss with magic number
		/// </summary>
		private IList<CustomDataSeries> CalculateDistribution(ICollection<double> values, List<CustomDataSeries> xValues, double h)
		{
			// Kernel density estimate f(x) = 1/(n·h) · Σ φ((x − v)/h), with φ the standard normal
			// density and h = 4.93 from the caller. E.g. a single score of 100 gives 0.3989 / 4.93
			// ≈ 0.0809 at x = 100. Callers pass only non-empty lists, since n is the divisor.
			double gaussConst = 1.0 / System.Math.Sqrt(2 * System.Math.PI);
			for (int i = 0; i < PointCount; i++)
			{
				double x = xValues[i].XValue;
				double sum = values.Sum(value => gaussConst * System.Math.Exp(-0.5 * System.Math.Pow((x - value) / h, 2)));
				double result = 1.0 / (h * values.Count) * sum;
				// Results are stored on the caller's grid objects, and the same list is returned.
				xValues[i].Value = result;
			}

			return xValues;
		}

		/// <summary>
		/// Serialized settings for the panel. "Accumulator" and "SelectedDataTypeID" are the stored
		/// member names, so renaming them changes the serialized form.
		/// </summary>
		[DataContract]
		public class Model : PanelModel, IGraphModel, IRelatablePanelModel
		{
			private PanelInfo _panelInfo;
            string _description;
			private StudentGroupingControlModel _groupingModel;
			private string _selectedExamId;
            private string _xAxisLabel;
            private string _yAxisLabel;
            private double _xAxisMin;
            private double _xAxisMax;
            private double _yAxisMin;
            private double _yAxisMax;
            private bool _autoScaleSelected;

			/// <summary>
			/// Defaults: auto scale on, manual limits Y 0 to 0.08 and X 50 to 150.
			/// </summary>
			public Model()
			{
				Name = Resources.ResultDistributionGraphName;
				GroupingModel = new StudentGroupingControlModel();
				Description = Resources.GraphDescription;
				AutoScaleSelected = true;
				MaxAxisY = .08;
				MinAxisY = 0.0;
				MinAxisX = 50.0;
				MaxAxisX = 150.0;
			}

			/// <summary>
			/// Only IGraphModel sources are copied: a clone of the grouping, the level, the exam
			/// and the scale flag.
			/// </summary>
			public void CopyFromRelatedPanel(PanelModel related, SchoolType schoolType)
			{
				var relGraph = related as IGraphModel;
				if (relGraph == null)
					return;

				GroupingModel = relGraph.GroupingModel.Clone();
				Level = related.Level;
				SelectedExamID = relGraph.SelectedExamID;
				Scale10015Selected = relGraph.Scale10015Selected;
			}

			/// <summary>
			/// Looked up once and cached. Single throws unless exactly one non-Sp provider entry
			/// matches this model type.
			/// </summary>
			public override PanelInfo PanelInfo
			{
				get
				{
					if (_panelInfo != null)
						return _panelInfo;

					bool filterSP = true;
					_panelInfo =
						ServiceLocator.Current.GetAllInstances<IPanelProvider>()
									  .SelectMany(pp => pp.PanelInfos)
									  .Single(pi => pi.ContextType == typeof(ResultDistributionGraphPanel.Model) && (!filterSP || pi.Level != LORVAVEX.Core.Models.Exam.ExamLevel.Sp));
					return _panelInfo;
				}
			}

			/// <summary>
			/// MemberwiseClone is shallow; the grouping model is cloned so edits to the clone do
			/// not reach the original, while the cached PanelInfo stays shared.
			/// </summary>
			public override object Clone()
			{
				var clone = (Model)MemberwiseClone();
				clone.GroupingModel = GroupingModel.Clone();
				return clone;
			}

			#region Implementation of IGraphModel

			[DataMember]
			public string Description
			{
				get { return _description; }
				set
				{
					// Change notification is raised only when the value actually differs, as in
					// the setters below.
					if (String.Equals(_description, value))
						return;
					_description = value;
					OnPropertyChanged("Description");
				}
			}


            [DataMember(Name = @"Accumulator")]
			public StudentGroupingControlModel GroupingModel
			{
				get { return _groupingModel; }
				set
				{
					if (_groupingModel == value)
						return;
					_groupingModel = value;
					OnPropertyChanged("GroupingModel");
				}
			}

			[DataMember(Name = @"SelectedDataTypeID")]
			public string SelectedExamID
			{
				get { return _selectedExamId; }
				set
				{
					if (String.Equals(_selectedExamId, value))
						return;
					_selectedExamId = value;
					OnPropertyChanged("SelectedExamID");
				}
			}

			/// <summary>
			/// Has no DataMember, so it is not serialized.
			/// </summary>
			public bool Scale10015Selected { get; set; }

			[DataMember]
			public string XAxisLabel
			{
				get { return _xAxisLabel; }
				set
				{
					if (String.Equals(_xAxisLabel, value))
						return;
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
					if (String.Equals(_yAxisLabel, value))
						return;
					_yAxisLabel = value;
					OnPropertyChanged("YAxisLabel");
				}
			}

			[DataMember]
			public double MinAxisX
			{
				get { return _xAxisMin; }
				set
				{
					if (_xAxisMin == value)
						return;
					_xAxisMin = value;
					OnPropertyChanged("MinAxisX");
				}
			}

			[DataMember]
			public double MaxAxisX
			{
				get { return _xAxisMax; }
				set
				{
					if (_xAxisMax == value)
						return;
					_xAxisMax = value;
					OnPropertyChanged("MaxAxisX");
				}
			}

			/// <summary>
			/// A new Uri is built on every read.
			/// </summary>
			public Uri HelpUri { get { return new Uri(Resources.UrlAddress + Resources.UrlWynikiPrzewidywane); } }

			[DataMember]
			public double MinAxisY
			{
				get { return _yAxisMin; }
				set
				{
					if (_yAxisMin == value)
						return;
					_yAxisMin = value;
					OnPropertyChanged("MinAxisY");
				}
			}

			[DataMember]
			public double MaxAxisY
			{
				get { return _yAxisMax; }
				set
				{
					if (_yAxisMax == value)
						return;
					_yAxisMax = value;
					OnPropertyChanged("MaxAxisY");
				}
			}

			[DataMember]
			public bool AutoScaleSelected
			{
				get { return _autoScaleSelected; }
				set
				{
					if (_autoScaleSelected == value)
						return;
					_autoScaleSelected = value;
					OnPropertyChanged("AutoScaleSelected");
				}
			}

			/// <summary>
			/// Explicit interface members pass straight through to the base PanelModel values.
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

			#endregion
		}
	}

	/// <summary>
	/// One grid point: XValue is fixed by InferGraphMetadata, and Value is overwritten by each
	/// CalculateDistribution call.
	/// </summary>
	public class CustomDataSeries
	{
		public string Id { get; set; }
		public string Text { get; set; }
		public double Value { get; set; }
		public double XValue { get; set; }

	}

	/// <summary>
	/// Mutable state shared across the render calls of one MakeGraph run.
	/// </summary>
	public class GraphMetaData
	{
		public string TitleEndPredicted;
		public string TitleEnd;
		public double Xmin;
		public double Xmax;
		public List<CustomDataSeries> Xvalues;
		public double YMaxPredicted;
		public double YMaxActual;
		public double Ymax;
	}
}
