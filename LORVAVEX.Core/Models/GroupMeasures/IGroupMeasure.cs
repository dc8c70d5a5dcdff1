/*
 * Contract for a named statistic computed over a student group, reporting problems through a
 * callback.
 */
using System;

namespace LORVAVEX.Core.Models.GroupMeasures
{
    public interface IGroupMeasure
    {
        string Name { get; }
        string ID { get; }
        object GetMeasure(IStudentGroup group, Action<Issue> issueCallback, object context);
        bool IsAvailableFor(SchoolType schoolType, int year);
    }
}
