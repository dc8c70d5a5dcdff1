/*
 * Exercises the shared analysis code: the processor's group statistics and predicted scores, the
 * model-key naming of ModelHelpers, the sex trait and its grouping, and the student filters with
 * the grouping view model. Each test builds the students of one Gimnazjum class through Students.
 * That call recomposes the MEF container and repoints the shared service locator. The test then
 * gives the class traits with WithTraits and sets values by trait ID. Models come from a
 * RecordingRegistry handed to the processor, so a test can both supply tables and see which keys
 * were asked for. Every issue the processor reports lands in a plain list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using LORVAVEX.Common;
using LORVAVEX.Common.Processor;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Common.StudentGroupingControl.Filters;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace LORVAVEX.Tests
{
    [Collection(Composition.Collection)]
    public class CommonTests
    {
        /// <summary>
        /// Minimal exam whose ID is also its long name and whose upper-cased ID is its short name;
        /// the model keys in these tests carry the lowercase ID "gh" or "mma", and every student's
        /// maximum is 100.
        /// </summary>
        private class TestExam : Exam
        {
            private readonly string _id;
            private readonly ExamLevel _level;

            public TestExam(string id, ExamLevel level)
            {
                _id = id;
                _level = level;
            }

            public override string ID { get { return _id; } }
            public override string ShortName { get { return _id.ToUpperInvariant(); } }
            public override string LongName { get { return _id; } }
            public override ExamLevel Level { get { return _level; } }
            public override int GetMax(Student student) { return 100; }
        }

        /// <summary>Records the keys asked for and answers from a fixed table.</summary>
        private class RecordingRegistry : IModelRegistry
        {
            /// <summary>
            /// Every key passed to Get, in call order, including keys for which no model exists.
            /// </summary>
            public readonly List<string> Asked = new List<string>();
            public readonly Dictionary<string, object> Models = new Dictionary<string, object>();

            public T Get<T>(string modelName)
            {
                Asked.Add(modelName);
                object model;
                // A missing key gives default(T), which is null for the double[] tables the tests
                // ask for, so a lookup that misses still appears in Asked.
                return Models.TryGetValue(modelName, out model) ? (T)model : default(T);
            }

            public bool Exists(string modelName)
            {
                // Exists only looks in the table and, unlike Get, records nothing.
                return Models.ContainsKey(modelName);
            }

            public IEnumerable<Tuple<int, bool>> GetAvailableYearsFor(SchoolType schoolType)
            {
                // No years are offered for any school type.
                return Enumerable.Empty<Tuple<int, bool>>();
            }
        }

        /// <summary>
        /// The sprawdzian's 100/15 scales, from which the entry score trait takes its maximum (40).
        /// </summary>
        [Export(typeof(IModelProvider))]
        public class SpScales : IModelProvider
        {
            public IDictionary<string, object> Models
            {
                get
                {
                    // Four scale keys, each mapped to its own 41-entry table.
                    return new[] { "sp.100/15.2011", "sp.100/15.2015", "sp.100/15.2015.sp2011", "sp.100/15.2016" }
                        .ToDictionary(key => key, key => (object)new double[41]);
                }
            }

            public IEnumerable<Tuple<SchoolType, int, bool>> SchoolTypeYears
            {
                get { return Enumerable.Empty<Tuple<SchoolType, int, bool>>(); }
            }
        }

        /// <summary>
        /// Students of one Gimnazjum class; the trait registry holds the common, Gimnazjum and SP traits.
        /// </summary>
        private static List<Student> Students(int count, int endYear = 2015)
        {
            // Recomposing on every call builds a fresh container from the core, Gimnazjum and SP
            // assemblies plus SpScales, and points the static service locator at it; this is why
            // the class shares the locator collection with the other test classes.
            Composition.Compose(new[]
            {
                typeof(Student), typeof(EventAggregator), typeof(CommonTraits),
                typeof(LORVAVEX.Modules.Gimnazjum.Common.Traits.GimTraitProvider), typeof(LORVAVEX.Modules.SP.Common.Traits.SPTraitProvider)
            }, typeof(SpScales));
            // Each call makes a new school, a school year ending in endYear and class 'A', so
            // students from separate calls never share a class.
            var clazz = new Class(new SchoolYear(new School(SchoolType.Gimnazjum), endYear), 'A');
            // All count students go into that one class; Students(0) gives an empty list that
            // WithTraits cannot take, since it reads the first student's class.
            return Enumerable.Range(0, count).Select(_ => new Student(clazz)).ToList();
        }

        /// <summary>
        /// Gives the students' class the registry's traits of these IDs.
        /// </summary>
        private static Class WithTraits(List<Student> students, params string[] traitIds)
        {
            var clazz = students[0].Class;
            // Each ID is looked up in the class's trait registry and cast to IStaticTrait before
            // the class receives the set.
            clazz.SetTraits(traitIds.Select(id => (IStaticTrait)clazz.TraitRegistry[id]));
            return clazz;
        }

        private static LORVAVEXProcessor Processor(List<Issue> issues, RecordingRegistry registry = null)
        {
            // IssueCallback = issues.Add collects every reported issue into the test's list;
            // without a registry the processor gets an empty one, so every model lookup misses.
            return new LORVAVEXProcessor { Models = new ModelHelpers(registry ?? new RecordingRegistry()), IssueCallback = issues.Add };
        }

        [Fact]
        public void ProcessGroupGivesMeanResidualAndHalfWidthsAndLeavesOutStudentsWithoutScore()
        {
            var students = Students(12);
            var scores = new Dictionary<Student, double?>();
            for (int i = 0; i < students.Count; i++)
                scores[students[i]] = i % 2 == 0 ? 1.0 : 3.0;
            scores[students[11]] = null;
            var issues = new List<Issue>();

            // Every prediction is 0, so the test expects the residuals to equal the scores
            // themselves.
            var result = Processor(issues).ProcessGroup(new SimpleStudentGroup { Students = students }, s => scores[s], s => 0.0);

            // residuals: six 1s and five 3s -> mean 23/11; variance of the mean = m2 / (10 * 11)
            var residuals = scores.Values.Where(v => v != null).Select(v => v.Value).ToList();
            var mean = residuals.Average();
            // Standard error of the mean: the squared deviations are summed, divided by n(n − 1)
            // with n = 11 scored students, and square-rooted.
            var sd = Math.Sqrt(residuals.Sum(r => (r - mean) * (r - mean)) / (10 * 11));
            // Count holds only the 11 students with a score; the student whose score is null is
            // left out, not counted as 0.
            Assert.Equal(11, result.Count);
            Assert.Equal(mean, result.LORVAVEX, 10);
            // The half-widths are the standard error times 1.64 for 90% and times 1.96 for 95%.
            Assert.Equal(1.64 * sd, result.Ci90, 10);
            Assert.Equal(1.96 * sd, result.Ci95, 10);
            // Eleven scored students raise no headcount issue.
            Assert.Empty(issues);
        }

        [Fact]
        public void ProcessGroupOfFewerThanTenStudentsReportsTheHeadcountAndEmptyGroupThrows()
        {
            var students = Students(2);
            var issues = new List<Issue>();
            var processor = Processor(issues);

            // Scores 1 and 3 with predictions of 0 give a mean of 2 and deviations of ±1. The
            // squared sum of 2 divided by n(n − 1) = 2 gives a standard error of 1, so the
            // half-widths come out as exactly 1.64 and 1.96.
            var result = processor.ProcessGroup(new SimpleStudentGroup { Students = students }, s => s == students[0] ? 1.0 : 3.0, s => 0.0);

            Assert.Equal(2.0, result.LORVAVEX, 10);
            Assert.Equal(1.64, result.Ci90, 10);
            Assert.Equal(1.96, result.Ci95, 10);
            // A group of two still gets its result; the processor only reports one
            // InsufficientHeadcount issue beside it.
            Assert.Equal(DataIssue.IssueCodes.InsufficientHeadcount, Assert.IsType<DataIssue>(Assert.Single(issues)).Code);
            // With no students at all, ProcessGroup throws InvalidOperationException instead of
            // returning a result.
            Assert.Throws<InvalidOperationException>(() => processor.ProcessGroup(new SimpleStudentGroup { Students = new Student[0] }, s => 1.0, s => 1.0));
        }

        [Fact]
        public void ModelKeysCarryScaleSegmentSpecializationAndExtraYear()
        {
            var registry = new RecordingRegistry();
            var helpers = new ModelHelpers(registry);
            var gim = new TestExam("gh", Exam.ExamLevel.Gim);
            var mat = new TestExam("mma", Exam.ExamLevel.Mat);

            // A Gimnazjum exit in 2015 with entry in 2012 gives a key of level, "predicted", exam
            // ID, scale and exit year, with no entry suffix.
            helpers.PredictedScores(2012, 2015, gim, "100/15", SchoolType.Gimnazjum);
            // Scale "raw" adds no scale segment, and the 2011 entry year appends ".sp2011" after
            // the exit year.
            helpers.PredictedScores(2011, 2015, gim, "raw", SchoolType.Gimnazjum);
            // An empty scale adds no segment either; Matura keys carry the school type's letter, L
            // for Liceum, right after the exam ID.
            helpers.PredictedScores(2012, 2015, mat, "", SchoolType.Liceum);
            // Technikum gives T, and the 2010 entry year appends ".gim2010" after the exit year.
            helpers.PredictedScores(2010, 2015, mat, "100/15", SchoolType.Technikum);
            // Correction keys use "corrections" in place of "predicted" and carry no entry-year
            // suffix.
            helpers.Corrections(2012, 2015, gim, "100/15", SchoolType.Gimnazjum);
            // Entry in 2013 gives null without any lookup, which is why the recorded keys below
            // hold only five entries.
            Assert.Null(helpers.PredictedScores(2013, 2015, gim, "100/15", SchoolType.Gimnazjum));

            Assert.Equal(new[]
            {
                "gim.predicted.gh.100/15.2015",
                "gim.predicted.gh.2015.sp2011",
                "mat.predicted.mma.L.2015",
                "mat.predicted.mma.T.100/15.2015.gim2010",
                "gim.corrections.gh.100/15.2015",
            }, registry.Asked);
        }

        [Fact]
        public void SexTraitParsesCodesAndGroupingSplitsGirlsBoysAndOthers()
        {
            var students = Students(3);
            var provider = new CommonTraits();
            var sex = (IStaticTrait)provider.Traits.Single(t => t.ID == "common.student_sex");
            // The class must hold the provider's traits before student values can be set by the
            // sex trait's ID.
            students[0].Class.SetTraits(provider.Traits.OfType<IStaticTrait>());

            // Lowercase m and code 0 both give M, while code 1 and F both give K; empty text is
            // not a valid sex.
            Assert.Equal(StudentSex.M, sex.Convert("m", null));
            Assert.Equal(StudentSex.M, sex.Convert("0", null));
            Assert.Equal(StudentSex.K, sex.Convert("1", null));
            Assert.Equal(StudentSex.K, sex.Convert("F", null));
            Assert.False(sex.IsValid("", null));

            students[0][sex.ID] = StudentSex.K;
            students[1][sex.ID] = StudentSex.M;
            var group = new SimpleStudentGroup { Students = students, Label = "3A" };
            var grouping = provider.Groupings.Single();

            // Students K, M and one without a value give groups K and M first, then a third group
            // holding the student without a value.
            var groups = grouping.Group(group, true).ToList();
            Assert.Equal(new[] { "K", "M" }, groups.Take(2).Select(g => g.Label));
            Assert.Equal(new[] { 1, 1, 1 }, groups.Select(g => g.StudentCount));

            students[2][sex.ID] = StudentSex.K;
            // Once every student has a sex, the extra group for missing values is not produced.
            Assert.Equal(2, grouping.Group(group, true).Count());
        }

        [Fact]
        public void GroupingListOffersTheSexGroupingForAClassWithTheSexTrait()
        {
            var students = Students(2);
            var context = new StudentGroupingControlModel();
            context.Sources.Add(new SourceStudentGroup { Source = WithTraits(students, "common.student_sex"), Students = students });

            // Giving the source class the sex trait is enough for the view model to offer
            // SexGrouping.
            var groupings = new StudentGroupingControlViewModel(context).StudentGroupings;

            Assert.Contains(groupings, g => g is CommonTraits.SexGrouping);
        }

        /// <summary>
        /// The traits every Gimnazjum prediction test gives its class: sex, the pupil's own
        /// sprawdzian year, the raw sprawdzian score and both dyslexia flags.
        /// </summary>
        private static readonly string[] GimPredictionTraits = { "common.student_sex", "gim.sp_year", "sp.score@raw", "sp.dyslexia", "gim.dyslexia" };

        /// <summary>
        /// Predictions for the gh exam, 100/15 scale, year 2015: entry score 23 predicts 100 (entry in 2012)
        /// or 90 (entry in 2011, one year longer), corrected by girl +1, exit dyslexia +2, entry dyslexia +0.5,
        /// both dyslexias -1.
        /// </summary>
        private static RecordingRegistry GhModels2015()
        {
            var registry = new RecordingRegistry();
            // One slot per entry score from 0 to 40; only slot 23 is filled, because every pupil
            // in these tests scores 23.
            var table = new double[41];
            table[23] = 100.0;
            var longerTable = new double[41];
            longerTable[23] = 90.0;
            registry.Models["gim.predicted.gh.100/15.2015"] = table;
            registry.Models["gim.predicted.gh.100/15.2015.sp2011"] = longerTable;
            registry.Models["gim.corrections.gh.100/15.2015"] = new Corrections { Female = 1, DyslexiaExit = 2, DyslexiaEntry = 0.5, DyslexiaBoth = -1 };
            return registry;
        }

        private static void GimPupil(Student student, StudentSex? sex, bool spDyslexia, bool gimDyslexia)
        {
            // Every pupil gets entry score 23; sex may be null, which leaves the sex trait without
            // a value.
            student["sp.score@raw"] = 23;
            student["common.student_sex"] = sex;
            student["sp.dyslexia"] = spDyslexia;
            student["gim.dyslexia"] = gimDyslexia;
        }

        [Fact]
        public void PredictedScoreReadsTheEntryScoreInTheModelAndAddsSexAndDyslexiaCorrections()
        {
            var students = Students(7);
            WithTraits(students, GimPredictionTraits);
            // Expected predictions: a boy with no dyslexia gets 100 and a girl 101. Entry dyslexia
            // gives 100.5 and exit dyslexia 102. A girl with both gets 100 + 1 + 0.5 + 2 − 1 =
            // 102.5. The 2011 pupil reads the longer table's 90, and the pupil without a sex gets
            // 100, with no female correction.
            GimPupil(students[0], StudentSex.M, false, false);
            GimPupil(students[1], StudentSex.K, false, false);
            GimPupil(students[2], StudentSex.M, true, false);
            GimPupil(students[3], StudentSex.M, false, true);
            GimPupil(students[4], StudentSex.K, true, true);
            GimPupil(students[5], StudentSex.M, false, false);
            students[5]["gim.sp_year"] = 2011;
            GimPupil(students[6], null, false, false);
            var issues = new List<Issue>();
            var processor = Processor(issues, GhModels2015());
            var exam = new TestExam("gh", Exam.ExamLevel.Gim);
            var group = new SimpleStudentGroup { Students = students };

            // without a year of its own the sprawdzian was written in 2012, the school year's start
            Assert.Equal(new double?[] { 100, 101, 100.5, 102, 102.5, 90, 100 }, students.Select(s => processor.PredictedScore(s, exam, "100/15", group)));

            // Only the pupil without a sex reports an issue, a TraitMissing issue naming the sex
            // trait, and the prediction still goes ahead.
            var missingSex = Assert.IsType<DataIssue>(Assert.Single(issues));
            Assert.Equal(DataIssue.IssueCodes.TraitMissing, missingSex.Code);
            Assert.Equal("common.student_sex", missingSex.Trait);
        }

        [Fact]
        public void PredictedScoreIsMissingForAnEntryYearOutsideTheCurriculumSpanOrWithoutModel()
        {
            var students = Students(3);
            var clazz = WithTraits(students, GimPredictionTraits);
            foreach (var student in students)
                GimPupil(student, StudentSex.M, false, false);
            // Against the 2015 exit, neither 2010 nor 2013 is accepted as an entry year, while
            // 2011 was accepted in the previous test.
            students[0]["gim.sp_year"] = 2010;
            students[1]["gim.sp_year"] = 2013;
            var issues = new List<Issue>();
            var processor = Processor(issues, GhModels2015());
            var exam = new TestExam("gh", Exam.ExamLevel.Gim);
            var group = new SimpleStudentGroup { Students = students };

            Assert.Null(processor.PredictedScore(students[0], exam, "100/15", group));
            Assert.Null(processor.PredictedScore(students[1], exam, "100/15", group));
            // Each bad entry year reports its own InvalidEntryYear issue, attached to the class
            // rather than the student.
            Assert.Equal(2, issues.Count);
            Assert.All(issues.Cast<DataIssue>(), issue =>
            {
                Assert.Equal(DataIssue.IssueCodes.InvalidEntryYear, issue.Code);
                Assert.Equal("Rok pisania sprawdzianu niektórych uczniów jest nieprawidłowy.", issue.Message);
                Assert.Same(clazz, issue.Container);
            });

            // no model for 2016; before 2012 a missing model is not reported
            issues.Clear();
            // Students recomposes and makes a new class, but the processor keeps the registry it
            // was built with, and that registry holds 2015 models only.
            var in2016 = Students(1, 2016);
            WithTraits(in2016, GimPredictionTraits);
            GimPupil(in2016[0], StudentSex.M, false, false);
            Assert.Null(processor.PredictedScore(in2016[0], exam, "100/15", group));
            var noModel = Assert.IsType<DataIssue>(Assert.Single(issues));
            Assert.Equal(DataIssue.IssueCodes.NoRawModel, noModel.Code);
            // A missing model is reported against the school year, not the class.
            Assert.Same(in2016[0].SchoolYear, noModel.Container);

            issues.Clear();
            var in2011 = Students(1, 2011);
            WithTraits(in2011, GimPredictionTraits);
            GimPupil(in2011[0], StudentSex.M, false, false);
            Assert.Null(processor.PredictedScore(in2011[0], exam, "100/15", group));
            Assert.Empty(issues);
        }

        [Fact]
        public void FilterComparesTheStudentsValueAndLetsStudentsWithoutItThroughUnlessExcluding()
        {
            var students = Students(3);
            var clazz = WithTraits(students, "sp.score@raw");
            var score = clazz.TraitRegistry["sp.score@raw"];
            students[0]["sp.score@raw"] = 25;
            students[1]["sp.score@raw"] = 20;
            Func<AbstractFilter, bool[]> pass = filter => students.Select(filter.Predicate).ToArray();

            // 25, 20 and a student without a score, against 20
            Assert.Equal(new[] { false, false, true }, pass(new Filter(score, Operation.LessThan, 20, false)));
            Assert.Equal(new[] { true, false, true }, pass(new Filter(score, Operation.MoreThan, 20, false)));
            Assert.Equal(new[] { false, true, true }, pass(new Filter(score, Operation.EqualsTo, 20, false)));
            Assert.Equal(new[] { true, false, true }, pass(new Filter(score, Operation.NotEqualsTo, 20, false)));
            Assert.Equal(new[] { false, true, true }, pass(new Filter(score, Operation.LessOrEqualTo, 20, false)));
            // The last argument excludes students without a value, so only this filter fails the
            // third student.
            Assert.Equal(new[] { true, true, false }, pass(new Filter(score, Operation.MoreOrEqualTo, 20, true)));

            // set operations need text on both sides
            Assert.Equal(new[] { false, false, true }, pass(new Filter(score, Operation.Contains, "2", false)));
            // Contains against an int value fails both scored students yet still passes the
            // missing one. An unknown operation symbol is accepted by the constructor and only
            // throws NotSupportedException once the predicate runs.
            Assert.Throws<NotSupportedException>(() => new Filter(score, "?", 20, false).Predicate(students[0]));
        }

        [Fact]
        public void GroupingControlLetsEveryStudentThroughWhenNoFilterIsEnabled()
        {
            var students = Students(3);
            var clazz = WithTraits(students, "sp.score@raw");
            students[0]["sp.score@raw"] = 25;
            var context = new StudentGroupingControlModel();
            context.Sources.Add(new SourceStudentGroup { Source = clazz, Students = students });
            // Even with OrFilters on, disabling the only filter below lets all three students
            // through rather than none.
            var viewModel = new StudentGroupingControlViewModel(context) { OrFilters = true };
            var filter = new Filter(clazz.TraitRegistry["sp.score@raw"], Operation.EqualsTo, 20, true);
            // StudentGroups is read anew on each call, so the count reflects the filter's current
            // Enabled state.
            Func<int> passing = () => viewModel.StudentGroups.Sum(g => g.Students.Count());

            viewModel.AddFilter(filter);
            // Against EqualsTo 20 with missing values excluded, the scores 25, none and none all
            // fail, so nobody passes.
            Assert.Equal(0, passing());
            filter.Enabled = false;
            Assert.Equal(3, passing());
        }

        [Fact]
        public void FilterSavedWithoutTheEnabledMemberLoadsSwitchedOn()
        {
            var serializer = new DataContractSerializer(typeof(AbstractFilter));
            var stream = new MemoryStream();
            // The filter is written through a serializer for the base type AbstractFilter, and the
            // same serializer reads it back.
            serializer.WriteObject(stream, new Filter(null, Operation.EqualsTo, 20, false));
            var saved = Encoding.UTF8.GetString(stream.ToArray());
            Assert.Contains("<Enabled>true</Enabled>", saved);

            // The element is cut from the text, so ReadObject sees no Enabled member at all.
            var loaded = (AbstractFilter)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(saved.Replace("<Enabled>true</Enabled>", ""))));

            Assert.True(loaded.Enabled);
            // Value comes back as the text "20", not as the int the filter was built with.
            Assert.Equal("20", loaded.Value);
        }

        [Fact]
        public void FilterMatchesTextIgnoringCaseOrByContainingAndOperationsFitTheValueType()
        {
            var students = Students(3);
            var clazz = WithTraits(students, "common.student_name");
            var name = clazz.TraitRegistry["common.student_name"];
            students[0]["common.student_name"] = "Anna";
            students[1]["common.student_name"] = "Ania";
            Func<AbstractFilter, bool[]> pass = filter => students.Select(filter.Predicate).ToArray();

            // EqualsTo ignores case, so ANNA matches Anna; the student without a name passes both
            // filters that do not exclude missing values.
            Assert.Equal(new[] { true, false, true }, pass(new Filter(name, Operation.EqualsTo, "ANNA", false)));
            Assert.Equal(new[] { true, false, true }, pass(new Filter(name, Operation.Contains, "nn", false)));
            // Excluding missing values turns the third student to false, and Ania is the only name
            // without "nn".
            Assert.Equal(new[] { false, true, false }, pass(new Filter(name, Operation.DoesntContain, "nn", true)));

            Assert.Equal(new[] { Operation.EqualsTo, Operation.NotEqualsTo, Operation.MoreThan, Operation.LessThan }, Operation.GetOperationsForType(typeof(int)));
            Assert.Equal(new[] { Operation.EqualsTo, Operation.NotEqualsTo, Operation.Contains, Operation.DoesntContain }, Operation.GetOperationsForType(typeof(string)));
            Assert.Equal(new[] { Operation.EqualsTo, Operation.NotEqualsTo }, Operation.GetOperationsForType(typeof(StudentSex)));
            // Of these types, only int gets the ordering operations; float, like the enum, offers
            // just the two equality checks.
            Assert.Equal(new[] { Operation.EqualsTo, Operation.NotEqualsTo }, Operation.GetOperationsForType(typeof(float)));
        }
    }
}
