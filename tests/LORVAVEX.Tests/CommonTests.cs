using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using LORVAVEX.Common;
using LORVAVEX.Common.Processor;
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
            public readonly List<string> Asked = new List<string>();
            public readonly Dictionary<string, object> Models = new Dictionary<string, object>();

            public T Get<T>(string modelName)
            {
                Asked.Add(modelName);
                object model;
                return Models.TryGetValue(modelName, out model) ? (T)model : default(T);
            }

            public bool Exists(string modelName)
            {
                return Models.ContainsKey(modelName);
            }

            public IEnumerable<Tuple<int, bool>> GetAvailableYearsFor(SchoolType schoolType)
            {
                return Enumerable.Empty<Tuple<int, bool>>();
            }
        }

        private static List<Student> Students(int count)
        {
            Composition.Compose(new[] { typeof(Student), typeof(EventAggregator) });
            var clazz = new Class(new SchoolYear(new School(SchoolType.Gimnazjum), 2015), 'A');
            return Enumerable.Range(0, count).Select(_ => new Student(clazz)).ToList();
        }

        private static LORVAVEXProcessor Processor(List<Issue> issues)
        {
            return new LORVAVEXProcessor { Models = new ModelHelpers(new RecordingRegistry()), IssueCallback = issues.Add };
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

            var result = Processor(issues).ProcessGroup(new SimpleStudentGroup { Students = students }, s => scores[s], s => 0.0);

            // residuals: six 1s and five 3s -> mean 23/11; variance of the mean = m2 / (10 * 11)
            var residuals = scores.Values.Where(v => v != null).Select(v => v.Value).ToList();
            var mean = residuals.Average();
            var sd = Math.Sqrt(residuals.Sum(r => (r - mean) * (r - mean)) / (10 * 11));
            Assert.Equal(11, result.Count);
            Assert.Equal(mean, result.LORVAVEX, 10);
            Assert.Equal(1.64 * sd, result.Ci90, 10);
            Assert.Equal(1.96 * sd, result.Ci95, 10);
            Assert.Empty(issues);
        }

        [Fact]
        public void ProcessGroupOfFewerThanTenStudentsReportsTheHeadcountAndEmptyGroupThrows()
        {
            var students = Students(2);
            var issues = new List<Issue>();
            var processor = Processor(issues);

            var result = processor.ProcessGroup(new SimpleStudentGroup { Students = students }, s => s == students[0] ? 1.0 : 3.0, s => 0.0);

            Assert.Equal(2.0, result.LORVAVEX, 10);
            Assert.Equal(1.64, result.Ci90, 10);
            Assert.Equal(1.96, result.Ci95, 10);
            Assert.Equal(DataIssue.IssueCodes.InsufficientHeadcount, Assert.IsType<DataIssue>(Assert.Single(issues)).Code);
            Assert.Throws<InvalidOperationException>(() => processor.ProcessGroup(new SimpleStudentGroup { Students = new Student[0] }, s => 1.0, s => 1.0));
        }

        [Fact]
        public void ModelKeysCarryScaleSegmentSpecializationAndExtraYear()
        {
            var registry = new RecordingRegistry();
            var helpers = new ModelHelpers(registry);
            var gim = new TestExam("gh", Exam.ExamLevel.Gim);
            var mat = new TestExam("mma", Exam.ExamLevel.Mat);

            helpers.PredictedScores(2012, 2015, gim, "100/15", SchoolType.Gimnazjum);
            helpers.PredictedScores(2011, 2015, gim, "raw", SchoolType.Gimnazjum);
            helpers.PredictedScores(2012, 2015, mat, "", SchoolType.Liceum);
            helpers.PredictedScores(2010, 2015, mat, "100/15", SchoolType.Technikum);
            helpers.Corrections(2012, 2015, gim, "100/15", SchoolType.Gimnazjum);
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
            students[0].Class.SetTraits(provider.Traits.OfType<IStaticTrait>());

            Assert.Equal(StudentSex.M, sex.Convert("m", null));
            Assert.Equal(StudentSex.M, sex.Convert("0", null));
            Assert.Equal(StudentSex.K, sex.Convert("1", null));
            Assert.Equal(StudentSex.K, sex.Convert("F", null));
            Assert.False(sex.IsValid("", null));

            students[0][sex.ID] = StudentSex.K;
            students[1][sex.ID] = StudentSex.M;
            var group = new SimpleStudentGroup { Students = students, Label = "3A" };
            var grouping = provider.Groupings.Single();

            var groups = grouping.Group(group, true).ToList();
            Assert.Equal(new[] { "K", "M" }, groups.Take(2).Select(g => g.Label));
            Assert.Equal(new[] { 1, 1, 1 }, groups.Select(g => g.StudentCount));

            students[2][sex.ID] = StudentSex.K;
            Assert.Equal(2, grouping.Group(group, true).Count());
        }
    }
}
