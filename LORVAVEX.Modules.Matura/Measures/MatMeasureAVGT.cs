/*
 * Specializes the Average group measure for technikum. ID gains ".t", Name gains a localized
 * suffix, and the result becomes "-" when MatMeasureUtil rejects the group. Subclasses only assign
 * _trait.
 */
#region

using System;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models;
using static LORVAVEX.Core.Models.GroupMeasures.DescriptiveStatistics;
using LORVAVEX.Modules.Matura.Properties;

#endregion

namespace LORVAVEX.Modules.Matura.Measures
{
    [DataContract]
    public class MatMeasureAVGT : Average, IMatDescriptive
    {
        /// <summary>
        /// The return type is object, so a caller gets either "-" or the value computed by Average.
        /// </summary>
        public override object GetMeasure(IStudentGroup group, Action<Issue> issueCallback, object context)
        {
            // The argument passed here is Liceum, not this class's own SchoolType.
            if (!MatMeasureUtil.MeasureValidForGroup(@group, SchoolType.Liceum))
                return "-";
            else
                return base.GetMeasure(group, issueCallback, context);
        }

        public override string ID
        {
            get
            {
                return base.ID + ".t";
            }
        }

        public override string Name
        {
            get
            {
                return base.Name + Resources.MatLorvavexMMAProcT_Name__Technikum;
            }
        }

        public int FromYear
        {
            get
            {
                return 2010;
            }
        }

        public SchoolType SchoolType
        {
            get
            {
                return SchoolType.Technikum;
            }
        }

        /// <summary>
        /// Availability is delegated to IsDescriptiveAvailableFor, using FromYear 2010 and
        /// SchoolType Technikum from IMatDescriptive.
        /// </summary>
        public override bool IsAvailableFor(SchoolType schoolType, int year)
        {
            return this.IsDescriptiveAvailableFor(schoolType, year);
        }
    }
}
