/*
 * Keeps a set of source student groups, a list of filters and a chosen grouping in the shared
 * model held by Context, and turns them into checkable groups and a filtered result in
 * StudentGroups. Changes to sources, filters, the grouping, the separate flag or a checkbox run a
 * fixed chain. First the groupings offered by the trait registry are rebuilt, then Context.Groups
 * is rebuilt as GroupModel items, then the checked groups are filtered into StudentGroups and
 * StudentsChanged is raised. Each step reads what the step before it wrote, so the chain keeps
 * this order. Data-changed messages from the event aggregator are run on the dispatcher captured
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using LORVAVEX.Common.StudentGroupingControl.Filters;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using static LORVAVEX.Core.Models.Exam;
using static LORVAVEX.Core.Models.ModelGroups;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Common.Properties;

namespace LORVAVEX.Common.StudentGroupingControl
{
	public class StudentGroupingControlViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Fallback grouping, offered only when the trait registry yields no grouping at all, so
		/// the list of groupings is never empty.
		/// </summary>
		private readonly IStudentGrouping _noGrouping;
		private readonly ITraitRegistry _traitRegistry;
		/// <summary>
		/// Three-state summary of the group checkboxes: true when every group is checked, false
		/// when none is, null when they are mixed.
		/// </summary>
		private bool? _allChecked;
		/// <summary>
		/// Set while the AllChecked setter writes every checkbox, so the per-group handlers skip
		/// their refresh and the result is rebuilt once instead of once per group.
		/// </summary>
		private bool _skipCheckboxChangeEvents;
		/// <summary>
		/// Kept so OnProjectOpening can unsubscribe the same DataChangedEvent handler.
		/// </summary>
		private readonly SubscriptionToken _dataChangedToken;
		private Dispatcher _dispatcher;
		private StudentGroupingControlModel _context;
		private ObservableCollection<IStudentGrouping> _studentGroupings;
		private bool _singleGroupSelection;
		private ObservableCollection<IStudentGroup> _studentGroups;

		public StudentGroupingControlViewModel(StudentGroupingControlModel ctx, bool singleGroupSelection = false)
		{
			// Set before Init, so the first rebuild of Context.Groups already applies the
			// single-selection rule.
			SingleGroupSelection = singleGroupSelection;
			var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
			_traitRegistry = ServiceLocator.Current.GetInstance<ITraitRegistry>();
			// With no aggregator, neither data-changed nor project-opening messages are handled by
			// this instance.
			if (eventAggregator != null)
			{
				_dataChangedToken = eventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged);
				eventAggregator.GetEvent<ProjectOpeningEvent>().Subscribe(OnProjectOpening);
			}

			StudentGroupings = new ObservableCollection<IStudentGrouping>();
			// Captures the dispatcher of the constructing thread; OnDataChanged compares against
			// it to decide whether to marshal its work.
			Dispatcher = Dispatcher.CurrentDispatcher;
			StudentGroups = new ObservableCollection<IStudentGroup>();
			_noGrouping = new NoGrouping();
			// Context is assigned before the handlers below and before Init, because all of them
			// read through it.
			Context = ctx;

			// These handlers only notify the Has* properties; recomputing groups and results is
			// left to AddSources, RemoveSource, AddFilter and RemoveFilter.
			Context.Sources.CollectionChanged += (sender, args) => RaisePropertyChanged("HasSources");
			Context.Filters.CollectionChanged += (sender, args) => RaisePropertyChanged("HasFilters");
			// Filters already present get the Enabled handler here; filters added later get it in
			// AddFilter.
			foreach (var filter in Context.Filters)
			{
				AddFilterEnabledChange(filter);
			}
			// A change of ShortDescriptions reruns the whole source chain, so source labels are
			// rebuilt with short or full names and the groups pick them up.
			Context.PropertyChanged += (sender, args) =>
				{
					if (args.PropertyName == "ShortDescriptions")
					{
						OnSourcesChanged(false);
					}
				};

			Init();
		}

		protected Dispatcher Dispatcher
		{
			get { return _dispatcher; }
			set
			{
				if (_dispatcher == value) return;
				_dispatcher = value;
				RaisePropertyChanged("Dispatcher");
			}
		}

		/// <summary>
		/// Unsubscribes data-changed messages through the stored token; nothing in this class
		/// subscribes again, so after this the instance no longer reacts to DataChangedEvent.
		/// </summary>
		private void OnProjectOpening(ProjectOpeningMsg obj)
		{
			var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
			if (eventAggregator != null)
			{
				eventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(_dataChangedToken);
			}
		}

		/// <summary>
		/// Raises change notices for every property that reads through the model, because replacing
		/// the model changes them all at once.
		/// </summary>
		public StudentGroupingControlModel Context
		{
			get { return _context; }
			private set
			{
				if (_context == value) return;
				_context = value;
				RaisePropertyChanged("HasSources");
				RaisePropertyChanged("HasFilters");
				RaisePropertyChanged("CurrentStudentGrouping");
				RaisePropertyChanged("IsSeparate");
				RaisePropertyChanged("OrFilters");
				RaisePropertyChanged("Context");
			}
		}
		public ObservableCollection<IStudentGrouping> StudentGroupings
		{
			get { return _studentGroupings; }
			private set
			{
				if (_studentGroupings == value) return;
				_studentGroupings = value;
				RaisePropertyChanged("StudentGroupings");
			}
		}
		public bool SingleGroupSelection
		{
			get { return _singleGroupSelection; }
			set
			{
				if (_singleGroupSelection == value) return;
				_singleGroupSelection = value;
				RaisePropertyChanged("SingleGroupSelection");
			}
		}
		public bool HasSources
		{
			get { return Context.Sources.Any(); }
		}
		public bool HasFilters
		{
			get { return Context.Filters.Any(); }
		}
		/// <summary>
		/// Setting true or false writes that value into every group with the group handlers muted,
		/// then rebuilds the result once. Setting null leaves the groups untouched but still stores
		/// null and rebuilds the result.
		/// </summary>
		public bool? AllChecked
		{
			get
			{
				return _allChecked;
			}
			set
			{
				if (Equals(_allChecked, value))
				{
					return;
				}

				if (value != null)
				{
					_skipCheckboxChangeEvents = true;
					foreach (var @group in Context.Groups)
					{
						@group.Checked = value.Value;
					}
					_skipCheckboxChangeEvents = false;
				}

				_allChecked = value;
				RaisePropertyChanged("AllChecked");
				RefreshResultFromGroupsAndFilters();
			}
		}

		/// <summary>
		/// A null value is stored in the model but skips the refresh, since rebuilding groups calls
		/// Group on the current grouping.
		/// </summary>
		public IStudentGrouping CurrentStudentGrouping
		{
			get
			{
				return Context.CurrentStudentGrouping;
			}
			set
			{
				if (CurrentStudentGrouping == value)
				{
					return;
				}

				Context.CurrentStudentGrouping = value;
				if (value != null)
				{
					// Groups are rebuilt before the result, because the result reads
					// Context.Groups; the checkbox summary is recomputed last from the new groups.
					RefreshGroupsFromGroupingAndSources();
					RefreshResultFromGroupsAndFilters();
					RefreshAllCheckedFromGroups();
				}

				RaisePropertyChanged("CurrentStudentGrouping");
			}
		}

		/// <summary>
		/// The model holds a nullable flag; the getter turns null into false, so null and false
		/// both read as false here.
		/// </summary>
		public bool IsSeparate
		{
			get
			{
				var isSeparate = Context.IsSeparate;
				return isSeparate.GetValueOrDefault() && isSeparate.HasValue;
			}
			set
			{
				if (IsSeparate == value)
				{
					return;
				}

				Context.IsSeparate = value;
				RefreshGroupsFromGroupingAndSources();
				RefreshAllCheckedFromGroups();
				RefreshResultFromGroupsAndFilters();

				RaisePropertyChanged("IsSeparate");
			}
		}

		public ObservableCollection<IStudentGroup> StudentGroups
		{
			get { return _studentGroups; }
			set
			{
				if (_studentGroups == value) return;
				_studentGroups = value;
				RaisePropertyChanged("StudentGroups");
			}
		}

		/// <summary>
		/// Exam level that limits which sources CanAddSource accepts; while it is null every source
		/// is accepted.
		/// </summary>
		private ExamLevel? _level;

		public ExamLevel? Level
		{
			get { return _level; }
			set
			{
				if (Equals(_level, value)) return;
				_level = value;
				RaisePropertyChanged("Level");
			}
		}

		/// <summary>
		/// Switches Filter between any-filter and every-filter matching. Groups are rebuilt as
		/// well, because their labels carry filtered counts.
		/// </summary>
		public bool OrFilters
		{
			get
			{
				return Context.OrFilters;
			}
			set
			{
				if (OrFilters == value)
				{
					return;
				}

				Context.OrFilters = value;
				RefreshGroupsFromGroupingAndSources();
				RefreshResultFromGroupsAndFilters();

				RaisePropertyChanged("OrFilters");
			}
		}

		#region NotifyPropertyChanged implementation
		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged([System.ComponentModel.Localizable(false)]string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region StudentsChanged event
		/// <summary>
		/// Raised at the end of every RefreshResultFromGroupsAndFilters, with null event arguments.
		/// </summary>
		public event StudentsChangedHandler StudentsChanged;

		public delegate void StudentsChangedHandler(object sender, EventArgs args);
		#endregion

		/// <summary>
		/// Runs the full chain once at construction: groupings, then groups, then result, then the
		/// checkbox summary.
		/// </summary>
		private void Init()
		{
			RefreshGroupingsFromTraitsAndSources();
			RefreshGroupsFromGroupingAndSources();
			RefreshResultFromGroupsAndFilters();

			RefreshAllCheckedFromGroups();
		}

		/// <summary>
		/// Writes the field directly rather than through AllChecked, whose setter would push a
		/// value back into every group. With no groups both All calls return true and the second
		/// wins, so an empty list gives false. Example: checks [true, false] match neither test and
		/// leave null.
		/// </summary>
		private void RefreshAllCheckedFromGroups()
		{
			_allChecked = null;
			if (Context.Groups.All(x => x.Checked))
			{
				_allChecked = true;
			}

			if (Context.Groups.All(x => !x.Checked))
			{
				_allChecked = false;
			}

			RaisePropertyChanged("AllChecked");
		}

		/// <summary>
		/// Refreshes the list of available groupings from the traits of the current data sources
		/// </summary>
		private void RefreshGroupingsFromTraitsAndSources()
		{
			// The grouping is remembered by name, cleared while the list is rebuilt, and restored
			// by name at the end.
			var lastGrupingName = Context.CurrentStudentGroupingName;
			Context.CurrentStudentGrouping = null;
			StudentGroupings.Clear();

			var uniqueTraits = GetAvailableTraitsBySource();
			// SexGrouping is kept only when some available trait is named "Płeć"; every other
			// grouping from the registry is kept.
			var newGroupingsFromTraits = _traitRegistry.StudentGroupings
				.Where(x => !(x is CommonTraits.SexGrouping) || uniqueTraits.Any(y => y.Name == "Płeć"))
				.ToList();

			// Guarantees at least one entry, so the First call below cannot fail on an empty list.
			if (newGroupingsFromTraits.Count == 0)
			{
				newGroupingsFromTraits.Add(_noGrouping);
			}

			newGroupingsFromTraits.Sort((a,b) => String.Compare(a.Name, b.Name, StringComparison.CurrentCulture));

			foreach (var groupingFromTrait in newGroupingsFromTraits)
			{
				StudentGroupings.Add(groupingFromTrait);
			}

			// Falls back to the first grouping in name order when the remembered name is no longer
			// offered.
			Context.CurrentStudentGrouping = StudentGroupings.FirstOrDefault(x => x.Name == lastGrupingName) ?? StudentGroupings.First();
			RaisePropertyChanged("CurrentStudentGrouping");
		}

		/// <summary>
		/// First builds the list of groups to split: each source on its own when separate,
		/// otherwise one combined group. Each of these is split by the current grouping and
		/// relabelled by GetGroupLabelStructure. Context.Groups is then replaced, and each group
		/// keeps its unchecked state across the rebuild.
		/// </summary>
		public void RefreshGroupsFromGroupingAndSources()
		{
			// create list of available source groups for current grouping
			var allSources = new List<IStudentGroup>();
			if (Context.IsSeparate == true)
			{
				allSources.AddRange(Context.Sources);
			}
			else
			{
				// Example: sources labelled "1a" and "1b" give the name "1a, 1b". With no sources,
				// a resource string is used instead.
				var name = Context.Sources.Any() ? string.Join(", ", Context.Sources.Select(s => s.Label)) : Resources.StudentGroupingControlViewModel_RefreshGroupsFromGroupingAndSources_Wszyscy;
				// Filter descriptions are appended in parentheses, for example "1a, 1b (f1, f2)";
				// with no filters the description equals the name.
				var description = name + (Context.Filters.Count > 0 ? " ("+string.Join(", ", Context.Filters.Select(f => f.Description)) + ")" : "");
				// The combined group holds all students of all sources in source order. Its
				// Sources list casts every source to SourceStudentGroup, which AddSource ensures.
				allSources.Add(new SimpleStudentGroup()
					{
						Description = description,
						Label = name,
						Students = Context.Sources.SelectMany(x => x.Students).ToList(),
						StudentCount = Context.Sources.SelectMany(x => x.Students).Count(),
						Source = null,
						Sources = Context.Sources.Cast<SourceStudentGroup>().ToList(),
					});
			}

			// add groups from current grouping to list of available groups
			var groupedStudents = new List<IStudentGroup>();
			var groupingHasSeparateOutput = Context.IsSeparate;
			var isMoreThanOne = Context.Sources.Count > 1;
			var isGrouped = !(Context.CurrentStudentGrouping is NoGrouping);
			// These literal names decide whether the grouping follows the source hierarchy.
			// GetGroupLabelStructure compares against resource strings instead.
			var isGroupedBySource = Context.CurrentStudentGroupingName == "Klasa" || Context.CurrentStudentGroupingName == "Rocznik" || Context.CurrentStudentGroupingName == "Szkoła";
			foreach (var source in allSources)
			{
				var groups = Context.CurrentStudentGrouping.Group(source, Context.ShortDescriptions).ToList();

				var labelStructure = GetGroupLabelStructure(source, groupingHasSeparateOutput, isMoreThanOne, isGrouped, isGroupedBySource, Context.CurrentStudentGroupingName);
				// Only the combined group carries a list of sources; per-source groups pass null
				// here.
				var derivedSources = source is SimpleStudentGroup ? ((SimpleStudentGroup)source).Sources : null;

				switch (labelStructure)
				{
					// The label ends in " (n)", where n is the filtered count, while StudentCount
					// stays unfiltered. Example: group "A" with 10 students of whom 7 pass the
					// filters gets Label "A (7)" and StudentCount 10.
					case GroupLabelStructure.Simple:
						groups = groups.Select(x => new SimpleStudentGroup
						{
							Description = x.Description,
							Label = x.Label + " (" + Filter(x.Students).Count() + ")",
							GuidName = x.GuidName == null ? x.Label + " (" + Filter(x.Students).Count() + ")" : x.GuidName + " (" + Filter(x.Students).Count() + ")",
							Students = x.Students,
							StudentCount = x.Students.Count(),
							Source = source as SourceStudentGroup,
							Sources = derivedSources,
						}).Cast<IStudentGroup>().ToList();
						break;
					// Prefixes the source label only when there is more than one source. Example:
					// sources "1a" and "1b", group "K" with 5 passing students gives "1b - K (5)".
					// GuidName uses GuidNames only when both the group and the source have one,
					// otherwise labels.
					case GroupLabelStructure.Compound:
						groups = groups.Select(x => new SimpleStudentGroup
						{
							Description = x.Description,
							Label = (isMoreThanOne ? source.Label + " - " : "") + x.Label + " (" + Filter(x.Students).Count() + ")",
							GuidName = (x.GuidName != null && source.GuidName != null) ? (isMoreThanOne ? source.GuidName + " - " : "") + x.GuidName + " (" + Filter(x.Students).Count() + ")" : (isMoreThanOne ? source.Label + " - " : "") + x.Label + " (" + Filter(x.Students).Count() + ")",
							Students = x.Students,
							StudentCount = x.Students.Count(),
							Source = source as SourceStudentGroup,
							Sources = derivedSources,
						}).Cast<IStudentGroup>().ToList();
						break;
					// The group's own label is dropped and the source label is used, because here
					// the grouping yields the source itself.
					case GroupLabelStructure.Source:
						groups = groups.Select(x => new SimpleStudentGroup
						{
							Description = x.Description,
							Label = source.Label + " (" + Filter(x.Students).Count() + ")",
							GuidName = source.GuidName != null ? source.GuidName + " (" + Filter(x.Students).Count() + ")" : source.Label + " (" + Filter(x.Students).Count() + ")",
							Students = x.Students,
							StudentCount = x.Students.Count(),
							Source = source as SourceStudentGroup,
							Sources = derivedSources,
						}).Cast<IStudentGroup>().ToList();
						break;
					// The end year of the first student's school year is appended only when the
					// groups span more than one school year. First() on an empty group throws, so
					// this case relies on the grouping returning non-empty groups.
					case GroupLabelStructure.CompoundSchool:
						var manySchoolYears = groups.Select(group => group.Students.First().SchoolYear).Distinct().Count() > 1;
						groups = groups.Select(x => new SimpleStudentGroup
						{
							Description = x.Description,
							Label = (isMoreThanOne ? source.Label + " - " : "") + x.Label + (manySchoolYears ? (" " + x.Students.First().SchoolYear.EndYear) : "") + " (" + Filter(x.Students).Count() + ")",
							GuidName = x.GuidName != null ? (isMoreThanOne ? source.Label + " - " : "") + x.GuidName + (manySchoolYears ? (" " + x.Students.First().SchoolYear.EndYear) : "") + " (" + Filter(x.Students).Count() + ")" : (isMoreThanOne ? source.Label + " - " : "") + x.Label + (manySchoolYears ? (" " + x.Students.First().SchoolYear.EndYear) : "") + " (" + Filter(x.Students).Count() + ")",
							Students = x.Students,
							StudentCount = x.Students.Count(),
							Source = source as SourceStudentGroup,
							Sources = derivedSources,
						}).Cast<IStudentGroup>().ToList();
						break;
					// Builds "school - school year - group (n)" from the first student's school
					// and school year. GuidName uses the GuidNames of the school and the year.
					case GroupLabelStructure.SeparateByClass:
						groups = groups.Select(x => new SimpleStudentGroup
						{
							Description = x.Description,
							Label = string.Format("{0} - {1}", x.Students.First().School.Label, string.Format("{0} - {1}", x.Students.First().SchoolYear.Label, x.Label)) + " (" + Filter(x.Students).Count() + ")",
							GuidName = x.GuidName != null ? string.Format("{0} - {1}", x.Students.First().School.GuidName, string.Format("{0} - {1}", x.Students.First().SchoolYear.GuidName, x.GuidName)) + " (" + Filter(x.Students).Count() + ")" : string.Format("{0} - {1}", x.Students.First().School.GuidName, string.Format("{0} - {1}", x.Students.First().SchoolYear.GuidName, x.Label)) + " (" + Filter(x.Students).Count() + ")",
							Students = x.Students,
							StudentCount = x.Students.Count(),
							Source = source as SourceStudentGroup,
							Sources = derivedSources,
						}).Cast<IStudentGroup>().ToList();
						break;
					// Builds "school - group (n)" from the first student's school.
					case GroupLabelStructure.SeparateBySchoolYear:
						groups = groups.Select(x => new SimpleStudentGroup
						{
							Description = x.Description,
							Label = string.Format("{0} - {1}", x.Students.First().School.Label, x.Label) + " (" + Filter(x.Students).Count() + ")",
							GuidName = x.GuidName != null ? string.Format("{0} - {1}", x.Students.First().School.GuidName, x.GuidName) + " (" + Filter(x.Students).Count() + ")" : string.Format("{0} - {1}", x.Students.First().School.GuidName, x.Label) + " (" + Filter(x.Students).Count() + ")",
							Students = x.Students,
							StudentCount = x.Students.Count(),
							Source = source as SourceStudentGroup,
							Sources = derivedSources,
						}).Cast<IStudentGroup>().ToList();
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				groupedStudents.AddRange(groups);
			}

			// Keeps the unchecked groups' GuidNames cut before their last '(', so the count
			// suffix, which changes with the filters, does not block a match. Example: "1a - K
			// (7)" becomes "1a - K ". New names are cut the same way below, so both sides compare
			// equal.
			var uncheckedGroupGuidNames = new HashSet<string>(Context.Groups.Where(g => !g.Checked && g.GuidName != null).Select(g => g.GuidName.Substring(0, g.GuidName.LastIndexOf('('))));
			Context.Groups.Clear();
			bool hasChecked = false;
			foreach (var group in groupedStudents)
			{
				// Every GuidName built above ends in " (n)", so LastIndexOf finds that suffix even
				// when a label holds a '(' itself.
				var curGuidName = group.GuidName.Substring(0, group.GuidName.LastIndexOf('('));
				var checkedStatus = !uncheckedGroupGuidNames.Contains(curGuidName);
				// In single-selection mode only the first group that would be checked stays
				// checked. Example: three groups with none previously unchecked come out as true,
				// false, false.
				var isChecked = checkedStatus && !(SingleGroupSelection && hasChecked);
				if (isChecked)
					hasChecked = true;
				var groupModel = new GroupModel
				{
					Checked = isChecked,
					Name = group.Label,
					GuidName = group.GuidName,
					StudentGroup = group
				};

				// Any property change on a group, not only Checked, recomputes the summary and the
				// result, unless AllChecked is writing all groups.
				groupModel.PropertyChanged += (sender, args) =>
					{
						if (_skipCheckboxChangeEvents)
						{
							return;
						}

						RefreshAllCheckedFromGroups();
						RefreshResultFromGroupsAndFilters();
					};

				Context.Groups.Add(groupModel);
			}
		}

		private enum GroupLabelStructure
		{
			Simple,
			Compound,
			Source,
			CompoundSchool,
			SeparateByClass,
			SeparateBySchoolYear,
		}

		/// <summary>
		/// Separate output with several sources and a grouping outside the source hierarchy gives
		/// Compound. Separate output grouped by the source hierarchy chooses by the kind of source.
		/// Non-separate output grouped by the class or school-year resource name gives the two
		/// Separate structures. Every other case gives Simple, including an IsSeparate of null.
		/// </summary>
		private GroupLabelStructure GetGroupLabelStructure(IStudentGroup source, bool? isSeparate, bool isMoreThanOne, bool isGrouped, bool isGroupedBySource, string groupingName)
		{
			if (isSeparate.GetValueOrDefault() && isSeparate.HasValue)
			{
				if (isMoreThanOne)
				{
					if (isGrouped && !isGroupedBySource)
					{
						return GroupLabelStructure.Compound;
					}
				}
			}

			if (isSeparate.GetValueOrDefault() && isSeparate.HasValue)
			{
				if (isGrouped)
				{
					if (isGroupedBySource)
					{
						// The cast holds because, in separate mode, the groups passed in are
						// Context.Sources, which AddSource stores as SourceStudentGroup.
						if (((SourceStudentGroup) source).Source is Class)
						{
							return GroupLabelStructure.Source;
						}
						if (((SourceStudentGroup) source).Source is SchoolYear)
						{
							if (groupingName == Resources.DynamicGrid_AddPropertyColumns_Klasa)
								return GroupLabelStructure.Compound;
							return GroupLabelStructure.Source;
						}
						if (((SourceStudentGroup) source).Source is School)
						{
							if (groupingName == Resources.DynamicGrid_AddPropertyColumns_Szkola)
								return GroupLabelStructure.Source;
							if (groupingName == Resources.DynamicGrid_AddPropertyColumns_Rocznik)
								return GroupLabelStructure.Compound;
							return GroupLabelStructure.CompoundSchool;
						}
						// For a project grouped by any other name, the checks below fail because
						// isSeparate is true, so the result is Simple.
						if (((SourceStudentGroup) source).Source is Project)
						{
							if (groupingName == Resources.DynamicGrid_AddPropertyColumns_Klasa)
								return GroupLabelStructure.SeparateByClass;
							if (groupingName == Resources.DynamicGrid_AddPropertyColumns_Rocznik)
								return GroupLabelStructure.SeparateBySchoolYear;
						}
					}
				}
			}

			// Non-separate output is the single combined group, so class and school-year groupings
			// take their school and year context from the students themselves.
			if (!isSeparate.GetValueOrDefault() && isSeparate.HasValue && groupingName == Resources.DynamicGrid_AddPropertyColumns_Klasa)
				return GroupLabelStructure.SeparateByClass;

			if (!isSeparate.GetValueOrDefault() && isSeparate.HasValue && groupingName == Resources.DynamicGrid_AddPropertyColumns_Rocznik)
				return GroupLabelStructure.SeparateBySchoolYear;

			return GroupLabelStructure.Simple;
		}

		/// <summary>
		/// Copies each checked group with only the students that pass Filter. Source is kept only
		/// when no student was filtered out, so the copy still matches its whole source. Example:
		/// 10 students, 10 pass, Source kept; 7 pass, Source null. The cast holds because every
		/// group built above is a SimpleStudentGroup.
		/// </summary>
		public void RefreshResultFromGroupsAndFilters()
		{
			StudentGroups.Clear();
			foreach (var group in Context.Groups.Where(g => g.Checked))
			{
				var item = new SimpleStudentGroup
							{
								Label = group.StudentGroup.Label,
								Description = group.StudentGroup.Description,
								Students = Filter(group.StudentGroup.Students).ToList(),
								StudentCount = Filter(group.StudentGroup.Students).Count(),
								Source = Filter(group.StudentGroup.Students).Count() != group.StudentGroup.StudentCount ? null : ((SimpleStudentGroup)group.StudentGroup).Source,
								Sources = group.StudentGroup is SimpleStudentGroup ? ((SimpleStudentGroup)group.StudentGroup).Sources : null,
							};
				StudentGroups.Add(item);
			}

			if (StudentsChanged != null)
				StudentsChanged(this, null);
		}

		/// <summary>
		/// With OR, no enabled filters lets every student through; otherwise a student needs one
		/// enabled filter to match. With AND, a student must match every enabled filter, and no
		/// enabled filters lets everyone through.
		/// </summary>
		private IEnumerable<Student> Filter(IEnumerable<Student> students)
		{
			// Example with f1 enabled and f2 disabled: a student matching only f2 is dropped, and
			// a student matching f1 is kept.
			if (Context.OrFilters)
			{
				return students.Where(s => !Context.Filters.Any(f => f.Enabled) || Context.Filters.Where(f => f.Enabled).Any(f => f.Predicate(s)));
			}

			// All over an empty sequence is true, which is why no enabled filters lets every
			// student through here.
			return students.Where(s => Context.Filters.Where(f => f.Enabled).All(f => f.Predicate(s)));
		}

		/// <summary>
		/// Sources that fail CanAddSource are skipped without notice. The chain runs once after the
		/// loop, even when nothing was added.
		/// </summary>
		public void AddSources(IEnumerable<IStudentGroup> sources)
		{
			foreach (var studentGroup in sources)
			{
				if (CanAddSource(studentGroup))
				{
					AddSource(studentGroup);
				}
			}

			OnSourcesChanged(false);
		}

		/// <summary>
		/// Each check reads Context.Sources as it grows, so within one AddSources batch a later
		/// source is compared with sources accepted earlier in that batch. Duplicate and
		/// school-type checks run only while Level is set.
		/// </summary>
		public bool CanAddSource(IStudentGroup studentGroup)
		{
			if (!Level.HasValue)
			{
				return true;
			}

			var newStudentSource = studentGroup as IStudentSource;
			if (newStudentSource == null)
			{
				return true;
			}

			if (SourceExists(studentGroup))
			{
				return false;
			}

			// A source spanning several school types is refused. First() below needs at least one
			// type.
			var schoolTypes = newStudentSource.SchoolTypes.ToList();
			if (schoolTypes.Count() > 1)
			{
				return false;
			}

			var newSourceSchoolType = schoolTypes.First();
			// Mat accepts only Liceum, Gim accepts Gimnazjum or Podstawowa, and Sp accepts only
			// Podstawowa. Any other level passes this stage.
			if (Level == ExamLevel.Mat && newSourceSchoolType != SchoolType.Liceum)
			{
				return false;
			}
			if (Level == ExamLevel.Gim && newSourceSchoolType != SchoolType.Gimnazjum && newSourceSchoolType != SchoolType.Podstawowa)
			{
				return false;
			}
			if (Level == ExamLevel.Sp && newSourceSchoolType != SchoolType.Podstawowa)
			{
				return false;
			}

			if (!Context.Sources.Any())
			{
				return true;
			}

			// Compares with the first school type of the first existing source, so every source
			// added must share that type.
			var oldSchoolType = Context.Sources.Select(s => ((SourceStudentGroup)s).Source.SchoolTypes.FirstOrDefault()).FirstOrDefault();
			if (oldSchoolType != newSourceSchoolType)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Matches either the same group or a stored wrapper whose Source is this object, because
		/// AddSource wraps raw sources before storing them.
		/// </summary>
		private bool SourceExists(IStudentGroup studentGroup)
		{
			return Context.Sources.Any(s => s == studentGroup || (s is SourceStudentGroup && ((SourceStudentGroup)s).Source == studentGroup));
		}

		/// <summary>
		/// Source labels are rebuilt first, because groupings, groups and results all read them.
		/// One source always uses the shortest labels; several sources use the level found by
		/// VerifyLabelExtension.
		/// </summary>
		public void OnSourcesChanged(bool isRemoving)
		{
			var newLevel = Context.Sources.Count > 1 ? VerifyLabelExtension() : LabelExtensionLevel.Class;
			UpdateSourceLabels(newLevel);

			RefreshGroupingsFromTraitsAndSources();
			if (isRemoving && !StudentGroupings.Contains(Context.CurrentStudentGrouping))
			{
				Context.CurrentStudentGrouping = StudentGroupings.First();
			}
			RefreshGroupsFromGroupingAndSources();
			RefreshResultFromGroupsAndFilters();
			RefreshAllCheckedFromGroups();
		}

		/// <summary>
		/// Joins the display names with " - ". In short mode a class shows its Symbol, a school
		/// year its EndYear and a school a shortened DisplayName; any other source shows its Label.
		/// </summary>
		private string ConstructLabel(bool shortLabel, params IStudentSource[] sources)
		{
			// Names of 14 characters or fewer stay as they are. Longer names keep their first 5
			// and last 5 characters, since Length - 7 + 2 equals Length - 5. Example:
			// "ABCDEFGHIJKLMNOPQRST" becomes "ABCDE...PQRST".
			Func<string, string> shorterSchoolName = s => s.Length > 14 ? s.Substring(0, 5) + "..." + s.Substring(s.Length - 7 + 2, 5) : s;

			Func<IStudentSource, string> getDisplayName = source => 
				!shortLabel ? source.Label :
				source is Class ? ((Class)source).Symbol.ToString() :
				source is SchoolYear ? ((SchoolYear)source).EndYear.ToString() :
				source is School ? shorterSchoolName(((School)source).DisplayName) :
				source.Label;

			return String.Join(" - ", sources.Select(getDisplayName));
		}

		/// <summary>
		/// How much parent context is put in front of a source label: school and year, year only,
		/// or none.
		/// </summary>
		private enum LabelExtensionLevel
		{
			School,
			SchoolYear,
			Class
		}

		/// <summary>
		/// Label follows ShortDescriptions, but GuidName is always built from full labels, so the
		/// checkbox matching by GuidName does not change when the short mode is toggled. School
		/// sources always get only their own name, whatever the level.
		/// </summary>
		private void UpdateSourceLabels(LabelExtensionLevel level)
		{
			var shortLabel = Context.ShortDescriptions;
			foreach (var source in Context.Sources)
			{
				var sSource = (SourceStudentGroup)source;
				var studentClass = sSource.Source as Class;
				var schoolYear = sSource.Source as SchoolYear;
				var school = sSource.Source as School;

				switch (level)
				{
					case LabelExtensionLevel.School:
						if (sSource.Source is Class)
						{
							// Example at School level: a class source gets "school - school year -
							// class".
							sSource.Label = ConstructLabel(shortLabel, studentClass.School, studentClass.SchoolYear, studentClass);
							sSource.GuidName = ConstructLabel(false, studentClass.School, studentClass.SchoolYear, studentClass);
						}
						if (sSource.Source is SchoolYear)
						{
							sSource.Label = ConstructLabel(shortLabel, schoolYear.School, schoolYear);
							sSource.GuidName = ConstructLabel(false, schoolYear.School, schoolYear);
						}
						break;
					case LabelExtensionLevel.SchoolYear:
						if (sSource.Source is Class)
						{
							sSource.Label = ConstructLabel(shortLabel, studentClass.SchoolYear, studentClass);
							sSource.GuidName = ConstructLabel(false, studentClass.SchoolYear, studentClass);
						}
						if (sSource.Source is SchoolYear)
						{
							sSource.Label = ConstructLabel(shortLabel, schoolYear);
							sSource.GuidName = ConstructLabel(false, schoolYear);
						}
						break;
					case LabelExtensionLevel.Class:
						if (sSource.Source is Class)
						{
							sSource.Label = ConstructLabel(shortLabel, studentClass);
							sSource.GuidName = ConstructLabel(false, studentClass);
						}
						if (sSource.Source is SchoolYear)
						{
							sSource.Label = ConstructLabel(shortLabel, schoolYear);
							sSource.GuidName = ConstructLabel(false, schoolYear);
						}
						break;
				}

				if (sSource.Source is School)
				{
					sSource.Label = ConstructLabel(shortLabel, school);
					sSource.GuidName = ConstructLabel(false, school);
				}
			}
		}

		/// <summary>
		/// First pass returns School as soon as the classes, school years and schools come from two
		/// different schools. Second pass returns SchoolYear when the classes and school years span
		/// two school years. Otherwise Class. Sources of any other kind are ignored in both passes.
		/// Example: two classes of the same school and year give Class.
		/// </summary>
		private LabelExtensionLevel VerifyLabelExtension()
		{
			var sources = Context.Sources.Select(s => ((SourceStudentGroup) s).Source).ToList();

			School currentSchool = null;
			foreach (var source in sources)
			{
				var newClass = source as Class;
				if (newClass != null)
				{
					if (currentSchool == null)
					{
						currentSchool = newClass.School;
					}
					else if (currentSchool != newClass.School)
					{
						return LabelExtensionLevel.School;
					}
				}
				else if (source is SchoolYear)
				{
					if (currentSchool == null)
					{
						currentSchool = ((SchoolYear)source).School;
					}
					else if (currentSchool != ((SchoolYear)source).School)
					{
						return LabelExtensionLevel.School;
					}
				}
				else if (source is School)
				{
					if (currentSchool == null)
					{
						currentSchool = (School) source;
					}
					else if (currentSchool != source)
					{
						return LabelExtensionLevel.School;
					}
				}
			}

			SchoolYear currentSchoolYear = null;
			foreach (var source in sources)
			{
				var newClass = source as Class;
				if (newClass != null)
				{
					if (currentSchoolYear == null)
					{
						currentSchoolYear = newClass.SchoolYear;
					}
					else if (currentSchoolYear != newClass.SchoolYear)
					{
						return LabelExtensionLevel.SchoolYear;
					}
				}
				else if (source is SchoolYear)
				{
					if (currentSchoolYear == null)
					{
						currentSchoolYear = (SchoolYear) source;
					}
					else if (currentSchoolYear != source)
					{
						return LabelExtensionLevel.SchoolYear;
					}
				}
			}

			return LabelExtensionLevel.Class;
		}

		/// <summary>
		/// A group that is not already a SourceStudentGroup is wrapped, with its Label also used as
		/// GuidName; it must implement IStudentSource for the cast. This method does not run the
		/// refresh chain, so callers follow it with OnSourcesChanged, as AddSources does.
		/// </summary>
		public void AddSource(IStudentGroup source, int? index = null)
		{
			SourceStudentGroup item;
			if (source is SourceStudentGroup)
			{
				item = (SourceStudentGroup) source;
			}
			else
			{
				item = new SourceStudentGroup
				{
					Description = source.Description,
					Label = source.Label,
					GuidName = source.Label,
					StudentCount = source.StudentCount,
					Students = source.Students,
					Source = (IStudentSource) source
				};
			}

			if (index == null)
			{
				Context.Sources.Add(item);
			}
			else
			{
				Context.Sources.Insert(index.Value, item);
			}
		}

		/// <summary>
		/// Passing true lets OnSourcesChanged reselect a grouping if the current one is no longer
		/// offered.
		/// </summary>
		public void RemoveSource(IStudentGroup source)
		{
			Context.Sources.Remove(source);
			OnSourcesChanged(true);
		}

		/// <summary>
		/// Drops sources whose model no longer appears in the shell's current project. The gone
		/// sources are collected into a list first, so Context.Sources is not changed while it is
		/// being enumerated. Only the first wrapper found for each gone model is removed.
		/// </summary>
		private void RemoveObsoleteSources()
		{
			var project = ServiceLocator.Current.GetInstance<IShellViewModel>().Project;
			var sources = Context.Sources.Select(s => ((SourceStudentGroup)s).Source).ToList();
			var goneSources = sources.Where(x => !project.Contains((IModelHelpers)x)).ToList();

			foreach (var gone in goneSources)
			{
				var item = Context.Sources.Where(s => ((SourceStudentGroup)s).Source == gone).ToList();
				Context.Sources.Remove(item[0]);
			}
		}

		/// <summary>
		/// The Enabled handler is attached before the refresh, and groups are rebuilt because their
		/// labels carry filtered counts.
		/// </summary>
		public void AddFilter(AbstractFilter filter)
		{
			Context.Filters.Add(filter);
			AddFilterEnabledChange(filter);
			RefreshGroupsFromGroupingAndSources();
			RefreshResultFromGroupsAndFilters();
		}

		private void AddFilterEnabledChange(AbstractFilter filter)
		{
			// Only changes to Enabled trigger a refresh; other property changes on a filter are
			// ignored.
			filter.PropertyChanged += (sender, args) =>
				{
					if (args.PropertyName == "Enabled")
					{
						RefreshGroupsFromGroupingAndSources();
						RefreshResultFromGroupsAndFilters();
					}
				};
		}

		public void RemoveFilter(AbstractFilter filter)
		{
			Context.Filters.Remove(filter);
			RefreshGroupsFromGroupingAndSources();
			RefreshResultFromGroupsAndFilters();
		}

		private void OnDataChanged(DataChangedMsg dataChangedMsg)
		{
			// Student counts, and school labels and descriptions taken from the first student, are
			// updated on the calling thread. The rest of the chain runs on the captured
			// dispatcher.
			for (var i = 0; i < Context.Sources.Count; i++)
			{
				((SourceStudentGroup)Context.Sources.ElementAt(i)).StudentCount = Context.Sources.ElementAt(i).Students.Count();
				if (((SourceStudentGroup)Context.Sources.ElementAt(i)).Source is School)
				{
					var studentWithCorrectSchoolInfo = Context.Sources.ElementAt(i).Students.FirstOrDefault();
					if (studentWithCorrectSchoolInfo != null)
					{
						((SourceStudentGroup)Context.Sources.ElementAt(i)).Label = studentWithCorrectSchoolInfo.School.Label;
						((SourceStudentGroup)Context.Sources.ElementAt(i)).Description = studentWithCorrectSchoolInfo.School.Name;
					}
				}
			}

			Action fromLabelAndFinalize = () =>
				{
					RemoveObsoleteSources();
					RefreshGroupingsFromTraitsAndSources();
					RefreshGroupsFromGroupingAndSources();
					RefreshAllCheckedFromGroups();
					RefreshResultFromGroupsAndFilters();
				};

			// When the message arrives on another thread, the chain is queued with BeginInvoke and
			// runs later. On the captured thread it runs at once.
			if (System.Windows.Threading.Dispatcher.CurrentDispatcher != Dispatcher)
			{
				Dispatcher.BeginInvoke(fromLabelAndFinalize);
			}
			else
			{
				fromLabelAndFinalize();
			}
		}

		/// <summary>
		/// Casts each source group itself to IModelHelpers and returns the distinct static traits
		/// of all of them.
		/// </summary>
		public IEnumerable<IStaticTrait> GetAvailableTraits()
		{
			return Context.Sources.SelectMany(x => ((IModelHelpers)x).GetAllTraits()).Distinct();
		}

		/// <summary>
		/// Returns an empty list when no registry was resolved. Otherwise it unites the dynamic
		/// traits that have a value for any selected student with the static traits of every
		/// source's underlying model. The query is lazy and runs again each time it is enumerated,
		/// for example once per grouping in the SexGrouping check.
		/// </summary>
		public IEnumerable<ITrait> GetAvailableTraitsBySource()
		{
			if (_traitRegistry == null)
			{
				return new List<ITrait>();
			}

			var dynamicTraits = _traitRegistry.Traits.OfType<IDynamicTrait>();
			var allSelectedStudents = Context.Sources.SelectMany(source => source.Students);
			var traitsOfThoseStudents = dynamicTraits.Where(dynamicTrait => allSelectedStudents.Any(dynamicTrait.HasValueFor));
			var availableStaticTraits = Context.Sources.SelectMany(x => ((IModelHelpers)((SourceStudentGroup)x).Source).GetAllTraits()).Distinct();

			return availableStaticTraits.Union<ITrait>(traitsOfThoseStudents);
		}
	}
}
