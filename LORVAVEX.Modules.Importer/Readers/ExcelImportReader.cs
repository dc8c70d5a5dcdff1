/*
 * Reads Excel workbooks into ADO.NET tables, using the first row of each sheet as column names. A
 * reader comes either from the stream constructor, which picks the OpenXml or binary format from
 * its flag, or from Filename. In the Filename case, each data call opens the file lazily, choosing
 * the format by its extension. Reset closes the reader and clears all state so the next call
 * reopens the file, while Dispose only closes the reader.
 */
using System;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using Excel;

namespace LORVAVEX.Modules.Importer.Readers
{
    [Export(".xlsx", typeof(IImportReader))]
    public class ExcelImportReader : IImportReader, IDisposable
    {
        private FileInfo _fileInfo;
        private IExcelDataReader _reader;
        private Stream _stream;

        public ExcelImportReader()
        {

        }

        public ExcelImportReader(Stream stream, bool xlsx)
        {
            _stream = stream;

            if (xlsx)
                _reader = ExcelReaderFactory.CreateOpenXmlReader(stream);
            else
                _reader = ExcelReaderFactory.CreateBinaryReader(stream);

            // Makes the first row supply the DataTable column names, which GetColumnNames later
            // returns.
            _reader.IsFirstRowAsColumnNames = true;
        }

        #region IDisposable implementation

        public void Dispose()
        {
            if (_reader != null)
            {
                _reader.Close();
            }
        }

        #endregion


        private void OpenFile()
        {
            // A reader built from a stream is never reopened from Filename.
            if (_stream != null) { return; }

            if (Filename == null)
                throw new NullReferenceException();

            if (!File.Exists(Filename))
                throw new FileNotFoundException();

            string fullpath = Path.GetFullPath(Filename);
            // If the full path matches the file already open, the current reader is kept instead
            // of opening a second stream.
            if (_fileInfo != null && _fileInfo.FullName.Equals(fullpath)) { return; }

            string ext = Path.GetExtension(Filename);

            if (ext == null) { return; }

            // The extension check ignores case, so "DATA.XLSX" gets the OpenXml reader.
            string extl = ext.ToLower();
            if (extl.Equals(".xls"))
            {
                // FileShare.ReadWrite lets the file be read while another program still has it
                // open for writing.
                var stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                _reader = ExcelReaderFactory.CreateBinaryReader(stream);
                _fileInfo = new FileInfo(Filename);
            }
            else if (extl.Equals(".xlsx"))
            {
                var stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                _reader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                _fileInfo = new FileInfo(Filename);
            }
            else
            {
                throw new IOException("It's not an Excel file");
            }

            _reader.IsFirstRowAsColumnNames = true;
        }

        #region IImportReader implementation

        public string Filename { get; set; }

        public bool UsesDatasets()
        {
            return true;
        }

        public DataTable AsDataTable(string dataset)
        {
            OpenFile();
            // Matches the sheet name exactly and case-sensitively; returns null when no sheet has
            // that name.
            return _reader.AsDataSet().Tables.Cast<DataTable>().FirstOrDefault(table1 => table1.TableName.Equals(dataset));
        }

        public DataSet AsDataSet()
        {
            OpenFile();
            return _reader.AsDataSet();
        }

        public System.Collections.Generic.IEnumerable<string> GetColumnNames(string dataset)
        {
            // dataset must name an existing sheet, because the table is used here without a null
            // check.
            return AsDataTable(dataset).Columns.OfType<DataColumn>().Select(c => c.Caption);
        }

        public void Reset()
        {
            if (_reader != null)
            {
                _reader.Close();
            }

            _reader = null;
            _stream = null;
            _fileInfo = null;
        }

        #endregion
    }
}
