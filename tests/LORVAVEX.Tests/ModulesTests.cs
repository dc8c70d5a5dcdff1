/*
 * Composes the program's parts through MEF and checks what they produce. It covers the group
 * measures (value-added, average, median), the trait providers that derive values from others, and
 * the exam maxima. Each test builds its container with Compose, makes a class with NewClass and
 * fills students through NewStudent or GimStudent. Value-added results are checked against text
 * rebuilt by ValueAdded, from residuals the test works out itself from the registry's scale and
 * predicted arrays. Tests call Compose before anything else, even when they only need its side
 * effect on the shared processors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using LORVAVEX.Common;
using LORVAVEX.Common.Processor;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Modules.Gimnazjum.Common.Exams;
using LORVAVEX.Modules.Gimnazjum.Model;
using LORVAVEX.Modules.Matura.Exams;
using LORVAVEX.Modules.SP.Common.Exams;
using LORVAVEX.Modules.SP.Common.Traits;
using LORVAVEX.Modules.SP.OBUT.Exams;
using Microsoft.Practices.Prism.Events;
using Xunit;
using GimCourseDuration = LORVAVEX.Modules.Gimnazjum.Common.Traits.CourseDurationEnum;

namespace LORVAVEX.Tests
{
    /// <summary>
    /// xUnit never runs classes in the same collection in parallel, so these tests do not overlap
    /// with others that compose the shared processors.
    /// </summary>
    [Collection(Composition.Collection)]
    public class ModulesTests
    {
        /// <summary>
        /// Every part of Core, Common and the five modules, as the program composes them. The measures'
        /// shared processors keep the first registry they see, so every test composes the same parts.
        /// </summary>
        internal static CompositionContainer Compose()
        {
            // Changing this list in one test alone could leave the shared processors holding a
            // registry from a different composition than the test expects.
            return Composition.Compose(new[]
            {
                typeof(Student), typeof(EventAggregator), typeof(LORVAVEXProcessor), typeof(Model2012),
                typeof(GHExam), typeof(MMAExam), typeof(SPExam), typeof(OBUTExam)
            });
        }

        private static IGroupMeasure Measure(CompositionContainer container, string id)
        {
            // Single throws if no export or more than one export has the ID, so a missing or
            // duplicated measure fails the test here.
            return container.GetExportedValues<IGroupMeasure>().Single(m => m.ID == id);
        }

        internal static Class NewClass(SchoolType type, int endYear)
        {
            // The school type and end year set the class's year, which selects the year-specific
            // tables the tests read, e.g. the 2012 tables for a 2012 Gimnazjum class.
            var clazz = new Class(new SchoolYear(new School(type), endYear), 'A');
            // A class holds one of each score's raw and percent traits: here the raw one.
            clazz.SetTraits(clazz.TraitRegistry.StaticTraits.GroupBy(t => TraitUtils.IDTraitPart(t.ID))
                .Select(g => g.FirstOrDefault(t => t.ID.EndsWith("@raw")) ?? g.First()));
            return clazz;
        }

        /// <summary>
        /// Sets the values in the order given, as trait ID and value pairs.
        /// </summary>
        private static Student NewStudent(Class clazz, params object[] values)
        {
            var student = new Student(clazz);
            // Pairs are read two at a time, so an odd-length array throws at values[i + 1] and a
            // non-string key throws on the cast. Pairs are applied in order, so a later value for
            // the same ID replaces an earlier one.
            for (var i = 0; i < values.Length; i += 2)
                student[(string)values[i]] = values[i + 1];
            return student;
        }

        private static Student GimStudent(Class clazz, int? spScore, params object[] values)
        {
            // spScore may be null, which leaves the student with no SP score, as the unscored
            // student in the trait test needs.
            var common = new object[] { "gim.sp_year", 2009, "common.student_sex", StudentSex.K, "sp.dyslexia", false, "gim.dyslexia", false, "sp.score@raw", spScore };
            // The caller's pairs come after the defaults and so override them, e.g. "gim.sp_year",
            // 2008 replaces 2009.
            return NewStudent(clazz, common.Concat(values).ToArray());
        }

        /// <summary>
        /// The value-added measure's text: the mean residual and its 90% half-width.
        /// </summary>
        private static string ValueAdded(List<double> residuals)
        {
            var mean = residuals.Average();
            // Sample standard deviation with Count - 1, so at least two residuals are needed: with
            // one the result is NaN, and Average throws on none.
            var sd = Math.Sqrt(residuals.Sum(r => (r - mean) * (r - mean)) / (residuals.Count - 1));
            // Example: residuals {1, 3} give mean 2, sd √2 and half-width 1.64·√2/√2 = 1.64, so
            // "2.0 ± 1.6". F1 follows the current culture, as the measure's own text does.
            return string.Format("{0:F1} ± {1:F1}", mean, 1.64 * sd / Math.Sqrt(residuals.Count));
        }

        [Fact]
        public void GimnazjumValueAddedIsTheMeanResidualWithItsNinetyPercentHalfWidth()
        {
            var container = Compose();
            var measure = Measure(container, "gim.lorvavex.gh.10015");
            var models = container.GetExportedValue<IModelRegistry>();
            // The predicted table is indexed by the entry raw score, the scale table by the exit
            // raw score, and a residual is their difference.
            var predicted = models.Get<double[]>("gim.predicted.gh.100/15.2012");
            var scale = models.Get<double[]>("gim.gh.100/15.2012");

            var clazz = NewClass(SchoolType.Gimnazjum, 2012);
            var residuals = new List<double>();
            for (var i = 0; i < 12; i++)
            {
                // The entry scores run 10, 12 … 32. (i % 3) * 7 makes the exit scores uneven, e.g.
                // i = 4 gives 30 + 20 + 7 = 57, so the residuals vary.
                int entry = 10 + 2 * i, exit = 30 + 5 * i + i % 3 * 7;
                GimStudent(clazz, entry, "gim.score.gh@raw", exit);
                residuals.Add(scale[exit] - predicted[entry]);
            }
            Assert.Equal(ValueAdded(residuals), measure.GetMeasure(clazz, null, null));

            // An empty group yields null rather than a dash.
            Assert.Null(measure.GetMeasure(new SimpleStudentGroup { Students = new Student[0] }, null, null));

            var noExit = NewClass(SchoolType.Gimnazjum, 2012);
            for (var i = 0; i < 10; i++)
                GimStudent(noExit, 20);
            // Students with an SP score but no gh score give "-", not null.
            Assert.Equal("-", measure.GetMeasure(noExit, null, null));
        }

        [Fact]
        public void MaturaValueAddedOfALiceum2015ClassComesFromTheShippedTables()
        {
            var container = Compose();
            var measure = Measure(container, "mat.lorvavex.mma.L.10015");
            var models = container.GetExportedValue<IModelRegistry>();
            var predicted = models.Get<double[]>("mat.predicted.mma.L.100/15.2015");
            var scale = models.Get<double[]>("mat.mma.L.100/15.2015");

            var clazz = NewClass(SchoolType.Liceum, 2015);
            var residuals = new List<double>();
            for (var i = 0; i < 12; i++)
            {
                // mmar = i² mod 40, e.g. i = 7 gives 49 % 40 = 9. The entry index is the sum of
                // the two gimnazjum math parts, the exit index the sum of both Matura parts.
                int gmm = 10 + 3 * i, gmp = 20 + i % 4, mmap = 15 + 2 * i, mmar = i * i % 40;
                NewStudent(clazz, "common.student_sex", StudentSex.M, "gim.dyslexia", false, "mat.dyslexia", false,
                    "gim.score.gm-m@raw", gmm, "gim.score.gm-p@raw", gmp, "mat.score.mma-p@raw", mmap, "mat.score.mma-r@raw", mmar);
                residuals.Add(scale[mmap + mmar] - predicted[gmm + gmp]);
            }
            Assert.Equal(ValueAdded(residuals), measure.GetMeasure(clazz, null, null));
        }

        [Fact]
        public void SpValueAddedOfAPodstawowa2012ClassTakesOBUTAsItsEntry()
        {
            var container = Compose();
            var measure = Measure(container, "obut.lorvavex.obut.10015");
            var models = container.GetExportedValue<IModelRegistry>();
            var predicted = models.Get<double[]>("sp.predicted.sp.100/15.2012");
            var scale = models.Get<double[]>("sp.sp.100/15.2012");

            var clazz = NewClass(SchoolType.Podstawowa, 2012);
            // Like an imported Podstawowa file, the class has no SP-year column.
            clazz.SetTraits(clazz.Traits.Where(t => t.ID != "gim.sp_year").ToList());
            var residuals = new List<double>();
            for (var i = 0; i < 12; i++)
            {
                // Example: i = 3 gives pol 8 and mat 17, so entry index 25 and exit index 18.
                int pol = 5 + i, mat = 20 - i % 5, sp = 12 + 2 * i;
                NewStudent(clazz, "common.student_sex", StudentSex.K, "sp.dyslexia", false,
                    "obut.score.obut.pol@raw", pol, "obut.score.obut.mat@raw", mat, "sp.score@raw", sp);
                // The entry index is the sum of the two OBUT parts, the exit index the SP raw
                // score.
                residuals.Add(scale[sp] - predicted[pol + mat]);
            }
            Assert.Equal(ValueAdded(residuals), measure.GetMeasure(clazz, null, null));
        }

        [Fact]
        public void GimnazjumAndSpMeasuresAreAvailableByTheirSchoolTypeAndYears()
        {
            var container = Compose();
            var gh = Measure(container, "gim.lorvavex.gh");
            var ghH = Measure(container, "gim.lorvavex.gh.gh-h");
            var sp = Measure(container, "obut.lorvavex.obut.10015");

            Assert.True(gh.IsAvailableFor(SchoolType.Gimnazjum, 2012));
            Assert.False(gh.IsAvailableFor(SchoolType.Gimnazjum, 2013));
            Assert.False(gh.IsAvailableFor(SchoolType.Liceum, 2012));
            // The gh-h measure starts at 2012, while the plain gh measure is offered for 2012 but
            // not 2013.
            Assert.False(ghH.IsAvailableFor(SchoolType.Gimnazjum, 2011));
            Assert.True(ghH.IsAvailableFor(SchoolType.Gimnazjum, 2012));

            Assert.True(sp.IsAvailableFor(SchoolType.Podstawowa, 2012));
            Assert.False(sp.IsAvailableFor(SchoolType.Podstawowa, 2011));
            Assert.False(sp.IsAvailableFor(SchoolType.Gimnazjum, 2014));
        }

        [Fact]
        public void MaturaAverageAndMedianAreGivenForLiceumAndRefusedForTechnikum()
        {
            var container = Compose();
            var average = Measure(container, "mat.score.mma-p@raw.avg.lo");
            var median = Measure(container, "mat.score.mma-p@raw.median.lo");

            var liceum = NewClass(SchoolType.Liceum, 2015);
            foreach (var score in new[] { 10, 20, 25, 45 })
                NewStudent(liceum, "mat.score.mma-p@raw", score);
            // The mean of 10, 20, 25 and 45 is 100 / 4 = 25.0. With an even count, the median
            // averages the middle pair (20 + 25) / 2 = 22.5.
            Assert.Equal(string.Format("{0:F1}", 25.0), average.GetMeasure(liceum, null, null));
            Assert.Equal(string.Format("{0:F1}", 22.5), median.GetMeasure(liceum, null, null));
            Assert.True(average.IsAvailableFor(SchoolType.Liceum, 2015));
            Assert.False(average.IsAvailableFor(SchoolType.Technikum, 2016));

            var technikum = NewClass(SchoolType.Technikum, 2016);
            NewStudent(technikum, "mat.score.mma-p@raw", 30);
            // For a Technikum class, the measures give "-" even when students have scores, in step
            // with IsAvailableFor being false.
            Assert.Equal("-", average.GetMeasure(technikum, null, null));
            Assert.Equal("-", median.GetMeasure(technikum, null, null));
        }

        [Fact]
        public void TraitProvidersDeriveEntryPotentialCourseDurationAndSummedScores()
        {
            // The container is not needed, only the composition's effect on the shared processors,
            // which the trait providers below use.
            Compose();
            var clazz = NewClass(SchoolType.Gimnazjum, 2012);
            // On the shipped SP scale, raw 15 is exactly 88.75 and raw 25 exactly 111.25: both medium.
            var students = new[] { 14, 15, 25, 26 }.Select(score => GimStudent(clazz, score)).ToList();
            // This student has no SP score, sp_year 2008 instead of 2009, and raw scores for both
            // gimnazjum math parts.
            var unscored = GimStudent(clazz, null, "gim.sp_year", 2008, "gim.score.gm-m@raw", 20, "gim.score.gm-p@raw", 15);

            // The scores 14 and 26 fall just outside the two band edges named above, so they land
            // in Low and High.
            Assert.Equal(new object[] { PotentialEnum.Low, PotentialEnum.Medium, PotentialEnum.Medium, PotentialEnum.High },
                students.Select(s => s["gim.entry_potential"]));
            var bands = clazz.TraitRegistry.StudentGroupings.OfType<EntryPotentialGrouping>().Single().Group(clazz, false).ToList();
            // The five students make four groups: the three bands hold 1, 2 and 1 scored students,
            // and one group holds the remaining student.
            Assert.Equal(new[] { 1, 2, 1, 1 }, bands.Select(g => g.Students.Count()));

            // The scored student and the unscored one differ in SP year and SP score, and get
            // Normal and Extended.
            Assert.Equal(GimCourseDuration.Normal, students[0]["gim.course_duration"]);
            Assert.Equal(GimCourseDuration.Extended, unscored["gim.course_duration"]);
            // The Matura course duration is read from the school's type, so a student without a school has none.
            var maturaDuration = new LORVAVEX.Modules.Matura.Traits.CourseDuration();
            Assert.True(maturaDuration.HasValueFor(NewStudent(NewClass(SchoolType.Liceum, 2015))));
            Assert.False(maturaDuration.HasValueFor(new Student()));

            // 35 = 20 + 15, the gm-m and gm-p raw scores summed; with neither part set, the summed
            // score is null.
            Assert.Equal(35, unscored["gim.score.gmp@raw"]);
            Assert.Null(students[0]["gim.score.gmp@raw"]);
        }

        [Fact]
        public void ExamMaximaComeFromTheirScaleTables()
        {
            var container = Compose();
            var exams = container.GetExportedValues<IExam>().ToList();
            // First, not Single, so if two exams share an ID the first one listed is used.
            Func<string, IExam> exam = id => exams.First(e => e.ID == id);
            var gim2012 = NewStudent(NewClass(SchoolType.Gimnazjum, 2012));
            var gim2011 = NewStudent(NewClass(SchoolType.Gimnazjum, 2011));
            var liceum = NewStudent(NewClass(SchoolType.Liceum, 2015));

            Assert.Equal(50, exam("gm-m").GetMax(gim2012));
            Assert.Equal(100, exam("gh").GetMax(gim2012));
            // The gh maximum depends on the year's table: 100 in 2012 but 50 in 2011.
            Assert.Equal(50, exam("gh").GetMax(gim2011));
            // -1 is returned for gm-m in 2011 rather than a maximum.
            Assert.Equal(-1, exam("gm-m").GetMax(gim2011));
            Assert.Equal(40, exam("sp").GetMax(gim2012));
            Assert.Equal(50, exam("mma-r").GetMax(liceum));
        }
    }
}
