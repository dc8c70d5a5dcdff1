using System.Collections.Generic;
using LORVAVEX.Core.Utils;

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// A student source. These are usually <see cref="Project" /> and <see cref="School" />, but
    /// can also be <see cref="Class" />. I created this interface because I didn't wanted to implement
    /// IList and other stuff just to present an enumeration of students.
    /// </summary>
    public interface IStudentSource : IModelHelpers
    {
        /// <summary>
        /// Gets all students in this note.
        /// </summary>
        IObservableCollection<Student> AllStudents { get; }

        /// <summary>
        /// Label meant for display.
        /// </summary>
        string Label { get; }

        string Description { get; }

        /// <summary>
        /// School types found among the students of this source.
        /// </summary>
        IEnumerable<SchoolType> SchoolTypes { get; }
    }
}
