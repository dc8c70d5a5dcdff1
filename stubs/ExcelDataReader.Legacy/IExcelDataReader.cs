// Stand-in for ExcelDataReader 2.x's Excel.IExcelDataReader: a reader over a workbook that gives the whole
// workbook as a DataSet. Only the members LORVAVEX calls, written from its callers.
using System.Data;

namespace Excel
{
    public interface IExcelDataReader
    {
        /// <summary>
        /// When true, AsDataSet takes each sheet's first row as the column names.
        /// </summary>
        bool IsFirstRowAsColumnNames { get; set; }

        /// <summary>
        /// One DataTable per sheet, named after the sheet.
        /// </summary>
        DataSet AsDataSet();

        void Close();
    }
}
