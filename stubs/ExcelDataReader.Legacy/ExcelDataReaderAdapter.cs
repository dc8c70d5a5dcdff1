// Stand-in for ExcelDataReader 2.x's readers behind Excel.IExcelDataReader: wraps an ExcelDataReader 3.6.0
// reader and builds AsDataSet's tables from it (3.6.0's DataSet add-on is not served).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ExcelDataReader.Exceptions;

namespace Excel
{
    internal class ExcelDataReaderAdapter : IExcelDataReader
    {
        private readonly ExcelDataReader.IExcelDataReader _reader;

        public ExcelDataReaderAdapter(ExcelDataReader.IExcelDataReader reader)
        {
            _reader = reader;
        }

        public bool IsFirstRowAsColumnNames { get; set; }

        public DataSet AsDataSet()
        {
            try
            {
                return ReadDataSet();
            }
            catch (ExcelReaderException ex)
            {
                throw new IOException(ex.Message, ex);
            }
        }

        private DataSet ReadDataSet()
        {
            // Starts again at the first sheet, so the whole workbook is read on every call.
            _reader.Reset();

            var dataSet = new DataSet();
            do
            {
                var table = new DataTable(_reader.Name);
                bool first = true;
                while (_reader.Read())
                {
                    var values = new object[_reader.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = _reader.GetValue(i) ?? DBNull.Value;
                    }

                    if (first)
                    {
                        first = false;
                        AddColumns(table, values.Length, IsFirstRowAsColumnNames ? values : null);
                        if (IsFirstRowAsColumnNames)
                        {
                            continue;
                        }
                    }

                    table.Rows.Add(values);
                }

                dataSet.Tables.Add(table);
            } while (_reader.NextResult());

            return dataSet;
        }

        /// <summary>
        /// Names the columns after the header cells; an empty header cell gets "Column{n}" and a repeated name
        /// gets "_1", "_2", ... appended.
        /// </summary>
        private static void AddColumns(DataTable table, int count, object[] header)
        {
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < count; i++)
            {
                string name = header == null || header[i] == DBNull.Value ? null : Convert.ToString(header[i]);
                if (string.IsNullOrEmpty(name))
                {
                    name = "Column" + (i + 1);
                }

                string unique = name;
                for (int n = 1; used.Contains(unique); n++)
                {
                    unique = name + "_" + n;
                }

                used.Add(unique);
                table.Columns.Add(unique, typeof(object));
            }
        }

        public void Close()
        {
            _reader.Close();
        }
    }
}
