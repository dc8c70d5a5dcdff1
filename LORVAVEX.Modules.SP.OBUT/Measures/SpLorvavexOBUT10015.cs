/*
 * Exports a group measure that runs the shared processor over a group's SP exam results on the
 * 100/15 scale and returns the group value with its margin as text. GetMeasure returns null for a
 * group with no students and "-" when processing produces nothing; any other group yields a
 * formatted string.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.Serialization;
using LORVAVEX.Common.Processor;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Modules.SP.Common.Exams;

namespace LORVAVEX.Modules.SP.OBUT.Measures
{
    [Export(typeof(IGroupMeasure))]
    [DataContract]
    public class SpLorvavexOBUT10015 : IGroupMeasure
    {
        /// <summary>
        /// The field is static, so one processor and its IssueCallback are shared by every instance
        /// of this measure.
        /// </summary>
        protected static LORVAVEXProcessor Processor = new LORVAVEXProcessor();

        public string Name
        {
            get { return "LORVAVEX SP 100/15"; }
        }

        public string ID
        {
            get { return "obut.lorvavex.obut.10015"; }
        }

        public Exam Exam
        {
            get { return new SPExam(); }
        }

        public string Scale
        {
            get { return "100/15"; }
        }

        public object GetMeasure(IStudentGroup group, Action<Issue> issueCallback, object context)
        {
            if (group.Students.Any() == false)
                return null;

            // The callback is set before ProcessGroup runs so that issues raised during processing
            // reach this caller.
            Processor.IssueCallback = issueCallback;

            var result = Processor.ProcessGroup(group, Exam, Scale);

            if (result == null || result.Count == 0)
                return "-";

            var groupingModel = context as StudentGroupingControlModel;

            var confidence = groupingModel == null ?
                result.Ci90
                : GetConfidenceFactor(group, result, groupingModel);

            // F1 rounds to one decimal using the current culture's separator, so a value of 104.27
            // with Ci90 3.04 gives "104.3 ± 3.0".
            return string.Format("{0:F1} ± {1:F1}", result.LORVAVEX, confidence);
        }

        private double GetConfidenceFactor(IStudentGroup group, ProcessingResult result,
            StudentGroupingControlModel context)
        {
            // Returns result.Ci90 unchanged, so the printed margin is the same whether or not a
            // grouping model is passed.
            return result.Ci90;
        }


        public bool IsAvailableFor(SchoolType schoolType, int year)
        {
            // True only for primary schools from 2012 on: (Podstawowa, 2011) gives false and
            // (Podstawowa, 2012) gives true.
            return schoolType == SchoolType && !(year < 2012);
        }

        public SchoolType SchoolType
        {
            get { return SchoolType.Podstawowa; }
        }
    }
}
