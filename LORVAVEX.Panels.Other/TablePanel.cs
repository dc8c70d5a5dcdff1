/*
 * Shows a table panel, a Graph subclass that renders a table instead of a chart. MakeGraph takes
 * the groups and source years, updates which measures can be chosen, sets a year description,
 * flags mixed years and renders to the screen. The export and copy commands run the same
 * CalculateAndRenderTable path into a CSV or HTML builder, using only the selected groups that
 * have students. The nested Model is the serialized state: measures, grouping setup, and the axis
 * and scale values of IGraphModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using LORVAVEX.Common.Graph;
using LORVAVEX.Common.Processor;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Panels.Other.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using Visifire.Charts;

namespace LORVAVEX.Panels.Other
{
	/// <summary>
	/// Table of measures: one row per student group of the grouping control, one column per
	/// selected measure. The same table goes to the screen (FlowDocumentTableBuilder), to a CSV
	/// file or the clipboard as text (CsvBuilder) and to an HTML file (HtmlBuilder).
	/// </summary>
	public class TablePanel : Graph
	{
		/// <summary>
		/// This is the screen view; the screen builder writes into it, and CopyImage snapshots its
		/// scroll viewer.
		/// </summary>
		private readonly TablePanelView _view;

		public TablePanel(Model model) : base((IGraphModel)model)
		{
			// In the designer the constructor stops here, so the commands, selector and view stay
			// null.
			if (IsInDesignMode()) return;

			GraphName = Resources.Model_Model_Tabela;
			ShowMakeOtherGraphOption = false;
			// The table draws no chart, but the base refresh clears the series and snapshots the
			// Chart, so it gets one that is never shown.
			Chart = new Chart();

			MeasureSelector = new MeasureSelectorViewModel();
			ExportCsvCommand = new DelegateCommand(ExportCsv);
			ExportHtmlCommand = new DelegateCommand(ExportHtml);
			CopyCommand = new DelegateCommand(Copy);
			CopyImageCommand = new DelegateCommand(CopyImage);

			// The view binds to this panel, and its grouping control receives the base class's
			// StudentGroupingViewModel instance.
			_view = new TablePanelView
			{
				DataContext = this,
				AccumulatorControl = { ViewModel = StudentGroupingViewModel }
			};
			View = _view;
		}

		/// <summary>
		/// This overload casts to Model, so a PanelModel of any other type throws
		/// InvalidCastException.
		/// </summary>
		public TablePanel(PanelModel model) : this((Model)model)
		{
		}

		public ObservableCollection<IGroupMeasure> Measures
		{
			// This reads through to the model's list, so the panel keeps no copy of it.
			get { return ((Model)Data).Measures; }
		}

		public MeasureSelectorViewModel MeasureSelector { get; private set; }

		public DelegateCommand ExportCsvCommand { get; private set; }

		public DelegateCommand ExportHtmlCommand { get; private set; }

		public DelegateCommand CopyCommand { get; private set; }

		public DelegateCommand CopyImageCommand { get; private set; }

		private string _description;

		/// <summary>
		/// The school year, or years, of the students the table shows.
		/// </summary>
		public string Description
		{
			get { return _description; }
			private set
			{
				_description = value;
				OnPropertyChanged("Description");
			}
		}

		/// <summary>
		/// The list object itself does not change, so the change is raised on the model by hand
		/// before the table is refreshed.
		/// </summary>
		public void AddMeasure(IGroupMeasure measure)
		{
			Measures.Add(measure);
			((Model)Data).OnPropertyChanged("Measures");
			RequestRefresh();
		}

		public void RemoveMeasure(IGroupMeasure measure)
		{
			// Removing a measure that is not in the list changes nothing, but the table is still
			// refreshed.
			Measures.Remove(measure);
			((Model)Data).OnPropertyChanged("Measures");
			RequestRefresh();
		}

		public override void MakeGraph(List<IStudentGroup> groups, List<int> sourceYears)
		{
			// The selector is given each school type found among the students of all groups, once
			// each, together with the source years.
			MeasureSelector.UpdateMeasureAvailability(
				groups.SelectMany(g => g.Students).Select(s => s.School.Type).Distinct().ToList(),
				sourceYears);

			// The description is set on every render. For example, with three source years they
			// are joined with ", " into the plural format's single placeholder.
			Description = GenerateDescription(sourceYears);
			// Students of different years in one table make no sense; the link leads to the help.
			if (sourceYears.Count > 1)
				TempIssues.Add(new DataIssue
				{
					Message = Resources.TablePanel_MixedYearsIssue,
					Code = DataIssue.IssueCodes.MixedYears,
					IsHyperlinkVisible = true,
					HyperlinkText = Resources.LearnMoreText,
					HyperlinkCommand = ReadMoreCommand
				});

			// Screen rendering uses every group passed in, including empty ones, while exports
			// keep only groups that have students.
			CalculateAndRenderTable(new FlowDocumentTableBuilder(_view), groups);
		}

		private static string GenerateDescription(IList<int> sourceYears)
		{
			// Exactly one year uses the singular format. Any other count, zero included, uses the
			// plural format, so an empty list gives an empty year text.
			return sourceYears.Count == 1
				? String.Format(Resources.TablePanel_GenerateDescription_Rocznik__0_, sourceYears[0])
				: String.Format(Resources.TablePanel_GenerateDescription_Roczniki__0_, String.Join(", ", sourceYears));
		}

		/// <summary>
		/// Header: group name, number of students, then the measure names. Each row: the group's
		/// label (its description as the tooltip), its student count, then each measure's value.
		/// </summary>
		private void CalculateAndRenderTable(ITableBuilder builder, IEnumerable<IStudentGroup> groups)
		{
			// The measures are copied to a list once, so the header and every row use the same
			// measures in the same order.
			List<IGroupMeasure> measures = Measures.ToList();

			builder.Clear();
			// The header has two fixed captions followed by one per measure; with two measures the
			// table has four columns.
			builder.AddHeader(new[] { Resources.TablePanel_CalculateAndRenderTable_Nazwa_grupy, Resources.NumberOfStudents }
				.Concat(measures.Select(m => m.Name))
				.ToArray());

			foreach (IStudentGroup group in groups)
			{
				// Values follow the header order. Problems that GetMeasure reports go into
				// TempIssues, and a null value becomes an empty string through Convert.ToString.
				// The descriptions array holds only the group's description.
				builder.AddRow(new[] { group.Label, group.StudentCount.ToString() }
					.Concat(measures.Select(m => Convert.ToString(m.GetMeasure(group, TempIssues.Add, null))))
					.ToArray(), new[] { group.Description });
			}
		}

		private void ExportCsv()
		{
			SaveTable(new CsvBuilder(), Resources.CSVformat, Resources.SuccessfullExport);
		}

		private void ExportHtml()
		{
			SaveTable(new HtmlBuilder(), Resources.HTMLformat, Resources.SuccessfullSave);
		}

		private void Copy()
		{
			// A fresh CsvBuilder is filled and its text put on the clipboard; no file is written.
			Clipboard.SetText(RenderTable(new CsvBuilder()).ToString());
		}

		private void CopyImage()
		{
			// The image is taken from the view's scroll viewer, passing a path named table.png in
			// the temp folder.
			Clipboard.SetImage(Common.SidebaredGraphControl.ExportToPng(Path.Combine(Path.GetTempPath(), "table.png"), _view.flowDocSrollView));
		}

		private ITableBuilder RenderTable(ITableBuilder builder)
		{
			// A null selection counts as no groups, which leaves only the header. Groups with no
			// students are dropped.
			CalculateAndRenderTable(builder, (SelectedStudentGroups ?? Enumerable.Empty<IStudentGroup>()).Where(g => g.Students.Any()));
			return builder;
		}

		private void SaveTable(ITableBuilder builder, string filter, string successMessage)
		{
			var dialog = new SaveFileDialog { Filter = filter };
			// A cancelled or closed dialog (false or null) returns before anything is rendered.
			if (dialog.ShowDialog() != true) return;

			// The builder is filled in place; the returned reference is the same object and is not
			// needed.
			RenderTable(builder);

			try
			{
				// Encoding.UTF8 makes File.WriteAllText write a byte-order mark ahead of the text.
				File.WriteAllText(dialog.FileName, builder.ToString(), Encoding.UTF8);
			}
			catch (IOException e)
			{
				// Only I/O and access errors are caught and shown; any other exception propagates.
				MessageBox.Show(String.Format(Resources.ExportError, e.Message), Resources.ExportWriteError);
				return;
			}
			catch (UnauthorizedAccessException e)
			{
				MessageBox.Show(String.Format(Resources.ExportError, e.Message), Resources.ExportWriteError);
				return;
			}

			// This is reached only after the write has succeeded.
			MessageBox.Show(successMessage);
		}

		[DataContract]
		public class Model : PanelModel, IGraphModel
		{
			private bool _autoScaleSelected;
			private string _description;
			private StudentGroupingControlModel _groupingModel;
			private double _minAxisY;
			private double _maxAxisY;
			private string _selectedExamID;
			private bool _scale10015Selected;
			private double _minAxisX;
			private double _maxAxisX;
			private ObservableCollection<IGroupMeasure> _measures;

			/// <summary>
			/// A new model starts with no measures, a fresh grouping model and both scale flags on.
			/// </summary>
			public Model()
			{
				Name = Resources.Model_Model_Tabela;
				Description = Resources.Model_Model_Opis_tabeli;
				GroupingModel = new StudentGroupingControlModel();
				Measures = new ObservableCollection<IGroupMeasure>();
				Scale10015Selected = true;
				AutoScaleSelected = true;
			}

			public override object Clone()
			{
				// The grouping model and the measure list are copied so the clone's selection stays
				// separate from this one.
				var model = (Model)MemberwiseClone();
				model.GroupingModel = GroupingModel.Clone();
				// The new list holds the same measure objects, and every field not reassigned here
				// is still a shallow MemberwiseClone copy.
				model.Measures = new ObservableCollection<IGroupMeasure>(Measures);
				return model;
			}

			[DataMember]
			public ObservableCollection<IGroupMeasure> Measures
			{
				get { return _measures; }
				set
				{
					_measures = value;
					OnPropertyChanged("Measures");
				}
			}

			[DataMember]
			public bool AutoScaleSelected
			{
				get { return _autoScaleSelected; }
				set
				{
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
					_description = value;
					OnPropertyChanged("Description");
				}
			}

			/// <summary>
			/// The grouping model is stored under the data member name Accumulator, not under its
			/// property name.
			/// </summary>
			[DataMember(Name = "Accumulator")]
			public StudentGroupingControlModel GroupingModel
			{
				get { return _groupingModel; }
				set
				{
					_groupingModel = value;
					OnPropertyChanged("GroupingModel");
				}
			}

			[DataMember]
			public double MinAxisY
			{
				get { return _minAxisY; }
				set
				{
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
					_maxAxisY = value;
					OnPropertyChanged("MaxAxisY");
				}
			}

			public override PanelInfo PanelInfo
			{
				// The info is looked up on each read by context type; First throws if the provider
				// list has no entry for Model.
				get { return OtherPanelProvider.PanelInfoList.First(pi => pi.ContextType == typeof(Model)); }
			}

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

			[DataMember]
			public bool Scale10015Selected
			{
				get { return _scale10015Selected; }
				set
				{
					_scale10015Selected = value;
					OnPropertyChanged("Scale10015Selected");
				}
			}

			/// <summary>
			/// MinAxisX and MaxAxisX have no DataMember, so they are not serialized and are 0 after
			/// deserialization.
			/// </summary>
			public double MinAxisX
			{
				get { return _minAxisX; }
				set
				{
					_minAxisX = value;
					OnPropertyChanged("MinAxisX");
				}
			}

			public double MaxAxisX
			{
				get { return _maxAxisX; }
				set
				{
					_maxAxisX = value;
					OnPropertyChanged("MaxAxisX");
				}
			}

			/// <summary>
			/// The URI is built on each read by joining two resource strings.
			/// </summary>
			public Uri HelpUri { get { return new Uri(Common.Properties.Resources.UrlAddress + Common.Properties.Resources.UrlWskazniki); } }
		}
	}
}
