/*
 * Splits one student group into several, declaring the traits it needs and the school types it
 * allows.
 */
using System.Collections.Generic;

namespace LORVAVEX.Core.Models.Traits
{
    public interface IStudentGrouping
    {
        string Name { get; }
        IEnumerable<ITrait> RequiredTraits { get; }
        IEnumerable<SchoolType> AllowedSchoolTypes { get; }
        IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions = false);
    }
}
