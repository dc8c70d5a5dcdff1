/*
 * Turns a processor result for a student group into a display string of a value and an interval,
 * and chooses between the result's Ci90 and Ci95 for the interval. The abstract base's GetMeasure
 * points the shared static Processor's IssueCallback at the caller's callback, runs ProcessGroup
 * with the subclass's Exam and Scale, and then asks GetConfidenceFactor when the context is a
 * StudentGroupingControlModel. Two exported subclasses use MMAExam on the 100/15 scale. The LO one
 * shows "-" for groups with Technikum sources, and the T one does the same for Liceum sources. An
 * extension gives IMatDescriptive a year check based on its own FromYear.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.Serialization;
using LORVAVEX.Common.Processor;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using static LORVAVEX.Core.Models.ModelGroups;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Matura.Exams;
using LORVAVEX.Modules.Matura.Properties;


namespace LORVAVEX.Modules.Matura.Measures
{
    [DataContract]
    public abstract class MatLorvavexMeasure : MatGroupMeasure
    {
        public abstract Exam Exam { get; }

        [Localizable(false)]
        public abstract string Scale { get; }

        /// <summary>
        /// Returns null for an empty group and "-" when the processor gives no result. Otherwise it
        /// returns "LORVAVEX ± interval" with one decimal each; for example, 1.234 and 2.06 give "1.2 ±
        /// 2.1". The decimal separator follows the current culture.
        /// </summary>
        public override object GetMeasure(IStudentGroup group, System.Action<Issue> issueCallback, object context)
        {
            if (!group.Students.Any())
            {
                return null;// No students.
            }
            // The processor is one static instance for all measures, so the callback is set just
            // before ProcessGroup to route this group's issues to this caller.
            Processor.IssueCallback = issueCallback;
            var result = Processor.ProcessGroup(group, Exam, Scale);
            if (result == null || result.Count == 0)
            {
                return "-"; // "-" means "no data".
            }

            var model = context as StudentGroupingControlModel;
            // Without a StudentGroupingControlModel context, the interval is always Ci90.
            var confidenceFactor = model == null ? result.Ci90 : GetConfidenceFactor(group, result, model);
            return string.Format("{0:F1} ± {1:F1}", result.LORVAVEX, confidenceFactor);
        }

        private double GetConfidenceFactor(IStudentGroup group, ProcessingResult result, StudentGroupingControlModel context)
        {

            var simpleGroup = group as SimpleStudentGroup;
            // Checks the wrapped source of a SimpleStudentGroup, while the next lambda checks a
            // SourceStudentGroup directly. Both accept only a school year, school or project.
            var isSimpleGroup = (Func<SimpleStudentGroup, bool>)
                                (g => g != null && (g.Source.Source is SchoolYear || g.Source.Source is School ||
                                                    g.Source.Source is Project));

            var isSourceGroupSchoolYearOrMore = (Func<SourceStudentGroup, bool>) 
                                                (g => g != null && (g.Source is SchoolYear || g.Source is School || g.Source is Project));

            // IsSeparate is nullable, and this test passes only when it is exactly false. If any
            // selected source is a school year, school or project and the sources' counts add up
            // to this group's count, Ci95 is used. For example, sources of 120 and 80 with a
            // simple group of 200 give Ci95.
            if (!context.IsSeparate == true && context.IsSeparate != null &&
                context.Sources.Any(source => isSourceGroupSchoolYearOrMore(source as SourceStudentGroup)))
            {
                if (simpleGroup != null && context.Sources.Sum(g => g.StudentCount) == simpleGroup.StudentCount)
                {
                    return result.Ci95;
                }
            }

            // Groups that are not a SimpleStudentGroup, or have no single Source, fall back to
            // Ci90.
            if (simpleGroup == null || simpleGroup.Source == null)
            {
                return result.Ci90;
            }

            //various groupings give a different ci factor
            if (!(context.CurrentStudentGrouping is NoGrouping || context.CurrentStudentGrouping is SchoolGrouping ||
                  context.CurrentStudentGrouping is SchoolYearGrouping))
            {
                // Reached for any grouping other than none, school or school year.
                return result.Ci90;
            }

            //if it's school year or more - 1.95 factor is appropriate
            if (isSimpleGroup(simpleGroup))
            {
                // Ci95 applies only when the single source wraps a school year, school or project;
                // any other source kind falls through to Ci90.
                return result.Ci95;
            }

            return result.Ci90;
        }
    }


    [Export(typeof (IGroupMeasure))]
    [DataContract]
    public class MatLorvavexMMA10015LO : MatLorvavexMeasure
    {
        public override string Name
        {
            get { return Resources.MatLorvavexMMA10015LO_Name_LORVAVEX_MMA_LO_100_15; }
        }

        public override string ID
        {
            get { return "mat.lorvavex.mma.L.10015"; }
        }

        public override Exam Exam
        {
            get { return new MMAExam(); }
        }

        public override string Scale
        {
            get { return "100/15"; }
        }

        public override object GetMeasure(IStudentGroup group, System.Action<Issue> issueCallback, object context)
        {
            // A group that includes a Technikum source is shown as "-" without running the
            // processor.
            if (!MatMeasureUtil.MeasureValidForGroup(group, SchoolType.Technikum))
            {
                return "-";
            }
            return base.GetMeasure(group, issueCallback, context);
        }
    }
    [Export(typeof (IGroupMeasure))]
    [DataContract]
    public class MatLorvavexMMA10015T : MatLorvavexMeasure
    {
        public override string Name
        {
            get { return Resources.MatLorvavexMMA10015T_Name_LORVAVEX_MMA_T_100_15; }
        }

        public override string ID
        {
            get { return "mat.lorvavex.mma.T.10015"; }
        }

        public override Exam Exam
        {
            get { return new MMAExam(); }
        }

        public override string Scale
        {
            get { return "100/15"; }
        }

        public override object GetMeasure(IStudentGroup group, System.Action<Issue> issueCallback, object context)
        {
            // Mirror of the LO check: groups that include a Liceum source are rejected.
            if (!MatMeasureUtil.MeasureValidForGroup(group, SchoolType.Liceum))
            {
                return "-";
            }
            return base.GetMeasure(group, issueCallback, context);
        }

        /// <summary>
        /// Overriding this makes IsAvailableFor accept Technikum instead of Liceum.
        /// </summary>
        public override SchoolType SchoolType
        {
            get { return SchoolType.Technikum; }
        }
    }

    public static class MatLORVAVEXExtensions
    {
        /// <summary>
        /// Same test as IsAvailableFor, but uses the measure's own FromYear instead of the fixed
        /// 2010.
        /// </summary>
        public static bool IsDescriptiveAvailableFor(this IMatDescriptive measure, SchoolType type, int year)
        {
            return type == measure.SchoolType && year >= measure.FromYear;
        }
    }
}
