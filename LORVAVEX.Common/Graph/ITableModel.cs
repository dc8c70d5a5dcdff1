/*
 * Table model contract exposing one settable student-grouping model named Accumulator.
 */
using LORVAVEX.Common.StudentGroupingControl;

namespace LORVAVEX.Common.Graph
{
    public interface ITableModel
    {
        StudentGroupingControlModel Accumulator { get; set; }
    }
}
