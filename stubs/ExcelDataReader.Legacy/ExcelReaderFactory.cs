// Stand-in for ExcelDataReader 2.x's Excel.ExcelReaderFactory: opens a binary (.xls) or OpenXml (.xlsx) workbook
// from a stream. The reading is handed on to the served ExcelDataReader 3.6.0; a file it cannot read surfaces as
// an IOException, the failure the importer's window reports as a read error.
using System.IO;
using ExcelDataReader.Exceptions;

namespace Excel
{
    public static class ExcelReaderFactory
    {
        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            try
            {
                return new ExcelDataReaderAdapter(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
            }
            catch (ExcelReaderException ex)
            {
                throw new IOException(ex.Message, ex);
            }
        }

        public static IExcelDataReader CreateOpenXmlReader(Stream fileStream)
        {
            try
            {
                return new ExcelDataReaderAdapter(ExcelDataReader.ExcelReaderFactory.CreateOpenXmlReader(fileStream));
            }
            catch (ExcelReaderException ex)
            {
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
