/*
 * Plain property holder for a student group; StudentCount is set on its own and is not derived
 * from Students.
 */
using System.Collections.Generic;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Models.Traits
{
    public class SimpleStudentGroup : IStudentGroup
    {
        public IEnumerable<Student> Students { get; set; }
        public string Label { get; set; }
        public string GuidName { get; set; }
        public string Description { get; set; }
        public int StudentCount { get; set; }
        public SourceStudentGroup Source { get; set; }
        public IList<SourceStudentGroup> Sources { get; set; }
    }
}
