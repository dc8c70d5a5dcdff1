/*
 * Turns rows read from an import source into schools, school years, classes and students, and
 * merges them into an existing project. Import builds a fresh temporary project row by row through
 * the AddOne chain (project, school, year, class, student). Each level finds or creates its
 * container from the configuration or from mapped columns. Merge then runs twice: a dry run that
 * asks the user about overlapping school years and prunes them, and a real run that moves the data
 * into the destination. The _pull flags set while building the temporary project steer both row
 * placement and Merge, so ImportToCleanProject must run first on the same instance. Prompt answers
 * are kept in fields so the later class-level check can reuse them instead of asking again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Importer.Properties;
using Microsoft.Practices.ServiceLocation;
using MessageBox = System.Windows.MessageBox;
using System.IO.Compression;
using LORVAVEX.Common;
using LORVAVEX.Modules.Importer.Readers;

namespace LORVAVEX.Modules.Importer.Models
{
    public class Importer {
        /// <summary>
        /// Turned off when the user accepts one over-maximum score in AddOne(Class...), which skips
        /// the check for every later row. Nothing in this class turns it back on, so it carries
        /// over to later imports on the same instance.
        /// </summary>
        private bool _shouldCheckMaxScoreExceeded = true;

        private const StringComparison IgnoreCase = StringComparison.InvariantCultureIgnoreCase;

        /// <summary>
        /// Classes match when their symbols are equal ignoring case, so class 'b' in the source
        /// merges into 'B' in the destination.
        /// </summary>
        private static readonly Comparer<Class> ClassCmp = new Comparer<Class>((a, b) => char.ToUpperInvariant(a.Symbol) == char.ToUpperInvariant(b.Symbol));
        private static readonly Comparer<string> ColumnNameCmp = new Comparer<string>((a, b) => string.Equals(a, b, IgnoreCase));

        /// <summary>
        /// Two null codes or names would compare equal, but Merge applies these only when the
        /// source school has a non-null value.
        /// </summary>
        private static readonly Comparer<School> SchoolCmpByCode = new Comparer<School>((a, b) =>  string.Equals(a.Code, b.Code, IgnoreCase));
        private static readonly Comparer<School> SchoolCmpByName = new Comparer<School>((a, b) => string.Equals(a.Name, b.Name, IgnoreCase));

        /// <summary>
        /// School years are treated as the same year when their EndYear values are equal, whatever
        /// their other contents.
        /// </summary>
        private static readonly Comparer<SchoolYear> YearCmp = new Comparer<SchoolYear>((a, b) => a.EndYear == b.EndYear);
        /// <summary>
        /// Set by ImportToCleanProject from the mapped traits. When true, the school, class or year
        /// of each row is read from its cells instead of ImportConfiguration. Merge also reads
        /// _pullSchoolFromGrid.
        /// </summary>
        private bool _pullSchoolFromGrid;
        private bool _pullClassFromGrid;
        private bool _pullYearFromGrid;
        /// <summary>
        /// Set to true once HandleMessageBoxResult has recorded an answer, so Merge(SchoolYear...)
        /// reuses it instead of asking again. It is cleared at the start of each dry-run school
        /// merge and at the end of each real one.
        /// </summary>
        private bool _handledReduntandDataMessageBox = false;
        /// <summary>
        /// Holds the last prompt answer: true for Yes, false for No, and null for Cancel or when no
        /// prompt has been shown.
        /// </summary>
        private bool? _redundantSchoolYearDataMessageBoxResult = null;

        /// <summary>
        /// Maps raw score trait IDs to exam IDs. Only traits listed here get the maximum-score
        /// check in AddOne(Class...), which looks the exam up in _examIdsToExamMappings by the
        /// mapped ID.
        /// </summary>
        private static readonly IDictionary<string, string> TraitsToExamIdsMappings = 
            new Dictionary<string, string>
                {
                    { "sp.score@raw", "sp" },
                    { "gim.score.gh@raw", "gh" },
                    { "gim.score.gmp@raw", "gmp" },
                    { "gim.score.gh-h@raw", "gh-h" },
                    { "gim.score.gh-p@raw", "gh-p" },
                    { "gim.score.gm-p@raw", "gm-p" },
                    { "gim.score.gm-m@raw", "gm-m" },
                    { "mat.score.mma-p@raw", "mma-p" },
                    { "mat.score.mma-r@raw", "mma-r" },
                    { "obut.score.obut.pol@raw", "obutpol" },
                    { "obut.score.obut.mat@raw", "obutmat"}
                };

        /// <summary>
        /// Filled by BuildAvailableExamsDictionary, which AddOne(Class...) calls the first time it
        /// reads a checked score while this is null. It is not rebuilt afterwards unless the public
        /// method is called again.
        /// </summary>
        private Dictionary<string, IExam> _examIdsToExamMappings;
        public ImportConfiguration ImportConfiguration { get; set; }
        /// <summary>
        /// Serves as the merge destination. NewSchoolName and NewSchoolCode also check its schools
        /// to keep names unique.
        /// </summary>
        public Project Project { get; set; }

        public CancellationToken CancellationToken { get; set; }
        /// <summary>
        /// When set, the real merge and the sort run as a task on this scheduler and Import blocks
        /// until the task ends. Task.Wait then wraps any exception in an AggregateException.
        /// </summary>
        public TaskScheduler UIScheduler { get; set; }

        /// <summary>
        /// Called as (0, total) before rows are read, then as (n, null) after each non-empty row,
        /// and once as (0, 0) after the temporary project is built.
        /// </summary>
        public Action<int, int?> ProgessMonitor { get; set; }

        /// <summary>
        /// Runs the whole import. It builds the temporary project, then dry-runs the merge so that
        /// prompts and pruning happen before anything is moved, then performs the real merge.
        /// Cancellation is checked between these stages. Data-changed events are suppressed
        /// throughout and a single OnDataChanged is raised at the end; that call is skipped when
        /// any stage throws.
        /// </summary>
        public void Import(IImportReader data)
        {
            // Saves the previous suppression flag so the finally block restores it instead of
            // forcing it off, which leaves an outer suppression intact.
            var prevSurpress = ModelEvents.SurpressDataChanged;
            ModelEvents.SurpressDataChanged = true;
            try
            {
                var tempProject = ImportToCleanProject(data);

                CancellationToken.ThrowIfCancellationRequested();
                if (ProgessMonitor != null)
                    ProgessMonitor(0, 0);

                // The dry run adds nothing to the destination. It may still show prompts, remove
                // overlapping years from the source or destination school, or throw to abort.
                Merge(tempProject, Project, dryRun: true);

                CancellationToken.ThrowIfCancellationRequested();
                if (UIScheduler != null)
                    Task.Factory.StartNew(() =>
                        {
                            // Project.Sort runs inside the same task, so the sorted result is in
                            // place before Wait returns.
                            Merge(tempProject, Project, dryRun: false);
                            Project.Sort();
                        }, CancellationToken, TaskCreationOptions.None, UIScheduler)
                        .Wait();
                else
                {
                    Merge(tempProject, Project, dryRun: false);
                    Project.Sort();
                }
            }
            finally
            {
                ModelEvents.SurpressDataChanged = prevSurpress;
            }
            ModelEvents.OnDataChanged(Project);
        }

        /// <summary>
        /// Validates the configuration for every value that is not read from rows, then fills a
        /// detached Project(null) with one student per non-empty row and sorts it. Along the way it
        /// sets the three _pull flags that Merge and the AddOne chain read later.
        /// </summary>
        public Project ImportToCleanProject(IImportReader data) {
            var traits = GetImportedTraits(includeImporterTraits: true).ToList();

            var project = new Project(null);

            // The school is read from rows when either its name column or its code column is
            // mapped. In that case the configured school name and code are not required.
            _pullSchoolFromGrid = traits.Contains(ImporterTraits.SchoolName) 
                || traits.Contains(ImporterTraits.SchoolCode);

            _pullYearFromGrid = traits.Contains(ImporterTraits.SchoolYear);
            // Class symbols come from rows when a class symbol column or the student code trait is
            // mapped, because AddOne(SchoolYear...) takes the first character of either value.
            _pullClassFromGrid = traits.Contains(ImporterTraits.ClassSymbol) ||
                                 traits.Any(
                                     t =>
                                     t.ID ==
                                     Properties.Resources.StudentCodeTraitID);

            // With no school column mapped, a configured name or code is required, and either one
            // is enough.
            if (!_pullSchoolFromGrid && ImportConfiguration.SchoolName == null && ImportConfiguration.SchoolCode == null)
            {
                throw new ImporterException("School name or code not specified", "School name or code not specified");
            }

            if (!_pullYearFromGrid)
            {
                // For example, 0 or 20151 fails this check and 2016 passes.
                if (ImportConfiguration.SchoolYear < 1970 || ImportConfiguration.SchoolYear > 9999)
                {
                    throw new ImporterException("School year not specified or invalid", "School year not specified or invalid");
                }
            }

            if (!_pullClassFromGrid)
            {
                // Only a single uppercase Latin letter passes: "B" is accepted, while "b", "1B" or
                // "" throw. This guarantees Convert.ToChar in AddOne(SchoolYear...) gets a
                // one-character string.
                if (ImportConfiguration.ClassName == null || 
                    ImportConfiguration.ClassName.Length != 1 ||
                    ImportConfiguration.ClassName[0] < 'A' ||
                    ImportConfiguration.ClassName[0] > 'Z')
                {
                    throw new ImporterException("Class symbol not specified or invalid", "Class symbol not specified or invalid");
                }
            }

            AddAll(data, project);

            // Sorts the temporary project before the dry run iterates it.
            project.Sort();
            return project;
        }

        /// <summary>
        /// Collects every registered IExam from the service locator into a dictionary keyed by exam
        /// ID, skipping null instances. Dictionary.Add throws ArgumentException if two exams share
        /// an ID. Each call replaces the previous dictionary.
        /// </summary>
        public void BuildAvailableExamsDictionary()
        {
            var availableExams = ServiceLocator.Current.GetAllInstances<IExam>();
            _examIdsToExamMappings = new Dictionary<string, IExam>();

            // When there is nothing to collect, the dictionary stays empty, so lookups find no
            // exam and no maximum-score check applies.
            if (availableExams == null) return;

            foreach (var exam in availableExams)
            {
                if (exam == null) continue;
                _examIdsToExamMappings.Add(exam.ID, exam);
            }
        }

        /// <summary>
        /// Lazily yields the trait selected for each mapped column, dropping unset and
        /// 'common.nothing' selections. With includeImporterTraits false it also drops
        /// 'common.importer' traits, leaving only traits stored on classes and students. A trait
        /// mapped by two columns appears twice.
        /// </summary>
        IEnumerable<IStaticTrait> GetImportedTraits(bool includeImporterTraits) {
            IEnumerable<IStaticTrait> xform = ImportConfiguration.ColumnMapping.Values
                .Select(x => x.SelectedTrait)
                .Where(x => !isNullOrNothingTrait(x));

            if (!includeImporterTraits) {
                xform = xform.Where(x => !isImporterTrait(x));
            }

            return xform;
        }

        /// <summary>
        /// Gives the source school a name unique within Project, or a unique code when it has no
        /// name, so it no longer pairs with the destination school by that value. When both are
        /// null, nothing changes.
        /// </summary>
        private void NewSchoolNameOrCode(School school)
        {
            if (school.Name != null)
            {
                school.Name = NewSchoolName(school.Name);
            }
            else if (school.Code != null)
            {
                school.Code = NewSchoolCode(school.Code);
            }
        }

        /// <summary>
        /// Appends " 2", " 3" and so on until no school in Project has the name, compared
        /// case-insensitively. For example, "SP1" becomes "SP1 2" when "SP1" exists, and "SP1 3"
        /// when that is taken too. A null base falls back to the default name, and the numbered
        /// variants are built from that default.
        /// </summary>
        private string NewSchoolName(string baseName)
        {
            string name = baseName ?? "Nowa szkoła";
            if (Project == null) { return name; }

            int i = 2;
            // Project is the destination project, so uniqueness is checked against schools already
            // there, not against the temporary project.
            while (Project.Schools.Any(school=> string.Equals(school.Name, name, IgnoreCase)))
            {
                name = (baseName ?? "Nowa szkoła") + " " + i++;
            }

            return name;
        }

        /// <summary>
        /// Applies the same numbering to Code: "X" becomes "X 2", then "X 3", while those codes are
        /// taken in Project.
        /// </summary>
        private string NewSchoolCode(string baseCode)
        {
            string code = baseCode ?? "Nowa szkoła";
            if (Project == null) { return code; }

            int i = 2;
            while (Project.Schools.Any(school => string.Equals(school.Code, code, IgnoreCase)))
            {
                code = baseCode + " " + i++;
            }

            return code;
        }

        /// <summary>
        /// Returns, as strings in source order, the end years that both schools contain. For
        /// example, source years ending 2015 and 2016 with destination years ending 2016 and 2017
        /// give ["2016"]. Callers compare these strings with EndYear.ToString().
        /// </summary>
        private List<string> GetDoubleYearsForSchool(School sourceSchool, School destinationSchool)
        {
            return
                sourceSchool.SchoolYears.Where(
                    schoolYear => destinationSchool.SchoolYears.Any(y => y.EndYear == schoolYear.EndYear))
                    .Select(schoolYear => schoolYear.EndYear.ToString())
                    .ToList();
        }

        /// <summary>
        /// Merges sourceProject into destinationProject.
        /// * if destination already has school where name, code, or type matches, 'sourceSchool' will be
        ///   merged into it, using a precise algorithm to ensure correct handling of homonymous schools (different types, same names)
        ///
        /// * if destination does not have the name, code, or type, the 'sourceSchool' will be moved into it as is
        /// </summary>
        public void Merge(Project sourceProject, Project destinationProject, bool dryRun = false)
        {
            // With a fixed target school and no school columns, the temporary project holds the
            // single school built by AddOne(Project...). That school is merged straight into the
            // target without name or code matching. First expects at least one school in the
            // source project.
            if(!this._pullSchoolFromGrid && this.ImportConfiguration.TargetSchool != null)
            {
                var sourceSchool = sourceProject.Schools.First();
                var destinationSchool = this.ImportConfiguration.TargetSchool;
                
                try
                {
                    Merge(sourceSchool, destinationSchool, dryRun);
                }
                catch (ImporterReduntandSourceSchoolYearException exception)
                {
                    // The user chose to keep the destination's overlapping years, so the dry run
                    // removes those years from the source school on the UI thread and the real run
                    // skips them. Walking backwards keeps indexes valid while RemoveAt shifts
                    // later items.
                    if (dryRun)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                for (int i = sourceSchool.SchoolYears.Count - 1; i >= 0; i--)
                                {
                                    if (exception.SchoolYears.Contains(
                                        sourceSchool.SchoolYears[i].EndYear.ToString()))
                                    {
                                        sourceSchool.SchoolYears.RemoveAt(i);
                                    }
                                }
                                
                            }));
                    }
                }

                return;
            }

            foreach (var sourceSchool in sourceProject.Schools) {
                string name = sourceSchool.Name;
                string code = sourceSchool.Code;
                var sourceType = sourceSchool.Type;

                School destinationSchool = null;
                School matchingCode = null;

                // Name and code matches stay null when the source school lacks that value, so a
                // missing value never counts as a match.
                var matchingName = name == null ? null : destinationProject.Schools.Where(s => SchoolCmpByName.Compare(s, sourceSchool));
                var matchingCode1 = code == null ? null : destinationProject.Schools.Where(s => SchoolCmpByCode.Compare(s, sourceSchool));
                // Any destination school of the same type counts here, even one with a different
                // name and code.
                var matchingType = destinationProject.Schools.FirstOrDefault(s => s.Type == sourceType);

                if (matchingName != null) {
                    // A single name match is taken whatever its type. With several matches, the
                    // one of the source type wins, or null if there is none; SingleOrDefault
                    // throws if two of that type share the name.
                    destinationSchool = matchingName.Count() == 1
                        ? matchingName.FirstOrDefault()
                        : matchingName.SingleOrDefault(s => s.Type == sourceType);
                }

                if (matchingCode1 != null) {
                    matchingCode = matchingCode1.Count() == 1
                        ? matchingCode1.FirstOrDefault()
                        : matchingCode1.SingleOrDefault(s => s.Type == sourceType);
                }

                // When at most one of the three candidates is found, the school is added as a new
                // school. For example, if no school has the name or code but one has the same
                // type, only matchingType is set and the source school is added whole.
                if ((destinationSchool == null && matchingCode == null && matchingType == null) ||
                    (destinationSchool != null && matchingCode == null && matchingType == null) ||
                    (destinationSchool == null && matchingCode != null && matchingType == null) ||
                    (destinationSchool == null && matchingCode == null && matchingType != null))
                    {
                        // no school with given code or name, or existing don't have a code set so we cannot
                        // reliably merge, the solution is to import the sourceSchool in its entirety
                        if (!dryRun) {
                            destinationProject.Schools.Add(sourceSchool);
                            sourceSchool.Project = destinationProject;
                        }

                        continue;
                    }

                // Merges when the name match stands alone because the source has no code, when the
                // code match stands alone because the source has no name, or when name and code
                // point at the same school. Example: a name matching A and a code matching B
                // throws below. So does a name matching A with a code that matches nothing while
                // another school shares the type, because A differs from the null code match.
                if ((destinationSchool != null && code == null) || 
                    (matchingCode != null && name == null) || 
                    destinationSchool == matchingCode)
                {
                    try
                    {   //attempt merging
                        Merge(sourceSchool, destinationSchool ?? matchingCode, dryRun);
                    }
                    catch (ImporterReduntandSourceSchoolYearException exception)
                    {
                        // Unlike the target-school branch, this removal also runs during the real
                        // merge. It drops the source years the user chose not to import.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                for (int i = sourceSchool.SchoolYears.Count - 1; i >= 0; i--)
                                {
                                    if (exception.SchoolYears.Contains(
                                        sourceSchool.SchoolYears[i].EndYear.ToString()))
                                    {
                                        sourceSchool.SchoolYears.RemoveAt(i);
                                    }
                                }

                            }));
                    }
                }
                else {
                    // it is impossible to be sure which schools should be treated as identical in such a situation:
                    // they may not belong in the same project at all, or their codes may be wrongly placed
                    throw new ImporterException(ImporterException.SchoolNamesAndSchoolCodesMustBeUnique, "");
                }
            }
        }

        /// <summary>
        /// Merges one school into another. In the dry run it first asks about end years present in
        /// both schools. Then, in either run, each source year is merged into the destination year
        /// with the same end year, or moved over whole in the real run only. Exceptions from the
        /// class-level check decide whether the destination year is dropped or the source school is
        /// renamed.
        /// </summary>
        void Merge(School sourceSchool, School destinationSchool, bool dryRun)
        {
            if (dryRun) {
                // Cleared so the class-level check in Merge(SchoolYear...) asks afresh unless this
                // school's prompt answers it first.
                _handledReduntandDataMessageBox = false;
                var listOfRedundantYears = GetDoubleYearsForSchool(sourceSchool, destinationSchool);
                if (listOfRedundantYears.Count > 0)
                {
                    var schoolIdentificationString = destinationSchool.Name ?? destinationSchool.Code;
                    var alertMessage = String.Format(LORVAVEX.Common.Properties.Resources.ImporterMergeRedundantSchoolYearsAlertInfo,
                                                     schoolIdentificationString,
                                                     Environment.NewLine);

                    alertMessage = listOfRedundantYears.Aggregate(alertMessage,
                                                                  (current, year) => current + (year + Environment.NewLine));

                    alertMessage += LORVAVEX.Common.Properties.Resources.ImporterMergeRedundantSchoolYearsConfirm;

                    // Yes means replace: the overlapping destination years are removed so the
                    // source years are later added whole. No throws so that the caller removes
                    // those years from the source. Cancel aborts the import.
                    _redundantSchoolYearDataMessageBoxResult = HandleMessageBoxResult(ShowAlertMessageBox(alertMessage));

                    if (_redundantSchoolYearDataMessageBoxResult == false)
                    {
                        throw new ImporterReduntandSourceSchoolYearException(listOfRedundantYears);
                    }
                    if (_redundantSchoolYearDataMessageBoxResult == true)
                    {
                        // Runs on the UI thread through the dispatcher. Iterating backwards keeps
                        // indexes valid while RemoveAt shifts later items.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                for (int i = destinationSchool.SchoolYears.Count -1; i >= 0; i--)
                                {
                                    if (listOfRedundantYears.Contains(
                                        destinationSchool.SchoolYears[i].EndYear.ToString()))
                                    {
                                        destinationSchool.SchoolYears.RemoveAt(i);
                                    }
                                }
                            }));
                    }

                    if (!_redundantSchoolYearDataMessageBoxResult.HasValue)
                    {
                        throw new ImporterException(LORVAVEX.Common.Properties.Resources.Importer_Merge_Import_przerwany_na_żądanie, "");
                    }
                }
            }

            // After a Yes above, the removed destination years no longer match, so the
            // corresponding source years fall through and are added in the real run.
            foreach (var sourceSchoolYear in sourceSchool.SchoolYears)
            {
                var matchedYear = destinationSchool.SchoolYears.FirstOrDefault(y => YearCmp.Compare(y, sourceSchoolYear));

                if (matchedYear != null)
                {
                    try
                    {
                        Merge(sourceSchoolYear, matchedYear, dryRun);
                    }
                    catch (ImporterReduntandDestinationSchoolYearException)
                    {
                        Application.Current.Dispatcher.Invoke(
                            new Action(() => destinationSchool.SchoolYears.Remove(matchedYear)));
                    }
                    catch (ImporterReduntandSourceSchoolYearException)
                    {
                        // The class-level check answered No. The source school is renamed, or
                        // recoded when it has no name, through NewSchoolNameOrCode and is pointed
                        // at Project.
                        NewSchoolNameOrCode(sourceSchool);
                        sourceSchool.Project = Project;
                    }
                    continue;
                }

                if (!dryRun)
                {
                    destinationSchool.SchoolYears.Add(sourceSchoolYear);
                    sourceSchoolYear.School = destinationSchool;
                }
            }

            if (!dryRun)
            {
                // Cleared so that a later school or import starts without a recorded answer.
                _handledReduntandDataMessageBox = false;
            }
        }

        /// <summary>
        /// Shows a modal Yes/No/Cancel box on the calling thread and returns the button pressed.
        /// </summary>
        MessageBoxResult ShowAlertMessageBox(string msg)
        {
            var caption = LORVAVEX.Common.Properties.Resources.ImporterShowAlertMessageBoxTitle;

            return MessageBox.Show(msg, caption, MessageBoxButton.YesNoCancel);
        }

        /// <summary>
        /// Records that an answer exists, then maps Cancel to null, Yes to true and any other
        /// result to false.
        /// </summary>
        private bool? HandleMessageBoxResult(MessageBoxResult result)
        {
            _handledReduntandDataMessageBox = true;
            if (result == MessageBoxResult.Cancel)
            {
                return null;
            }

            return result == MessageBoxResult.Yes;
        }

        bool? HandleRedundantDataMessageBox(string msg)
        {
            return HandleMessageBoxResult(ShowAlertMessageBox(msg));
        }

        /// <summary>
        /// For each source class, finds the destination class with the same symbol. A matched pair
        /// is checked for an identification trait; in the real run their traits are combined,
        /// students are paired by code or 'common.lp', and unpaired incoming students are moved in.
        /// A class with no match is moved over whole in the real run.
        /// </summary>
        void Merge(SchoolYear sourceSchoolYear, SchoolYear destinationSchoolYear, bool dryRun)
        {
            foreach (var sourceClass in sourceSchoolYear.Classes)
            {
                var matchedClass = destinationSchoolYear.Classes.FirstOrDefault(c => ClassCmp.Compare(c, sourceClass));

                if (matchedClass != null)
                {
                    // Either 'common.student_code' or 'common.lp' counts as an identification
                    // trait.
                    bool foundStudentCodeTrait = sourceClass.Traits.Any(t => t.ID == "common.student_code" || t.ID == "common.lp");
                    bool matchedFoundStudentCodeTrait = matchedClass.Traits.Any(t => t.ID == "common.student_code" || t.ID == "common.lp");

                    // check if either class has the trait mapping for 'student identification number' so that we can safely move student between classes
                    // if either class has no mapping we cannot recognize who is who after such operation

                    if (!foundStudentCodeTrait || !matchedFoundStudentCodeTrait)
                    {
                        string alertMessage = LORVAVEX.Modules.Importer.Properties.Resources.Importer_Merge_Próbujesz_doimportować_dane_do_istniejącej_szkoły1
                            + (destinationSchoolYear.School.Name ?? destinationSchoolYear.School.Code) + Environment.NewLine
                            + LORVAVEX.Modules.Importer.Properties.Resources.Importer_Merge_Próbujesz_doimportować_dane_do_istniejącej_szkoły2;

                        alertMessage += Environment.NewLine;
                        alertMessage += LORVAVEX.Common.Properties.Resources.ImporterMergeRedundantSchoolYearsConfirm;

                        // Reuses the school-level answer when one was recorded, so a user who
                        // already decided about overlapping years is not asked again. This check
                        // runs in the dry run as well as the real run.
                        bool? result = !_handledReduntandDataMessageBox
                                           ? HandleRedundantDataMessageBox(alertMessage)
                                           : _redundantSchoolYearDataMessageBoxResult;

                        if (!result.HasValue)
                        {
                            throw new ImporterException(alertMessage, "");
                        }

                        // Both true and false become exceptions handled by Merge(School...): Yes
                        // drops the destination year and No renames the source school.
                        if (result == true)
                        {
                            throw new ImporterReduntandDestinationSchoolYearException("", "");
                        }
                        if (result == false)
                        {
                            throw new ImporterReduntandSourceSchoolYearException(null);

                        }
                    }

                    if (!dryRun)
                    {
                        // przypisanie nie podmienionych wartości cech
                        var traitsToSet =
                            matchedClass.Traits.Union(sourceClass.Traits)
                                        .Distinct();

                        // The destination class keeps its traits and gains the source's. SetTraits
                        // is called with clear set to true on the combined list.
                        matchedClass.SetTraits(traitsToSet, true);

                        // A separate list lets students be removed as they are paired, leaving
                        // only unpaired incoming students to move at the end, without altering
                        // sourceClass.Students during the loop.
                        var studentsXForm = new List<Student>(sourceClass.Students);

                        // destinationStudent is matched to an incoming student by student code, or by
                        // 'common.lp' when it has no code. SingleOrDefault throws if two incoming
                        // students share the value.
                        foreach (var destinationStudent in matchedClass.Students)
                        {
                            var destinationStudentCodeVal = destinationStudent["common.student_code"];
                            var destinationStudentLpVal = destinationStudent["common.lp"];

                            string matchTrait = null;
                            string matchValue = null;

                            // Code takes precedence: a destination student with a code is matched
                            // only by code, even when it also has 'common.lp'.
                            if (destinationStudentCodeVal != null)
                            {
                                matchTrait = "common.student_code";
                                matchValue = destinationStudentCodeVal.ToString();
                            }
                            else if (destinationStudentLpVal != null)
                            {
                                matchTrait = "common.lp";
                                matchValue = destinationStudentLpVal.ToString();
                            }
                            else
                            { continue; }

                            var match =
                                studentsXForm.SingleOrDefault(
                                    s => (string)s[matchTrait] == matchValue);

                            if (match != null)
                            {
                                Merge(match, destinationStudent);
                                studentsXForm.Remove(match);
                            }
                        }

                        // The remaining incoming students have no counterpart in the destination
                        // class and are moved into it with ChangeClass.
                        foreach (var s in studentsXForm)
                        {
                            s.ChangeClass(matchedClass, true);
                        }
                    }
                }
                else if (!dryRun)
                {
                    // The unmatched class is re-parented whole, together with its students.
                    destinationSchoolYear.Classes.Add(sourceClass);
                    sourceClass.SchoolYear = destinationSchoolYear;
                }
            }
        }

        /// <summary>
        /// Copies the source student's value for each trait of its class onto the destination
        /// student. Null source values are skipped, so a blank incoming cell never erases an
        /// existing value: a null incoming score leaves a destination score of 12 unchanged.
        /// </summary>
        void Merge(Student sourceStudent, Student destinationStudent)
        {
            foreach (var t in sourceStudent.Class.Traits)
            {
                var v = sourceStudent[t];
                if (v != null) destinationStudent[t] = v;
            }
        }


        /// <summary>
        /// Reads the selected dataset fully into memory and feeds each non-empty row to
        /// AddOne(Project...), reporting progress and checking cancellation for each row.
        /// </summary>
        private void AddAll(IImportReader data, Project tempProject) {

            var selectedDataset = this.ImportConfiguration.DataSet;
            // Produces one entry per column, in column order, with null for unmapped columns, so
            // traits[i] lines up with the row's i-th value when the two are zipped.
            var traits = data.GetColumnNames(selectedDataset).Select(column => !ImportConfiguration.ColumnMapping.ContainsKey(column) ? null : ImportConfiguration.ColumnMapping[column].SelectedTrait).ToList();
            
            // zmiana sekwencyjnego DataReadera na obiekt DataTable wykonującego całościowy odczyt (tak samio robi XLSX) - odczyt do pamieci
            // wolimy operować na DataTable niż DataReaderze bo wtedy wszystkie potencjalne dane sekwencyjnie odczytane w Reader'ze
            // i tak beda zaladowane do pamieci podczas wykonywania WhereAny (a 'Linq' zaraz po tym rzuci NonExistedColumn)
            var dataTable = data.AsDataTable(selectedDataset);
            var dataTableRows = dataTable.Rows.Cast<DataRow>().Select(row => new List<object>(row.ItemArray));

            int totalRows = dataTable.Rows.Count;
            if(ProgessMonitor != null) ProgessMonitor(0, totalRows);

            // Counts non-empty rows starting from 1 and becomes the Row of any thrown
            // ImporterException. For example, a good row, a blank row, then a failing row give Row
            // 2, because the blank row is not counted.
            var addedStudentsCount = 1;

            try
            {
                foreach (List<object> values in dataTableRows)
                {
                    // detekcja pustej linijki CSV lub XLS (to może się zdarzyć także przy bardzo dużym forEach!) 
                    if (values.All(x => x == null || x.ToString().Length == 0))
                        continue;
                    // Cancellation is checked only on non-empty rows, and
                    // OperationCanceledException is not caught here.
                    CancellationToken.ThrowIfCancellationRequested();
                    AddOne(tempProject, traits, values);

                    if (ProgessMonitor != null) 
                        ProgessMonitor(addedStudentsCount, null);

                    addedStudentsCount += 1;
                }
            }
            catch (ImporterException ex)
            {
                // Adds the row number to the exception and rethrows it with its original stack.
                ex.Row = addedStudentsCount;
                throw;
            }
            catch (IOException)
            {
                // Read errors become an ImporterException carrying the row; other exception types
                // pass through unchanged.
                throw new ImporterException(Resources.Importer_AddAll_Problem_z_odczytem_pliku_, "") {
                    Row = addedStudentsCount
                };
            }
        }

        /// <summary>
        /// Creates one student in the class and sets each mapped, non-importer trait from its cell.
        /// Zip stops at the shorter of traits and values, so extra cells are ignored. Unparsable
        /// values become null, and raw scores above the exam maximum either stop the import or ask
        /// the user.
        /// </summary>
        private void AddOne(Class c, IEnumerable<IStaticTrait> traits, IEnumerable<object> values)
        {
            var student = new Student(c);

            foreach (var tv in traits.Zip(values, (t, v) => new TraitValue<IStaticTrait, object>(t, v))) {
                // Cells whose text is empty or whitespace are skipped, which leaves the trait
                // unset.
                if(!isNullOrNothingTrait(tv.Trait) && !isImporterTrait(tv.Trait) && !string.IsNullOrWhiteSpace(tv.Value.ToString())) {
                    try
                    {
                        // The value is trimmed before conversion. A FormatException stores null,
                        // and any other exception propagates.
                        student[tv.Trait] = tv.Trait.Convert(tv.Value.ToString().Trim(), student);
                    }
                    catch (FormatException)
                    {
                        student[tv.Trait] = null;
                    }

                    // Only traits listed in TraitsToExamIdsMappings are checked, and only while
                    // the check is still on.
                    if(_shouldCheckMaxScoreExceeded && tv.Trait != null && TraitsToExamIdsMappings.ContainsKey(tv.Trait.ID))
                    {
                        string key; TraitsToExamIdsMappings.TryGetValue(tv.Trait.ID, out key);
                        if (key != null)
                        {
                            if (_examIdsToExamMappings == null) BuildAvailableExamsDictionary();

                            IExam exam; _examIdsToExamMappings.TryGetValue(key, out exam);
                            // Parses the cell text as an integer. Non-integers such as "12.5" fail
                            // to parse and skip the check.
                            int v; var succ = int.TryParse(tv.Value.ToString(), out v);
                            if (exam != null)
                            {
                                // With an exam maximum of 30, a value of 35 prompts the user,
                                // while 60 aborts with a column-specific error because anything
                                // over 50 is refused outright.
                                if (succ && v > exam.GetMax(student))
                                {
                                    if (v > 50) throw new ImporterException(String.Format(
                                            Resources.Importer_AddOne_Wynik_powyżej_maksimum__Upewnij_się_czy_kolumna__0__nie_jest_w_skali_procentowej_,
                                            tv.Trait.Name), "");

                                    var response = MessageBox.Show(String.Format(Resources.Importer_AddOne_MaxScoreExceeded, "procentowej"),
                                        Resources.WarningTitle, MessageBoxButton.YesNo,
                                        MessageBoxImage.Question);
                                    
                                    switch (response)
                                    {
                                        case MessageBoxResult.Yes:
                                            // Yes turns the check off for all later rows and
                                            // imports on this instance.
                                            _shouldCheckMaxScoreExceeded = false;
                                            break;
                                        case MessageBoxResult.No:
                                            throw new ImporterException(
                                                Resources.
                                                    Importer_AddOne_Import_przerwano_na_życzenie_uzytkownika_,
                                                "");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// Returns true if the trait provided is an importer trait or 'common.nothing'
        private bool isImporterTrait(IStaticTrait trait) {
            // Callers test for null first, since this reads trait.ID.
            return trait.ID.StartsWith("common.importer") || trait.ID == "common.nothing";
        }

        /// Returns true if the trait provided is not set or is 'common.nothing'
        private bool isNullOrNothingTrait(IStaticTrait trait) {
            return (trait == null || trait.ID == "common.nothing");
        }

        /// <summary>
        /// Picks the class for a row. When classes come from rows, the symbol comes from the class
        /// symbol or student code cell; otherwise it comes from ClassName. The class is then found
        /// or created in the year and the student is added.
        /// </summary>
        private void AddOne(SchoolYear schoolYear, IList<IStaticTrait> traits, IList<object> values) {
            char lookupClassSymbol;

            if (this._pullClassFromGrid)
            {
                var traitsAndValues = traits.Zip(values, (t, v) => new TraitValue<IStaticTrait, object>(t, v)).ToList();
                var tvClassSymbol = traitsAndValues.FirstOrDefault(tv => tv.Trait == ImporterTraits.ClassSymbol || 
                    (tv.Trait != null && tv.Trait.ID == Resources.StudentCodeTraitID));

                if(tvClassSymbol == null)
                    throw new ImporterException(Resources.Importer_AddOne_Student_nie_posiada_wartości__według_której_można_przydzielić_go_do_klasy_, "");

                // A cell " b " becomes 'B', and a student code "B17" gives 'B'. An empty or DBNull
                // cell, whose ToString gives "", throws.
                string tmpValue = tvClassSymbol.Value.ToString().Trim().ToUpperInvariant();

                if(tmpValue.Length < 1)
                    throw new ImporterException(Resources.Importer_AddOne_Student_nie_posiada_wartości__według_której_można_przydzielić_go_do_klasy_, "");
                lookupClassSymbol = tmpValue[0];
            }
            else
            {
                // ImportToCleanProject has already checked that ClassName is one letter from A to
                // Z, so this conversion gets a one-character string.
                lookupClassSymbol = Convert.ToChar(ImportConfiguration.ClassName);
            }


            // Symbols are compared exactly, but row values were uppercased, so rows with 'b' and
            // 'B' share one class. Otherwise a new class is created for the year.
            var c = schoolYear.Classes.FirstOrDefault(s => s.Symbol == lookupClassSymbol) ?? new Class(schoolYear, lookupClassSymbol, false);
            // Runs on every row; clear set to false keeps traits already on the class.
            c.SetTraits(GetImportedTraits(includeImporterTraits: false), clear: false);

            AddOne(c, traits, values);
        }

        /// <summary>
        /// Picks the school year for a row by end year, taken from the school year cell or from
        /// ImportConfiguration.SchoolYear. A year already built for that school is reused.
        /// </summary>
        private void AddOne(School school, IList<IStaticTrait> traits, IList<object> values) {

            var colVals = traits.Zip(values, (t, v) => new TraitValue<IStaticTrait, object>(t, v)).ToList();

            int lookupYear;
            if (this._pullYearFromGrid)
            {
                // First always finds the column here, because _pullYearFromGrid is set only when
                // the SchoolYear trait is mapped.
                var tv = colVals.First(tv1 => Equals(tv1.Trait, ImporterTraits.SchoolYear));
                lookupYear = Convert.ToInt32(tv.Value); 
            }
            else
            {
                lookupYear = ImportConfiguration.SchoolYear;
            }

            var sy = school.SchoolYears.FirstOrDefault(y => y.EndYear == lookupYear) ?? new SchoolYear(school, lookupYear);

            AddOne(sy, traits, values);
        }

        /// <summary>
        /// Picks the school for a row. From rows, a school matches on code, name and type, where a
        /// missing code or name matches anything. Otherwise the configured values are used, or,
        /// with a TargetSchool, the temporary project keeps a single school.
        /// </summary>
        private void AddOne(Project project, IList<IStaticTrait> traits, IList<object> values)
        {
            var tv = traits.Zip(values, (t, v) => new TraitValue<IStaticTrait, object>(t, v)).ToList();

            School school;

            if (this._pullSchoolFromGrid)
            {
                var tvCode = tv.FirstOrDefault(tv1 => tv1.Trait == ImporterTraits.SchoolCode);
                var tvName = tv.FirstOrDefault(tv1 => tv1.Trait == ImporterTraits.SchoolName);
                var schoolType = ImportConfiguration.SchoolType;
                if (tv.FirstOrDefault(tv1 => tv1.Trait == ImporterTraits.SchoolType) != null)
                {
                    schoolType = ResolveSchoolTypeFromTrait(GetSchoolTypeSuggestion(traits, values));
                }

                // The "as string" conversion gives null for non-string cells such as DBNull, and a
                // null then matches any school's value.
                string lookupCode = tvCode != null ? tvCode.Value as string : null;
                string lookupName = tvName != null ? tvName.Value as string : null;
                var lookupType = schoolType;

                // SingleOrDefault throws if several schools match. A row carrying only the name
                // "SP1" matches an earlier school "sp1" of the same type, whatever that school's
                // code.
                school = project.Schools.SingleOrDefault(x =>
                    this.Matches(lookupCode, x.Code) &&
                    this.Matches(lookupName, x.Name) &&
                    lookupType.Equals(x.Type))
                ?? new School(lookupType, project, lookupName, lookupCode);
            }
            else
            {
                string lookupCode = ImportConfiguration.SchoolCode;
                // NewSchoolName checks Project, the destination, so a configured name already
                // present there gets a suffix: with "SP1" present, the temporary school becomes
                // "SP1 2". Every row gets the same result while Project is unchanged, so all rows
                // share one school.
                string lookupName = NewSchoolName(ImportConfiguration.SchoolName);
                var lookupType = ImportConfiguration.SchoolType;

                // The type column overrides the configured type only when that type is Unknown.
                if (
                    tv.FirstOrDefault(tv1 => tv1.Trait == ImporterTraits.SchoolType) != null &&
                    lookupType == SchoolType.Unknown)
                {
                    lookupType = ResolveSchoolTypeFromTrait(GetSchoolTypeSuggestion(traits, values));
                }

                if (!this._pullSchoolFromGrid && this.ImportConfiguration.TargetSchool != null)
                {
                    // The first row creates the school with the target's type but with the
                    // configured name and code; later rows reuse it.
                    if (project.Schools.Count == 0)
                    {
                        // jeżeli projekt jest pusty zakładamy szkołę z 
                        // poprawnym kodem, nazwą i typem.
                        school = new School(
                            this.ImportConfiguration.TargetSchool.Type, 
                            project, 
                            this.ImportConfiguration.SchoolName, 
                            this.ImportConfiguration.SchoolCode);
                    }
                    else
                    {
                        // zakadamy że operujemy w sposób bezpieczny i jesteśmy
                        // w takich przypadkach w trakcie realizacji dryRun'a
                        school = project.Schools.First();
                    }
                }
                else
                {
                    school = project.Schools.SingleOrDefault(x =>
                            this.Matches(lookupCode, x.Code) &&
                            this.Matches(lookupName, x.Name) &&
                            lookupType.Equals(x.Type)
                        ) ?? new School(
                            lookupType, 
                            project, 
                            lookupName, 
                            lookupCode);

                }
            }

            AddOne(school, traits, values);
        }

        /// <summary>
        /// Reads the value of the first SchoolType column and passes it to
        /// HardcodedMappingSuggestions.ResolveColumn. Callers first confirm such a column exists,
        /// since FirstOrDefault would otherwise yield null here.
        /// </summary>
        private string GetSchoolTypeSuggestion(IList<IStaticTrait> traits, IList<object> values)
        {
            var tv = traits.Zip(values, (t, v) => new TraitValue<IStaticTrait, object>(t, v)).ToList();

            var columnName = tv.FirstOrDefault(tv1 => tv1.Trait == ImporterTraits.SchoolType).Value as string;

            return HardcodedMappingSuggestions.ResolveColumn(columnName, true);
        }

        private SchoolType ResolveSchoolTypeFromTrait(string schoolTrait)
        {
            if (schoolTrait != null)
            {
                switch (schoolTrait)
                {
                    case "common.importer.schooltype.gim":
                        return SchoolType.Gimnazjum;
                    case "common.importer.schooltype.lo":
                        return SchoolType.Liceum;
                    case "common.importer.schooltype.technikum":
                        return SchoolType.Technikum;
                    case "common.importer.schooltype.sp":
                        return SchoolType.Podstawowa;
                }
            }

            // Any other value, including null, falls back to Gimnazjum.
            return SchoolType.Gimnazjum;
        }

        private bool Matches(string test, string value) {
            // A null test value matches anything. This comparison uses the current culture, unlike
            // the invariant comparers above.
            return (test == null) || string.Equals(test, value, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Builds an equality comparer from a predicate; Merge calls its Compare field directly.
        /// The Intersect overloads pass a predicate or a comparer on to Enumerable.Intersect.
        /// </summary>
        private class Comparer<T> : IEqualityComparer<T>
        {
            public readonly Func<T, T, bool> Compare;

            public Comparer(Func<T, T, bool> pred)
            {
                Compare = pred;
            }

            public bool Equals(T x, T y)
            {
                return Compare(x, y);
            }

            public int GetHashCode(T obj)
            {
                return obj.GetHashCode();
            }

            public IEnumerable<T> Intersect(IEnumerable<T> a, IEnumerable<T> b, Func<T, T, bool> pred)
            {
                return a.Intersect(b, new Comparer<T>(pred));
            }

            public IEnumerable<T> Intersect(IEnumerable<T> a, IEnumerable<T> b, IEqualityComparer<T> pred)
            {
                return a.Intersect(b, pred);
            }
        }
    }
}
