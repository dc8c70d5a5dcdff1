/*
 * Base for the module's group measures. Subclasses supply ID, Name and GetMeasure and share one
 * static processor; availability is tied to a single school type from 2010 on.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using LORVAVEX.Common.Processor;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using static LORVAVEX.Core.Models.ModelGroups;

namespace LORVAVEX.Modules.Matura.Measures
{
    [DataContract]
    public abstract class MatGroupMeasure : IGroupMeasure
    {
        /// <summary>
        /// A single processor is shared by every derived measure. MatLorvavexMeasure resets its
        /// IssueCallback before each group.
        /// </summary>
        protected static LORVAVEXProcessor Processor = new LORVAVEXProcessor();

        #region IGroupMeasure Members

        [Localizable(false)]
        public abstract string ID { get; }

        public abstract object GetMeasure(IStudentGroup group, System.Action<Issue> issueCallback, object context);
        public abstract string Name { get; }

        public bool IsAvailableFor(SchoolType schoolType, int year)
        {
            // For example, Liceum with 2009 gives false, and Liceum with 2010 gives true unless
            // SchoolType is overridden.
            return schoolType == SchoolType && year >= 2010;
        }

        /// <summary>
        /// Overriding this also changes what IsAvailableFor accepts.
        /// </summary>
        public virtual SchoolType SchoolType
        {
            get { return SchoolType.Liceum; }
        }

        #endregion
    }
}
