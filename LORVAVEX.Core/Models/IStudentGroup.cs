using System.Collections.Generic; 

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// A named group of students. Groupings are generalized by definition, thus this interface
    /// prevents the need for using tuples.
    /// </summary>
    public interface IStudentGroup
    {
        /// <summary>
        /// Students enumerated by the group; StudentCount is expected to match their number.
        /// </summary>
        IEnumerable<Student> Students { get; }
        /// <summary>
        /// Label meant for display.
        /// </summary>
        string Label { get; }

        /// <summary>
        /// A small name safe for using as XML element name.
        /// </summary>
        string GuidName { get; }

        /// <summary>
        /// Longer text describing the group.
        /// </summary>
        string Description { get; }
        int StudentCount { get; }
    }
}
