/*
 * Tests the core model: trait parsing and range checks, and student values set through their
 * class's traits. It also covers moving students between classes, the student views that run
 * across classes, years and schools with their change notices, class and value groupings, average
 * and median measures, the MEF-built model and trait registries, and unique names. Four test
 * traits of different kinds are made once and exported through TestTraits beside a one-table
 * TestModels. ComposeCore adds both to the container behind the shared service locator before a
 * test builds schools, classes and students.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Threading;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Utils;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace LORVAVEX.Tests
{
    [Collection(Composition.Collection)]
    public class CoreTests
    {
        /// <summary>
        /// Whole numbers from 0 to 50, so 51 and 99 are rejected below.
        /// </summary>
        private static readonly IStaticTrait Score = StaticTrait.CreateIntTrait("t.score", "Wynik", 0, 50, true);
        /// <summary>
        /// Percentages given with or without a % sign, up to 100.
        /// </summary>
        private static readonly IStaticTrait Percent = StaticTrait.CreatePercentageTrait("t.percent", "Procent");
        /// <summary>
        /// Decimals from 0 to 300; values come back as decimal even when set as double.
        /// </summary>
        private static readonly IStaticTrait Height = StaticTrait.CreateDecimalTrait("t.height", "Wzrost", 0m, 300m);
        /// <summary>
        /// Yes/no trait that reads "tak" and "Nie" as true and false.
        /// </summary>
        private static readonly IStaticTrait Dyslexia = new StaticTrait.YesNoTrait("t.dys", "Dysleksja");

        [Export(typeof(IModelProvider))]
        public class TestModels : IModelProvider
        {
            public IDictionary<string, object> Models
            {
                get { return new Dictionary<string, object> { { "gim.test", new[] { 1.0, 2.0 } } }; }
            }

            public IEnumerable<Tuple<SchoolType, int, bool>> SchoolTypeYears
            {
                // Three Gimnazjum entries, two of them the same 2012 pair; the registry test
                // expects two years back for Gimnazjum and none for Liceum.
                get { return new[] { Tuple.Create(SchoolType.Gimnazjum, 2012, true), Tuple.Create(SchoolType.Gimnazjum, 2012, true), Tuple.Create(SchoolType.Gimnazjum, 2013, false) }; }
            }
        }

        [Export(typeof(ITraitProvider))]
        public class TestTraits : ITraitProvider
        {
            public IList<ITrait> Traits
            {
                get { return new List<ITrait> { Score, Percent, Height, Dyslexia }; }
            }

            public IList<IStudentGrouping> Groupings
            {
                get { return new List<IStudentGrouping>(); }
            }

            public IEnumerable<TraitCategory> Categories
            {
                get { return new TraitCategory[0]; }
            }
        }

        private static void ComposeCore()
        {
            // Adds the test's own model and trait providers to the core assembly's parts and
            // repoints the service locator, so each test starts from a fresh container.
            Composition.Compose(new[] { typeof(Student), typeof(EventAggregator) }, typeof(TestModels), typeof(TestTraits));
        }

        private static Class NewClass(SchoolYear year, char symbol)
        {
            var clazz = new Class(year, symbol);
            // Every class gets all four test traits, so student values for any of them are
            // accepted.
            clazz.SetTraits(new[] { Score, Percent, Height, Dyslexia });
            return clazz;
        }

        private static Student NewStudent(Class clazz, int? score)
        {
            var student = new Student(clazz);
            // The score may be null, which the groupings and measures below treat as missing.
            student[Score.ID] = score;
            return student;
        }

        [Fact]
        public void TraitsParseAndFormatTheirValues()
        {
            // Score parses whole numbers and rejects 51, one above its maximum; Convert throws
            // FormatException on text that is not a number.
            Assert.Equal(42, Score.Convert("42", null));
            Assert.False(Score.IsValid("51", null));
            Assert.Equal(true, Dyslexia.Convert("tak", null));
            Assert.Equal(false, Dyslexia.Convert("Nie", null));
            // A trailing % sign and a bare number both give a decimal.
            Assert.Equal(50m, Percent.Convert("50%", null));
            Assert.Equal(12.5m, Percent.Convert("12.5", null));
            Assert.False(Percent.IsValid("101", null));
            Assert.Equal(180.5m, Height.Convert("180.5", null));
            Assert.Throws<FormatException>(() => Score.Convert("abc", null));
            // The user trait ID drops the outer spaces, lowercases the name, joins its words with
            // an underscore and prefixes "user.".
            Assert.Equal("user.body_height", StaticTrait.GetUserTraitID(" Body Height "));
        }

        [Fact]
        public void StudentValuesAreCheckedAgainstTheClassTraitsUnderPolishCulture()
        {
            ComposeCore();
            var culture = Thread.CurrentThread.CurrentCulture;
            // pl-PL writes decimals with a comma, so the values below must hold under a culture
            // whose separator is not a dot.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            try
            {
                var student = NewStudent(NewClass(null, 'A'), 30);
                student[Percent.ID] = 12.5m;
                // Set as a double and read back as decimal 180.5, because the indexer converts to
                // the trait's type.
                student[Height.ID] = 180.5;
                Assert.Equal(30, student[Score.ID]);
                Assert.Equal(12.5m, student[Percent.ID]);
                Assert.Equal(180.5m, student[Height.ID]);
                // 99 is above the score's maximum of 50, so the setter throws FormatException.
                Assert.Throws<FormatException>(() => student[Score.ID] = 99);
                // An ID for which the class has no trait throws TraitNotFoundException.
                Assert.Throws<TraitNotFoundException>(() => student["t.unknown"] = 1);
            }
            finally
            {
                // Restores the thread's culture so later tests run under their own.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ChangeClassKeepsOrRefusesToLoseData()
        {
            ComposeCore();
            var year = new SchoolYear(new School(SchoolType.Gimnazjum), 2012);
            var a = NewClass(year, 'A');
            // Class B has only Score, so moving a student with a Dyslexia value there would lose
            // that value.
            var narrow = new Class(year, 'B');
            narrow.SetTraits(new[] { Score });
            var student = NewStudent(a, 20);
            student[Dyslexia.ID] = true;

            // Without the second argument the move is refused with InvalidOperationException, and
            // the student stays in A.
            Assert.Throws<InvalidOperationException>(() => student.ChangeClass(narrow));
            Assert.Same(a, student.Class);

            // With true the move goes ahead: the student changes lists, keeps the score both
            // classes share and loses the Dyslexia value.
            student.ChangeClass(narrow, true);
            Assert.Same(narrow, student.Class);
            Assert.Contains(student, narrow.Students);
            Assert.DoesNotContain(student, a.Students);
            Assert.Equal(20, student[Score.ID]);
            Assert.False(student.HasTrait(Dyslexia.ID));
        }

        [Fact]
        public void StudentViewsRunAcrossClasses()
        {
            ComposeCore();
            var school = new School(SchoolType.Gimnazjum, null, "S");
            var year = new SchoolYear(school, 2012);
            var a = NewClass(year, 'A');
            var b = NewClass(year, 'B');
            var first = NewStudent(a, 1);
            NewStudent(a, 2);
            var last = NewStudent(b, 3);

            // year.AllStudents lists class A's students before class B's, so the student made in B
            // sits at index 2.
            Assert.Equal(3, year.AllStudents.Count);
            Assert.Same(last, year.AllStudents[2]);
            Assert.Equal(2, year.AllStudents.IndexOf(last));
            // The school's view reaches through its school years to the same three students, in
            // the same order.
            Assert.Equal(3, school.AllStudents.Count);
            Assert.Same(first, school.AllStudents[0]);
            Assert.Same(last, school.AllStudents[2]);
        }

        [Fact]
        public void StudentViewsAnnounceAddedSchoolsAndRemovedClasses()
        {
            ComposeCore();
            var project = new Project("P");
            var year = new SchoolYear(new School(SchoolType.Gimnazjum, null, "S"), 2012);
            var a = NewClass(year, 'A');
            var b = NewClass(year, 'B');
            NewStudent(a, 1);
            NewStudent(b, 2);
            NewStudent(b, 3);

            var counts = new List<int>();
            project.PropertyChanged += (s, e) => { if (e.PropertyName == "StudentCount") counts.Add(project.StudentCount); };
            // Adding a school with three students raises one StudentCount change, carrying the
            // full count, rather than one change per student.
            project.Schools.Add(year.School);
            Assert.Equal(new[] { 3 }, counts);

            var changes = 0;
            year.AllStudents.CollectionChanged += (s, e) => changes++;
            // Removing class B and its two students raises a single CollectionChanged on the
            // year's view, leaving one student.
            year.Classes.Remove(b);
            Assert.Equal(1, changes);
            Assert.Single(year.AllStudents);

            year.School.AllStudents.CollectionChanged += (s, e) => changes++;
            // Removing the year raises exactly one more change, seen as the shared counter going
            // from 1 to 2, and empties the school's view.
            year.School.SchoolYears.Remove(year);
            Assert.Equal(2, changes);
            Assert.Empty(year.School.AllStudents);
        }

        [Fact]
        public void GroupingsSplitStudentsByClassAndByValue()
        {
            ComposeCore();
            var year = new SchoolYear(new School(SchoolType.Gimnazjum, null, "S"), 2012);
            var a = NewClass(year, 'A');
            var b = NewClass(year, 'B');
            NewStudent(a, 1);
            NewStudent(b, 2);
            NewStudent(b, null);

            // The class grouping gives one group per class, in order: A with one student, B with
            // two.
            var byClass = new ModelGroups.ClassGrouping().Group(year, false).ToList();
            Assert.Equal(new[] { 1, 2 }, byClass.Select(g => g.Students.Count()));

            // Grouping by score gives one group per distinct value, 1 and 2, plus one labelled
            // "Brak danych" for the student with no score.
            var byScore = new DistinctTraitGrouping(Score).Group(year, false).ToList();
            Assert.Equal(3, byScore.Count);
            Assert.Contains(byScore, g => g.Label == "Brak danych");
        }

        [Fact]
        public void AverageAndMedianSkipMissingValuesAndGiveDashForEmptyGroup()
        {
            ComposeCore();
            var clazz = NewClass(null, 'A');
            foreach (var score in new int?[] { 3, 5, 8, 10, null })
                NewStudent(clazz, score);

            var average = new DescriptiveStatistics.Average(Score);
            var median = new DescriptiveStatistics.Median(Score);
            // Scores 3, 5, 8 and 10, with one missing, average to 26 / 4 = 6.5, formatted to one
            // decimal under the current culture just as the expected string is. The median of an
            // even count is the mean of the middle two values: (5 + 8) / 2 = 6.5.
            Assert.Equal(string.Format("{0:F1}", 6.5), average.GetMeasure(clazz, null, null));
            Assert.Equal(6.5, Convert.ToDouble(median.GetMeasure(clazz, null, null)));

            var empty = new SimpleStudentGroup { Students = new Student[0] };
            // A group with no students gives a dash from both measures instead of a number.
            Assert.Equal("-", average.GetMeasure(empty, null, null));
            Assert.Equal("-", median.GetMeasure(empty, null, null));
        }

        [Fact]
        public void RegistriesAreComposedFromExportedProviders()
        {
            var container = Composition.Compose(new[] { typeof(Student), typeof(EventAggregator) }, typeof(TestModels), typeof(TestTraits));
            var models = container.GetExportedValue<IModelRegistry>();
            // Get returns the exported table by key and null for a key that no provider offers.
            Assert.Equal(new[] { 1.0, 2.0 }, models.Get<double[]>("gim.test"));
            Assert.Null(models.Get<double[]>("gim.missing"));
            Assert.Equal(2, models.GetAvailableYearsFor(SchoolType.Gimnazjum).Count());
            Assert.Empty(models.GetAvailableYearsFor(SchoolType.Liceum));

            var traits = container.GetExportedValue<ITraitRegistry>();
            // The trait registry hands out the very instance TestTraits exported; an unknown ID
            // gives null, whereas the student indexer throws.
            Assert.Same(Score, traits["t.score"]);
            Assert.Null(traits["t.unknown"]);
        }

        [Fact]
        public void UniqueNameHelperNumbersTakenNames()
        {
            // A name that is not in the taken set comes back unchanged.
            Assert.Equal("A", UniqueNameHelper.GenerateSafeName("A", new HashSet<string> { "B" }));
            // Numbering continues past the taken A, A (2) and A (3), giving A (4) even though the
            // request was A (2).
            Assert.Equal("A (4)", UniqueNameHelper.GenerateSafeName("A (2)", new HashSet<string> { "A", "A (2)", "A (3)" }));
        }
    }
}
