namespace LORVAVEX.Core.Models.Traits
{
    /// <summary>
    /// Represents a user-defined value kind, which is assigned before grouping and must be provided in stream of names.
    /// </summary>
    public interface IStaticTrait : ITrait
    {
        /// <summary>
        /// Converts from string to the value. Value returned can be safely injected into parameterless string.Format()-method.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        object Convert(string value, Student context);

        /// <summary>
        /// Determines whether value is correct for this instance.
        /// </summary>
        /// <param name="s">The string value.</param>
        /// <param name="context">The context.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is valid; otherwise, <c>false</c>.
        /// </returns>
        bool IsValid(string s, Student context);

        /// <summary>
        /// Formats the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        string Format(object value);
    }
}
