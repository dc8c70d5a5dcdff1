namespace LORVAVEX.Common.StudentGroupingControl
{
    /// <summary>
    /// A single read-write boolean checked state for implementing types.
    /// </summary>
    public interface ICheck
    {
        bool IsChecked
        { get; set; }
    }
}
