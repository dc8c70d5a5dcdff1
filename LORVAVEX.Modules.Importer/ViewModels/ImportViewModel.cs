/*
 * Drives a dialog that imports student rows from a tabular file into a project. The user picks a
 * file, a sheet, a mapping from each column to a trait, and a target school, school type, school
 * year and class. ChangeFile resolves a reader by file extension and lists the sheets.
 * ChangeDataSet loads a preview and rebuilds the column mappings from suggestions. Each mapping
 * change goes through TraitSelectionOnPropertyChanged, which drops duplicates, narrows school
 * types, records which column supplies class, year, school or type, and then recomputes the year
 * list and IsImportEnabled. OnImport asks the user to confirm doubtful choices and starts DoImport
 * on a worker task, which snapshots the selections into ImportConfiguration, adjusts the mapping,
 * runs the importer and restores ignored columns afterwards. Many setters trigger further updates,
 * so the order of assignments matters.
 */
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Utils;
using LORVAVEX.Modules.Importer.Models;
using LORVAVEX.Modules.Importer.Properties;
using LORVAVEX.Modules.Importer.Readers;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace LORVAVEX.Modules.Importer.ViewModels
{
    public class ImportViewModel : INotifyPropertyChanged, IImportViewModel
    {
        /// <summary>
        /// Sentinel meaning that a column is left out of the import. Every new column mapping
        /// starts with it. DoImport temporarily replaces it with null for the import and puts it
        /// back afterwards, matching by ID.
        /// </summary>
        private static readonly IStaticTrait NothingTrait = StaticTrait.CreateTextTrait(Resources.NothingTraitID, Resources.DontImportStr);

        private School _selectedSchool;
        private SchoolType _selectedSchoolType;
        /// <summary>
        /// These four TraitSelection fields hold the mapped column that supplies class, school,
        /// school year or school type for each row. Null means the single value chosen in the
        /// dialog is used instead.
        /// </summary>
        private TraitSelection _classTraitSelection;
        private bool _importingMultipleSchools;
        private TraitSelection _schoolTraitSelection;
        private TraitSelection _schoolYearTraitSelection;
        private int _selectedSchoolYear;
        /// <summary>
        /// Replaced by each PerformImport call; CancelProgress and DoImport cancel whichever source
        /// is newest.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private TraitSelection _schoolTypeTraitSelection;
        /// <summary>
        /// Shared with the importer. ColumnMapping is keyed by column header, and each value's
        /// SelectedTrait says where that column goes.
        /// </summary>
        private ImportConfiguration _importConfiguration;
        private Project _project;
        private DelegateCommand _importCommand;
        private IList<string> _availableDataSets;
        private DataTable _previewDataSet;
        private int _importedStudentCount;
        private string _selectedClass;
        private List<AliasedItem<string>> _availableClasses;
        private List<AliasedItem<int>> _availableSchoolYears;
        private IList<AliasedItem<School>> _availableSchools;
        private Visibility _newSchoolNameVisible;
        private string _newSchoolName;
        private bool _isImportEnabled;
        private ObservableCollection<AliasedItem<SchoolType>> _availableSchoolTypes;
        private bool _schoolTypeEnabled;
        private bool _showDataSets;
        private bool _importingMultipleSchoolYears;
        private bool _importingMultipleClasses;
        private bool _importingMultipleSchoolTypes;
        private IList<ITrait> _availableTraits;
        private IImporterAction _importerAction;
        private bool _progressVisible;
        private int _progressMaximum;
        private int _progressValue;
        private bool _progressIndeterminate;

        /// <summary>
        /// Information about user choices
        /// </summary>
        public ImportConfiguration ImportConfiguration
        {
            get
            {
                return _importConfiguration;
            }
            private set
            {
                _importConfiguration = value;
                OnPropertyChanged("ImportConfiguration");
            }
        }

        /// <summary>
        /// Information about current project
        /// </summary>
        public Project Project
        {
            get
            {
                return _project;
            }
            set
            {
                _project = value;
                OnPropertyChanged("Project");
            }
        }

        /// <summary>
        /// MVVM command invoked on import button
        /// </summary>
        public DelegateCommand ImportCommand
        {
            get
            {
                return _importCommand;
            }
            set
            {
                _importCommand = value;
                OnPropertyChanged("ImportCommand");
            }
        }

        /// <summary>
        /// Holds an ObservableCollection; ChangeFile clears and refills it in place instead of
        /// assigning a new list.
        /// </summary>
        public IList<string> AvailableDataSets
        {
            get
            {
                return _availableDataSets;
            }
            set
            {
                _availableDataSets = value;
                OnPropertyChanged("AvailableDataSets");
            }
        }

        public DataTable PreviewDataSet
        {
            get
            {
                return _previewDataSet;
            }
            set
            {
                _previewDataSet = value;
                OnPropertyChanged("PreviewDataSet");
            }
        }

        /// <summary>
        /// Set to the preview's row count, or 0 when no sheet is chosen.
        /// </summary>
        public int ImportedStudentCount
        {
            get
            {
                return _importedStudentCount;
            }
            set
            {
                _importedStudentCount = value;
                OnPropertyChanged("ImportedStudentCount");
            }
        }

        public string SelectedClass
        {
            get
            {
                return _selectedClass;
            }
            set
            {
                _selectedClass = value;
                OnPropertyChanged("SelectedClass");
            }
        }

        /// <summary>
        /// 0 is the placeholder year. Every assignment, even an unchanged one, raises the
        /// notification and re-evaluates IsImportEnabled.
        /// </summary>
        public int SelectedSchoolYear
        {
            get { return _selectedSchoolYear; }
            set
            {
                _selectedSchoolYear = value;
                OnPropertyChanged("SelectedSchoolYear");
                ChangeImportEnabled();
            }
        }

        /// <summary>
        /// Null stands for "import into a new school", the first entry of AvailableSchools. Through
        /// SchoolSelectionChanged, choosing an existing school copies its type into
        /// SelectedSchoolType, which in turn rebuilds the year list.
        /// </summary>
        public School SelectedSchool
        {
            get { return _selectedSchool; }
            set
            {
                _selectedSchool = value;
                OnPropertyChanged("SelectedSchool");
                SchoolSelectionChanged();
            }
        }

        public List<AliasedItem<string>> AvailableClasses
        {
            get
            {
                return _availableClasses;
            }
            set
            {
                _availableClasses = value;
                OnPropertyChanged("AvailableClasses");
            }
        }

        public List<AliasedItem<int>> AvailableSchoolYears
        {
            get
            {
                return _availableSchoolYears;
            }
            set
            {
                _availableSchoolYears = value;
                OnPropertyChanged("AvailableSchoolYears");
            }
        }

        /// <summary>
        /// Filled in place by ImporterDialogShowing. Entry 0 always has a null Value for the
        /// new-school option.
        /// </summary>
        public IList<AliasedItem<School>> AvailableSchools
        {
            get
            {
                return _availableSchools;
            }
            set
            {
                _availableSchools = value;
                OnPropertyChanged("AvailableSchools");
            }
        }

        public Visibility NewSchoolNameVisible
        {
            get
            {
                return _newSchoolNameVisible;
            }
            set
            {
                _newSchoolNameVisible = value;
                OnPropertyChanged("NewSchoolNameVisible");
            }
        }

        public string NewSchoolName
        {
            get
            {
                return _newSchoolName;
            }
            set
            {
                _newSchoolName = value;
                OnPropertyChanged("NewSchoolName");
            }
        }

        /// <summary>
        /// Returns early when the value is unchanged, so the cascade runs only on a real change.
        /// The name and year-trait checks need the previous type. The year list is rebuilt next and
        /// may reset SelectedSchoolYear, and IsImportEnabled is evaluated last so that it sees the
        /// new year.
        /// </summary>
        public SchoolType SelectedSchoolType
        {
            get
            {
                return _selectedSchoolType;
            }
            set
            {
                if (value == _selectedSchoolType)
                {
                    return;
                }

                var previousValue = _selectedSchoolType;
                _selectedSchoolType = value;
                OnPropertyChanged("SelectedSchoolType");
                SelectedSchoolTypeChanged(previousValue);
                ChangeAvailableSchoolYears();
                ChangeImportEnabled();
            }
        }

        private void ChangeImportEnabled()
        {
            // SchoolType.Unknown and year 0 are the "choose" placeholders. Each is acceptable only when
            // that value comes from a mapped column instead.
            IsImportEnabled = (_selectedSchoolType != SchoolType.Unknown || ImportingMultipleSchoolTypes) &&
                              (_selectedSchoolYear != 0 || ImportingMultipleSchoolYears);
        }

        /// <summary>
        /// Written only by ChangeImportEnabled and the constructor. ImportCommand is created
        /// without a can-execute check, so this flag is the only gate the view model exposes.
        /// </summary>
        public bool IsImportEnabled
        {
            get
            {
                return _isImportEnabled;
            }
            set
            {
                _isImportEnabled = value;
                OnPropertyChanged("IsImportEnabled");
            }
        }

        /// <summary>
        /// NewSchoolName is replaced only when the user has not typed a name of their own. That
        /// holds when the previous type is null (forced), when the name still equals the previous
        /// type's suggestion, or when the name is blank. Example: the type goes from Gimnazjum to
        /// Liceum while the name is still the Gimnazjum suggestion, so the name becomes the Liceum
        /// suggestion.
        /// </summary>
        private void SelectedSchoolTypeChanged(SchoolType? oldType)
        {
            if (!oldType.HasValue || GetNewSchoolNameSuggestion(oldType.Value).Equals(NewSchoolName) || string.IsNullOrWhiteSpace(NewSchoolName))
            {
                NewSchoolName = GetNewSchoolNameSuggestion(SelectedSchoolType);
            }
            // A column mapped to the GimYearTraitID trait counts as the year source only for
            // Gimnazjum. When the type moves away from Gimnazjum that role is dropped, which also
            // clears ImportingMultipleSchoolYears.
            if (SchoolYearTraitSelection != null && SchoolYearTraitSelection.SelectedTrait.ID == Resources.GimYearTraitID
                && SelectedSchoolType != SchoolType.Gimnazjum)
            {
                SchoolYearTraitSelection = null;
            }
        }

        /// <summary>
        /// SchoolType.Unknown and any type without its own case fall through to the generic
        /// suggestion.
        /// </summary>
        private string GetNewSchoolNameSuggestion(SchoolType type)
        {
            switch (type)
            {
                case SchoolType.Podstawowa:
                    return Resources.ImportViewModel_GetNewSchoolNameSuggestion_Nowa_Szkoła_Podstawowa;

                case SchoolType.Gimnazjum:
                    return Resources.ImportViewModel_GetNewSchoolNameSuggestion_Nowe_Gimnazjum;

                case SchoolType.Liceum:
                    return Resources.ImportViewModel_GetNewSchoolNameSuggestion_Nowe_Liceum;

                case SchoolType.Technikum:
                    return Resources.ImportViewModel_GetNewSchoolNameSuggestion_Nowe_Technikum;

                default:
                    return Resources.ImportViewModel_GetNewSchoolNameSuggestion_Nowa_Szkoła;
            }
        }

        public ObservableCollection<AliasedItem<SchoolType>> AvailableSchoolTypes
        {
            get
            {
                return _availableSchoolTypes;
            }
            set
            {
                _availableSchoolTypes = value;
                OnPropertyChanged("AvailableSchoolTypes");
            }
        }

        public bool SchoolTypeEnabled
        {
            get
            {
                return _schoolTypeEnabled;
            }
            set
            {
                _schoolTypeEnabled = value;
                OnPropertyChanged("SchoolTypeEnabled");
            }
        }

        /// <summary>
        /// Set by ChangeFile from the reader; when false, DataSet is null and the sheet picker has
        /// nothing to show.
        /// </summary>
        public bool ShowDataSets
        {
            get
            {
                return _showDataSets;
            }
            set
            {
                _showDataSets = value;
                OnPropertyChanged("ShowDataSets");
            }
        }

        /// <summary>
        /// Written only through SchoolYearTraitSelection, so it is true exactly while a column
        /// supplies the year.
        /// </summary>
        public bool ImportingMultipleSchoolYears
        {
            get
            {
                return _importingMultipleSchoolYears;
            }
            set
            {
                _importingMultipleSchoolYears = value;
                OnPropertyChanged("ImportingMultipleSchoolYears");
            }
        }

        public bool ImportingMultipleSchools
        {
            get
            {
                return _importingMultipleSchools;
            }
            set
            {
                _importingMultipleSchools = value;
                OnPropertyChanged("ImportingMultipleSchools");
                SchoolSelectionChanged();
            }
        }

        /// <summary>
        /// The new-school name box shows only when the school comes neither from a column nor from
        /// an existing entry. The type picker stays enabled unless an existing school is chosen,
        /// because that school fixes the type. Runs from both the SelectedSchool and
        /// ImportingMultipleSchools setters.
        /// </summary>
        private void SchoolSelectionChanged()
        {
            if (ImportingMultipleSchools || SelectedSchool != null)
                NewSchoolNameVisible = Visibility.Collapsed;
            else
                NewSchoolNameVisible = Visibility.Visible;

            SchoolTypeEnabled = ImportingMultipleSchools || SelectedSchool == null;

            if (SelectedSchool != null) SelectedSchoolType = SelectedSchool.Type;
        }

        public bool ImportingMultipleClasses
        {
            get
            {
                return _importingMultipleClasses;
            }
            set
            {
                _importingMultipleClasses = value;
                OnPropertyChanged("ImportingMultipleClasses");
            }
        }

        public TraitSelection SchoolYearTraitSelection
        {
            get
            {
                return _schoolYearTraitSelection;
            }
            set
            {
                // The flag is set before the field and stays equal to value != null.
                // ChangeImportEnabled is not called here, so callers re-run it after changing the
                // year source.
                ImportingMultipleSchoolYears = (value != null);
                _schoolYearTraitSelection = value;
                OnPropertyChanged("SchoolYearTraitSelection");
            }
        }

        public TraitSelection SchoolTraitSelection
        {
            get
            {
                return _schoolTraitSelection;
            }
            set
            {
                // Goes through the ImportingMultipleSchools setter, which also re-runs
                // SchoolSelectionChanged and so hides the new-school name box while a school
                // column is mapped.
                ImportingMultipleSchools = (value != null);
                _schoolTraitSelection = value;
                OnPropertyChanged("SchoolTraitSelection");
            }
        }

        public TraitSelection ClassTraitSelection
        {
            get
            {
                return _classTraitSelection;
            }
            set
            {
                ImportingMultipleClasses = (value != null);
                _classTraitSelection = value;
                OnPropertyChanged("ClassTraitSelection");
            }
        }

        public TraitSelection SchoolTypeTraitSelection
        {
            get
            {
                return _schoolTypeTraitSelection;
            }
            set
            {
                ImportingMultipleSchoolTypes = (value != null);
                _schoolTypeTraitSelection = value;
                OnPropertyChanged("SchoolTypeTraitSelection");
            }
        }

        public bool ImportingMultipleSchoolTypes
        {
            get
            {
                return _importingMultipleSchoolTypes;
            }
            set
            {
                _importingMultipleSchoolTypes = value;
                OnPropertyChanged("ImportingMultipleSchoolTypes");
            }
        }

        /// <summary>
        /// In the designer it returns before anything is created, so all collections stay null
        /// there. At run time, AvailableSchoolTypes must exist before SelectedSchoolType is
        /// assigned, because the setter reads it through ChangeAvailableSchoolYears.
        /// </summary>
        public ImportViewModel()
        {
            if (IsInDesignMode())
            {
                return;
            }

            ImportConfiguration = new ImportConfiguration();
            AvailableDataSets = new ObservableCollection<string>();
            ImportCommand = new DelegateCommand(OnImport);
            // Range(0, 26) yields 'A' + 0 through 'A' + 25, so the classes are A to Z, with alias
            // and value equal.
            AvailableClasses = Enumerable.Range(0, 26).Select(i =>
            {
                var letter = ((char)('A' + i)).ToString(CultureInfo.InvariantCulture);
                return new AliasedItem<string> { Alias = string.Format("{0}", letter), Value = letter };
            }).ToList();
            // Only the year-0 placeholder until a school type is set and
            // ChangeAvailableSchoolYears fills the list.
            AvailableSchoolYears = new List<AliasedItem<int>>
            {
                new AliasedItem<int>()
                {
                    Alias = Resources.ImportViewModel_ChangeAvailableSchoolYears_Wybierz_rocznik,
                    Value = 0
                }
            };
            AvailableSchools = new ObservableCollection<AliasedItem<School>>();
            AvailableSchoolTypes = CreateSchoolList();
            // The list offered for each column: registry static traits first, then the importer's
            // own traits.
            AvailableTraits = ServiceLocator.Current.GetInstance<ITraitRegistry>().StaticTraits
                .Concat<ITrait>(ImporterTraits.Traits).ToList();
            // Offered first in each column's trait list, so a column can be left out of the import.
            AvailableTraits.Insert(0, NothingTrait);
            SchoolTypeEnabled = true;
            IsImportEnabled = false;
            // CreateSchoolList yields four entries, so this selects SchoolType.Unknown. Setting the type
            // also fills the year list.
            SelectedSchoolType = AvailableSchoolTypes.Count > 2
                ? AvailableSchoolTypes.Select(s => s.Value).First()
                : AvailableSchoolTypes.Select(s => s.Value).Last();
        }

        /// <summary>
        /// Returns a fresh collection on each call, so UpdateAvailableSchoolTypes always starts
        /// from the full set before it removes types.
        /// </summary>
        private ObservableCollection<AliasedItem<SchoolType>> CreateSchoolList()
        {
            // SchoolType.Unknown must stay first. First() picks the placeholder, and when only one real
            // type remains Last() picks that type.
            return new ObservableCollection<AliasedItem<SchoolType>>
            {
                new AliasedItem<SchoolType> { Alias = Resources.ImportViewModel_ImportViewModel_Wybierz_typ_szkoły_, Value = SchoolType.Unknown },
                new AliasedItem<SchoolType> { Alias = Resources.ImportViewModel_ImportViewModel_Gimnazjum, Value = SchoolType.Gimnazjum },
                new AliasedItem<SchoolType> { Alias = Resources.ImportViewModel_ImportViewModel_Liceum, Value = SchoolType.Liceum },
                new AliasedItem<SchoolType> { Alias = Resources.ImportViewModel_ImportViewModel_Technikum, Value = SchoolType.Technikum }
            };
        }

        public IList<ITrait> AvailableTraits
        {
            get
            {
                return _availableTraits;
            }
            set
            {
                _availableTraits = value;
                OnPropertyChanged("AvailableTraits");
            }
        }

        /// <summary>
        /// Reads the default metadata value of DesignerProperties.IsInDesignModeProperty for
        /// FrameworkElement. This reports design-time hosting without needing a DependencyObject
        /// instance, so the static method can run inside the constructor.
        /// </summary>
        protected static bool IsInDesignMode()
        {
            var prop = DesignerProperties.IsInDesignModeProperty;
            return (bool)DependencyPropertyDescriptor.FromProperty(prop, typeof(FrameworkElement)).Metadata.DefaultValue;
        }

        /// <summary>
        /// Zdarzenie informuje o tym, że import zakończony powodzeniem.
        /// </summary>
        public event EventHandler ImportFinished;

        /// <summary>
        /// Returns false, and shows nothing, only when no file is set yet and the ImporterAction's
        /// file selection reports failure. With no ImporterAction, it continues even without a
        /// file.
        /// </summary>
        public bool ImporterDialogShowing()
        {
            if (ImportConfiguration.Filename == null && ImporterAction != null && !ImporterAction.FileSelectAction())
                return false;

            AvailableSchools.Clear();
            AvailableSchools.Add(new AliasedItem<School>
            {
                Alias = Resources.ImportViewModel_ImporterDialogShowing_nowej_szkole,
                Value = null
            });

            // The format "{1} \"{0}\"" puts the possessive resource text first and then the quoted
            // display name.
            foreach (var item in Project.Schools.Select(s => new AliasedItem<School> { Alias = string.Format("{1} \"{0}\"", s.DisplayName, Resources.SchoolPossesiveStr), Value = s }))
            {
                AvailableSchools.Add(item);
            }

            // Selects the new-school entry (null). Through SchoolSelectionChanged this shows the
            // name box and enables the type picker.
            SelectedSchool = AvailableSchools.First().Value;
            // Passing null forces NewSchoolName back to the suggestion for the current type,
            // whatever the user typed before.
            SelectedSchoolTypeChanged(null);

            return true;
        }

        public IImporterAction ImporterAction
        {
            get
            {
                return _importerAction;
            }
            set
            {
                _importerAction = value;
                OnPropertyChanged("ImporterAction");
            }
        }

        /// <summary>
        /// Derived value. The ProgressVisible setter raises its change notification, so the
        /// configuration controls lock while an import runs.
        /// </summary>
        public bool ConfigurationEnabled { get { return !ProgressVisible; } }

        public bool ProgressVisible
        {
            get
            {
                return _progressVisible;
            }
            set
            {
                _progressVisible = value;
                OnPropertyChanged("ConfigurationEnabled");
                OnPropertyChanged("ProgressVisible");
            }
        }

        public int ProgressMaximum
        {
            get
            {
                return _progressMaximum;
            }
            set
            {
                _progressMaximum = value;
                OnPropertyChanged("ProgressMaximum");
            }
        }

        public int ProgressValue
        {
            get
            {
                return _progressValue;
            }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        public bool ProgressIndeterminate
        {
            get
            {
                return _progressIndeterminate;
            }
            set
            {
                _progressIndeterminate = value;
                OnPropertyChanged("ProgressIndeterminate");
            }
        }

        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public struct NewSchoolOption
        {
            public School ExistingSchool;

            public SchoolType? NewSchoolType;
        }

        /// <summary>
        /// Rebuilds the year list: the placeholder 0 first, then, for each applicable type, the
        /// registry's years. Each year tuple holds the year in Item1 and a flag in Item2, and the
        /// tuples are ordered newest first.
        /// </summary>
        public void ChangeAvailableSchoolYears()
        {
            var modelRegistry = ServiceLocator.Current.GetInstance<IModelRegistry>();
            var availableSchoolTypes = new List<SchoolType>();
            // For SchoolType.Unknown, years for every listed type are offered, including the placeholder
            // type itself.
            if (SelectedSchoolType == SchoolType.Unknown)
            {
                availableSchoolTypes.AddRange(AvailableSchoolTypes.Select(st => st.Value));
            }
            else
            {
                availableSchoolTypes.Add(SelectedSchoolType);
            }

            var oldSchoolYear = SelectedSchoolYear;
            var schoolYears = new List<AliasedItem<int>>
            {
                new AliasedItem<int>()
                {
                    Alias = Resources.ImportViewModel_ChangeAvailableSchoolYears_Wybierz_rocznik,
                    Value = 0
                }
            };
            foreach (var schoolType in availableSchoolTypes)
            {
                var years = modelRegistry.GetAvailableYearsFor(schoolType);
                schoolYears.AddRange(
                    years.OrderByDescending(y => y)
                        .Select(year => new AliasedItem<int>()
                        {
                            Alias = year.Item1.ToString(CultureInfo.InvariantCulture) + ResolveIfTrueModel(year.Item2),
                            Value = year.Item1
                        }));
            }
            AvailableSchoolYears = schoolYears.Distinct().ToList();

            var defaultSchoolYear = 0;
            //if only one year is available, select it
            if (schoolYears.Count == 2)
                defaultSchoolYear = schoolYears[1].Value;
            // A nonzero old year is kept while it is still offered; otherwise the default is used.
            // Example: old 2015 with list {0, 2016, 2015} keeps 2015. With list {0, 2016}, old
            // 2015 is missing and the count is 2, so 2016 is chosen. With list {0, 2017, 2016},
            // the year becomes 0.
            SelectedSchoolYear =
                (AvailableSchoolYears.All(sy => sy.Value != oldSchoolYear) ||
                 oldSchoolYear == 0
                    ? defaultSchoolYear
                    : oldSchoolYear);
        }

        private string ResolveIfTrueModel(bool isTrueModel)
        {
            return isTrueModel ? string.Empty : Resources.ImportViewModel_ResolveIfTrueModel___Tylko_SP_;
        }

        /// <summary>
        /// Loads a preview only once a file is set. The mappings are rebuilt either way, and with
        /// no preview they are simply cleared.
        /// </summary>
        public void ChangeDataSet()
        {
            if (ImportConfiguration.Filename != null)
                UpdatePreviewData();
            UpdateMappings();
        }

        /// <summary>
        /// Requires ImportConfiguration.Filename, because GetReader picks the reader from its
        /// extension. The first sheet becomes the default DataSet. ChangeDataSet then reloads the
        /// preview and remaps the columns for that sheet.
        /// </summary>
        public void ChangeFile()
        {
            var reader = GetReader();
            //jeszcze nie otwarta
            reader.Reset();
            AvailableDataSets.Clear();
            ShowDataSets = reader.UsesDatasets();
            if (ShowDataSets)
            {
                var datasets = reader.AsDataSet().Tables.OfType<DataTable>().Select(dt => dt.TableName).ToList();
                foreach (var set in datasets)
                    AvailableDataSets.Add(set);

                ImportConfiguration.DataSet = datasets[0];
            }
            else
            {
                ImportConfiguration.DataSet = null;
            }
            ChangeDataSet();
        }

        /// <summary>
        /// Unsubscribes the old selections before clearing them, so that discarded selections no
        /// longer drive the view model. The four role selections are cleared too, which resets
        /// their ImportingMultiple flags.
        /// </summary>
        private void UpdateMappings()
        {
            foreach (var selection in ImportConfiguration.ColumnMapping.Values)
            {
                selection.PropertyChanged -= TraitSelectionOnPropertyChanged;
            }

            ImportConfiguration.ColumnMapping.Clear();
            ClassTraitSelection = null;
            SchoolYearTraitSelection = null;
            SchoolTraitSelection = null;
            SchoolTypeTraitSelection = null;

            if (PreviewDataSet == null)
                return;

            var headersSuggestions = new HardcodedMappingSuggestions();
            var headers = PreviewDataSet.Columns.OfType<DataColumn>().Select(dc => dc.ColumnName).ToList();
            var suggestions = headersSuggestions.SuggestTraits(headers, AvailableTraits.Cast<IStaticTrait>().ToList());
            foreach (var header in headers)
            {
                // Each header starts at NothingTrait and is stored in ColumnMapping before the
                // suggestion is applied. Because the handler is already attached, a SelectedTrait
                // notification from the suggestion runs TraitSelectionOnPropertyChanged, where
                // RemoveMappingDuplicates resets any earlier column that holds the same trait.
                var traitSelection = new TraitSelection
                {
                    Column = header,
                    SelectedTrait = NothingTrait
                };
                ImportConfiguration.ColumnMapping[header] = traitSelection;
                traitSelection.PropertyChanged += TraitSelectionOnPropertyChanged;
                if (suggestions.ContainsKey(header))
                {
                    traitSelection.SelectedTrait = suggestions[header];
                }
            }
        }

        /// <summary>
        /// Narrows the school types to those compatible with the mapped traits. Any ID starting
        /// with "mat.score.mma" removes Gimnazjum, and any ID starting with "sp.score" removes
        /// Liceum and Technikum. Removing a type that is already gone passes null to Remove, which
        /// just returns false.
        /// </summary>
        private void UpdateAvailableSchoolTypes()
        {
            AvailableSchoolTypes = CreateSchoolList();
            //sprawdzamy jakie punkty mamy w arkuszu, na podstawie tego definujemy dostępne typy szkóły, bo państwo zdaja inne na gimnazjum a inne w liceum
            foreach (var traitSelection in ImportConfiguration.ColumnMapping.Values)
            {
                if (traitSelection.SelectedTrait == null)
                    continue;

                //Wyciągamy dostępne typy szkóły
                if (traitSelection.SelectedTrait.ID.StartsWith("mat.score.mma"))
                {
                    AvailableSchoolTypes.Remove(AvailableSchoolTypes.FirstOrDefault(s => s.Value == SchoolType.Gimnazjum));
                }
                if (traitSelection.SelectedTrait.ID.StartsWith("sp.score"))
                {
                    AvailableSchoolTypes.Remove(AvailableSchoolTypes.FirstOrDefault(s => s.Value == SchoolType.Liceum));
                    AvailableSchoolTypes.Remove(AvailableSchoolTypes.FirstOrDefault(s => s.Value == SchoolType.Technikum));
                }
            }

            // A count of 2 means the placeholder plus one real type, so that type is selected. If
            // the current type was removed, the selection falls back to the first entry, the
            // SchoolType.Unknown placeholder.
            if (AvailableSchoolTypes.Count == 2)
            {
                // Example: an "sp.score" column leaves {Unknown, Gimnazjum}, so Gimnazjum is
                // selected. With both prefixes present only Unknown remains, and the next branch
                // selects it if the current type was removed.
                SelectedSchoolType = AvailableSchoolTypes.Select(s => s.Value).Last();
            }
            else if (!AvailableSchoolTypes.Any(st => st.Value == SelectedSchoolType))
            {
                SelectedSchoolType = AvailableSchoolTypes.Select(s => s.Value).FirstOrDefault();
            }
        }

        /// <summary>
        /// Only SelectedTrait changes matter. Duplicates are removed even when the trait was
        /// cleared, but a null trait stops there. Otherwise the school types are narrowed first,
        /// then the class, year, school and type roles are settled in that order, and finally the
        /// year list and the import flag are recomputed.
        /// </summary>
        private void TraitSelectionOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "SelectedTrait")
                return;
            var selection = (TraitSelection)sender;

            RemoveMappingDuplicates(selection);
            if (selection.SelectedTrait == null)
                return;

            UpdateAvailableSchoolTypes();

            // A class-symbol column outranks a student-code column. The column is taken when no
            // class source exists, or when the current source is not a class symbol. Example: A is
            // mapped as student code, so A becomes the source; B is mapped as class symbol, so B
            // replaces A; C is then mapped as student code and B stays.
            if (selection.SelectedTrait.ID == Resources.ClassSymbolTraitID || selection.SelectedTrait.ID == Resources.StudentCodeTraitID)
            {
                if (ClassTraitSelection == null)
                    ClassTraitSelection = selection;
                if (ClassTraitSelection.SelectedTrait.ID != Resources.ClassSymbolTraitID)
                    ClassTraitSelection = selection;
            }
            else if (ClassTraitSelection == selection)
            {
                ClassTraitSelection = null;
            }

            // The school-year trait always qualifies as a year source; the GimYearTraitID trait
            // qualifies only for Gimnazjum. A school-year column is never displaced by a gim-year
            // column, while any other qualifying mapping takes the role.
            if (selection.SelectedTrait.ID == Resources.SchoolYearTraitID ||
                (selection.SelectedTrait.ID == Resources.GimYearTraitID && SelectedSchoolType == SchoolType.Gimnazjum))
            {
                if (SchoolYearTraitSelection == null)
                    SchoolYearTraitSelection = selection;
                if (SchoolYearTraitSelection != null &&
                    !(SchoolYearTraitSelection.SelectedTrait.ID == Resources.SchoolYearTraitID &&
                    selection.SelectedTrait.ID == Resources.GimYearTraitID))
                    SchoolYearTraitSelection = selection;
            }
            else if (SchoolYearTraitSelection == selection)
            {
                SchoolYearTraitSelection = null;
            }

            // A school name or code column becomes the school source, and the last one mapped
            // wins.
            if (selection.SelectedTrait.ID == Resources.SchoolNameTraitID ||
                selection.SelectedTrait.ID == Resources.SchoolCodeTraitID)
            {
                SchoolTraitSelection = selection;
            }
            else if (SchoolTraitSelection == selection)
            {
                SchoolTraitSelection = null;
            }

            // Mapping a school type column forces SchoolType.Gimnazjum. Unmapping it drops back to the
            // SchoolType.Unknown placeholder.
            if (selection.SelectedTrait.ID == Resources.ClassTypeTrait_ClassTypeTrait_Typ_szkoły ||
                selection.SelectedTrait.ID == Resources.ClassTypeTrait_ClassTypeTrait_Typ_szkołyID)
            {
                SchoolTypeTraitSelection = selection;
                SelectedSchoolType = SchoolType.Gimnazjum;
            }
            else if (SchoolTypeTraitSelection == selection)
            {
                SchoolTypeTraitSelection = null;
                SelectedSchoolType = SchoolType.Unknown;
            }

            // Runs after any school type change above. ChangeImportEnabled comes last because the
            // role setters changed the ImportingMultiple flags without re-evaluating it.
            ChangeAvailableSchoolYears();
            ChangeImportEnabled();
        }

        /// <summary>
        /// Keeps one column per trait, as TraitUtils.LogicalTraitComparer judges equality, by
        /// resetting every other column holding it to NothingTrait. The sentinel is exempt, so any
        /// number of columns can be ignored. Resetting another column re-enters the handler, which
        /// stops here because the sentinel returns early.
        /// </summary>
        private void RemoveMappingDuplicates(TraitSelection ts)
        {
            if (ts.SelectedTrait == null || ts.SelectedTrait.ID == Resources.NothingTraitID)
                return;

            foreach (var kv in ImportConfiguration.ColumnMapping)
            {
                var selection = kv.Value;
                if (selection == ts)
                    continue;
                if (selection.SelectedTrait == null)
                    continue;
                if (TraitUtils.LogicalTraitComparer.Compare(ts.SelectedTrait, selection.SelectedTrait) == 0)
                    selection.SelectedTrait = NothingTrait;
            }
        }

        private IImportReader GetReader()
        {
            var extension = Path.GetExtension(ImportConfiguration.Filename).ToLowerInvariant();
            // The extension, with its leading dot and in lower case, is the locator key, e.g. ".xlsx".
            var reader = ServiceLocator.Current.GetInstance<IImportReader>(extension);
            // The reader is pointed at the currently configured file on each call, after it is
            // resolved.
            reader.Filename = ImportConfiguration.Filename;
            return reader;
        }

        /// <summary>
        /// A sheet-based reader with no sheet chosen gives no preview and a count of 0. Otherwise
        /// the chosen table, or a null DataSet for readers without sheets, is loaded, and its rows
        /// are counted as students.
        /// </summary>
        private void UpdatePreviewData()
        {
            var reader = GetReader();

            if (reader.UsesDatasets() && ImportConfiguration.DataSet == null)
            {
                PreviewDataSet = null;
                ImportedStudentCount = 0;
            }
            else
            {
                PreviewDataSet = reader.AsDataTable(ImportConfiguration.DataSet);
                ImportedStudentCount = PreviewDataSet.Rows.Count;
            }

            ResetImportDestinationSelections();
        }

        /// <summary>
        /// The class resets to "A". The year takes the only real year when the list is the
        /// placeholder plus one year, and the placeholder otherwise. Example: {0, 2016} gives 2016,
        /// and {0, 2016, 2015} gives 0.
        /// </summary>
        private void ResetImportDestinationSelections()
        {
            SelectedClass = AvailableClasses[0].Value;
            if (AvailableSchoolYears.Count == 1 || AvailableSchoolYears.Count > 2)
            {
                SelectedSchoolYear = AvailableSchoolYears[0].Value;
            }
            else
            {
                SelectedSchoolYear = AvailableSchoolYears[1].Value;
            }
        }

        /// <summary>
        /// Either check can ask the user to confirm; declining returns without changing any state.
        /// </summary>
        private void OnImport()
        {
            if (!SelectedSchoolYearMatchesFileName())
                return;

            if (!MatImportAndMmarSelected())
                return;

            PerformImport();
        }

        /// <summary>
        /// Sprawdza czy są jakieś informacje o roczniku w nazwie pliku lub w arkuszu i jeżeli są próbuje dopasować
        /// z tym co użytkownik wybrał. Informuje o nieścisłości w wyborze jeżeli znajdzie problem
        /// </summary>
        private bool SelectedSchoolYearMatchesFileName()
        {
            // The year comes from a column, so there is no single year to compare against.
            if (ImportingMultipleSchoolYears)
            {
                return true;
            }

            // Every year known for the selected type across all model providers, as strings,
            // newest first, so a newer year is tried first when matching names.
            var schoolYears =
                ServiceLocator.Current.GetAllInstances<IModelProvider>()
                    .SelectMany(mp => mp.SchoolTypeYears)
                    .Where(sy => sy.Item1 == SelectedSchoolType)
                    .Distinct()
                    .OrderByDescending(y => y.Item2)
                    .Select(y => y.Item2.ToString(CultureInfo.InvariantCulture)).ToList();
            var schoolYearIndicationSource = "";
            // The sheet name is checked before the file name, using a plain substring match.
            // Example: with years ["2016", "2015"], a sheet named "results 2016" indicates 2016,
            // and if 2015 is selected the user is asked to confirm.
            var schoolYearIndicationValue = ImportConfiguration.DataSet == null
                                ? null
                                : schoolYears.FirstOrDefault(ImportConfiguration.DataSet.Contains);
            if (schoolYearIndicationValue == null)
            {
                schoolYearIndicationValue = schoolYears.FirstOrDefault(ImportConfiguration.Filename.Contains);
                schoolYearIndicationSource = Resources.FileNameImplication;
            }
            else
            {
                schoolYearIndicationSource = Resources.DataSetImplication;
            }
            if (schoolYearIndicationValue != null)
            {
                // Proceeds when the names indicate no year, when they agree with the selection, or
                // when the user answers Yes.
                if (schoolYearIndicationValue != SelectedSchoolYear.ToString())
                    if (MessageBox.Show(
                        String.Format(Resources.CheckSchoolYearSelection, schoolYearIndicationSource,
                            schoolYearIndicationValue), Resources.WarningTitle,
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return false;
                    }
            }
            return true;
        }

        private bool MatImportAndMmarSelected()
        {
            // Fires only when some mapped trait ID contains "mat.score.mma-p" and none contains
            // "mat.score.mma-r". Answering No cancels the import.
            if (ImportConfiguration.ColumnMapping.Values.Any(cm => cm.SelectedTrait.ID.Contains("mat.score.mma-p")))
            {
                //importing MATpodanych
                if (!ImportConfiguration.ColumnMapping.Values.Any(cm => cm.SelectedTrait.ID.Contains("mat.score.mma-r")))
                {
                    //importing only MAT podanych
                    if (
                        MessageBox.Show(Resources.ImportViewModel_MatImportAndMmarNotSelected_NoMmarSelectedWarning,
                            Resources.WarningTitle,
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void PerformImport()
        {
            // A new source is created for each import, and CancelProgress cancels whichever is
            // newest. The continuation raises ImportFinished on the UI thread only when the import
            // ran to completion and the token is not canceled; a failed import shows its error
            // instead. The validation path in DoImport cancels before returning false for
            // that reason, and the ImporterException path posts its cancel to the UI scheduler.
            _cancellationTokenSource = new CancellationTokenSource();
            // The scheduler is captured on the calling thread, so this must run where a
            // synchronization context exists. The continuation and the UI work posted by DoImport
            // run there.
            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // Rozpoczynam nowy task w wątku w którym będę wczytywał dane
            Task.Factory.StartNew(() => DoImport(_cancellationTokenSource.Token, uiScheduler), _cancellationTokenSource.Token).
                ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        // GetBaseException unwraps the AggregateException to the innermost error
                        // for the message.
                        MessageBox.Show(t.Exception.GetBaseException().Message,
                            Resources.ImporterWindow_OpenImportFile_Błąd_importu, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (ImportFinished != null)
                        ImportFinished(this, null);
                }, _cancellationTokenSource.Token, TaskContinuationOptions.NotOnCanceled, uiScheduler);
        }

        /// <summary>
        /// Metoda delegowana w task, w niej wykonywana jest całość operacji importu w tym wczytywanie pliku
        /// </summary>
        /// <param name="token">token służący do kontrolowania rozwiązania taska</param>
        /// <param name="uiScheduler"></param>
        private bool DoImport(CancellationToken token, TaskScheduler uiScheduler)
        {
            var notSelectedTraitsKeys = new List<string>();
            try
            {
                // A maximum of 0 shows the bar as indeterminate until the importer reports a real
                // maximum.
                SetProgess(0, 0);
                // Snapshot of the dialog selections into the configuration the importer reads.
                // This runs on the worker thread.
                ImportConfiguration.ClassName = SelectedClass;
                ImportConfiguration.SchoolYear = SelectedSchoolYear;
                ImportConfiguration.SchoolName = NewSchoolName;
                ImportConfiguration.TargetSchool = SelectedSchool;
                ImportConfiguration.SchoolType = SelectedSchoolType;

                //usuwamy z mapowania te traity, które tak naprawdę NIE są wypełnione w pliku excela
                notSelectedTraitsKeys = ImportConfiguration.ColumnMapping.Where(kv => kv.Value.SelectedTrait != null &&
                    kv.Value.SelectedTrait.ID == NothingTrait.ID)
                   .Select(kv => kv.Key).ToList();
                // The ignored columns are set to null rather than removed, so their keys stay in
                // ColumnMapping and the finally block can restore them.
                foreach (var key in notSelectedTraitsKeys)
                {
                    ImportConfiguration.ColumnMapping[key].SelectedTrait = null;
                }

                //jeżeli importujemy szkołę gimnazjalną to musi być tak, ze mamy do wyboru albo wybór rocznika uczniów na podstawie symbolu klasy
                //albo rocznika uczniów z pliku z wynikami
                if (ImportConfiguration.SchoolType == SchoolType.Gimnazjum)
                {
                    var schoolYearTrait =
                        ImportConfiguration.ColumnMapping.Values.FirstOrDefault(
                            v => v.SelectedTrait != null && v.SelectedTrait.ID == "mat.gim_year");
                    // When a gim-year column is mapped and no school-year column exists, that
                    // column is remapped to the school-year trait. The finally block does not undo
                    // this, so the column keeps that mapping afterwards.
                    if (schoolYearTrait != null &&
                        ImportConfiguration.ColumnMapping.Values.All(
                            v => v.SelectedTrait == null || v.SelectedTrait.ID != "common.importer.school_year"))
                    {
                        schoolYearTrait.SelectedTrait =
                            AvailableTraits.First(t => t.ID == "common.importer.school_year") as IStaticTrait;
                    }
                }

                if (ImportConfiguration.SchoolType == SchoolType.Gimnazjum)
                {
                    var combinedPartTraitIds = new[] { "gim.score.gmp@raw", "gim.score.gmp@percent", "gim.score.gh@raw", "gim.score.gh@percent" };
                    var splitPartTraitIds = new[] { "gim.score.gm-p@raw", "gim.score.gm-p@percent", "gim.score.gm-m@raw", "gim.score.gm-m@percent",
                                                    "gim.score.gh-h@raw", "gim.score.gh-h@percent", "gim.score.gh-p@raw", "gim.score.gh-p@percent"};
                    var schoolYearTraits = new[] { "common.importer.school_year" };
                    var selectedTraits =
                        ImportConfiguration.ColumnMapping.Values.Where(v => v.SelectedTrait != null)
                            .Select(v => v.SelectedTrait.ID).ToList();
                    // The check runs after the remap above, so a remapped gim-year column counts
                    // as a year source. Example: mapping "gim.score.gmp@raw" together with
                    // "gim.score.gm-p@raw" and no school-year column shows the message and aborts.
                    var combinedPartsMapped = combinedPartTraitIds.Any(selectedTraits.Contains);
                    var splitPartsMapped = splitPartTraitIds.Any(selectedTraits.Contains);
                    var yearFromTraits = schoolYearTraits.Any(selectedTraits.Contains);
                    if (combinedPartsMapped && (splitPartsMapped && !yearFromTraits))
                    {
                        // The message is posted to the UI scheduler and not awaited, because the
                        // worker thread cannot show UI itself.
                        Task.Factory.StartNew(() => MessageBox.Show(Resources.ImportViewModel_DoImport_czastkowe_arkusze,
                            Resources.ImporterWindow_OpenImportFile_Błąd_importu, MessageBoxButton.OK, MessageBoxImage.Exclamation),
                            CancellationToken.None, TaskCreationOptions.None, uiScheduler);
                        _cancellationTokenSource.Cancel();
                        return false;
                    }
                }

                // The importer reports progress through SetProgess and receives the same token and
                // scheduler, so CancelProgress and UI-bound work reach it.
                var importer = new Models.Importer
                {
                    ImportConfiguration = ImportConfiguration,
                    Project = Project,
                    CancellationToken = token,
                    ProgessMonitor = SetProgess,
                    UIScheduler = uiScheduler
                };

                try
                {
                    var reader = GetReader();

                    importer.Import(reader);
                    return true;
                }
                catch (ImporterException ie)
                {
                    Task.Factory.StartNew(() =>
                    {
                        if (ImporterAction != null)
                            ImporterAction.ErrorMessageAction(ie);
                        _cancellationTokenSource.Cancel();
                    }, CancellationToken.None, TaskCreationOptions.None, uiScheduler);
                    return false;
                }
            }
            finally
            {
                // Puts the left-out columns back and hides the bar on every exit, including the
                // early validation return and exceptions.
                foreach (var key in notSelectedTraitsKeys)
                {
                    ImportConfiguration.ColumnMapping[key].SelectedTrait = NothingTrait;
                }
                EndProgress();
            }
        }

        /// <summary>
        /// Uaktualnia pasek progresu operacji
        /// </summary>
        private void SetProgess(int progress, int? max)
        {
            //ustawiamy widoczność
            if (!ProgressVisible)
            {
                ProgressVisible = true;
            }
            if (max.HasValue)
            {
                //uaktualnienie maksimum progresu
                if (max.Value == 0)
                {
                    ProgressIndeterminate = true;
                }
                else
                {
                    ProgressIndeterminate = false;
                    ProgressMaximum = max.Value;
                }
            }
            //uaktualnienie postępu
            ProgressValue = progress;
        }

        /// <summary>
        /// Hiding the bar also re-enables the configuration controls through ConfigurationEnabled.
        /// </summary>
        private void EndProgress()
        {
            ProgressVisible = false;
        }

        /// <summary>
        /// Cancels the token handed to the worker task, the importer and the continuation. A
        /// canceled continuation does not raise ImportFinished.
        /// </summary>
        public void CancelProgress()
        {
            _cancellationTokenSource.Cancel();
        }
    }
}
