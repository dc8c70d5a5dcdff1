/*
 * Contract for filling a table: clear it, add a caption header, then add rows of values with
 * descriptions.
 */
namespace LORVAVEX.Panels.Other
{
    public interface ITableBuilder
    {
        void Clear();
        void AddHeader(string[] captions);
        void AddRow(string[] values, string[] descriptions);
    }
}
