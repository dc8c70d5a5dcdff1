namespace LORVAVEX.Core.Models.Traits
{
    // yeah, is there a better term than value for per-student information which be quite
    // the opposite of static (and be determined on the fly)?

    /// <summary>
    /// Represents a user-defined behavior or quality of a single student (values may be automatically calculated).
    /// </summary>
    public interface IDynamicTrait : ITrait
    {
        /// <summary>
        /// Gets the value of trait for the particular student. Values are often static (like gender), but may be replaced
        /// with expression-based traits in the future, like normalized grades or scores for oral exam.
        /// </summary>
        /// <param name="student">The student.</param>
        /// <returns></returns>
        object GetValue(Student student);

        /// <summary>
        /// Determines whether this instance has value for the particular student.
        /// </summary>
        /// <param name="student">The student.</param>
        /// <returns>
        ///   <c>true</c> if the student has trait; otherwise, <c>false</c>.
        /// </returns>
        bool HasValueFor(Student student);
    }
}
