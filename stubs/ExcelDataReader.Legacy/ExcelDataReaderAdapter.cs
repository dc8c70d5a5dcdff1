// Stand-in for ExcelDataReader 2.x's readers behind Excel.IExcelDataReader: wraps an ExcelDataReader 3.6.0
// reader, forwards the IDataReader members to it and builds AsDataSet's tables from it (3.6.0's DataSet add-on
// is not served).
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

        #region IDataReader, forwarded to the 3.6.0 reader

        public string GetName(int i) { return _reader.GetName(i); }
        public string GetDataTypeName(int i) { return _reader.GetDataTypeName(i); }
        public Type GetFieldType(int i) { return _reader.GetFieldType(i); }
        public object GetValue(int i) { return _reader.GetValue(i); }
        public int GetValues(object[] values) { return _reader.GetValues(values); }
        public int GetOrdinal(string name) { return _reader.GetOrdinal(name); }
        public bool GetBoolean(int i) { return _reader.GetBoolean(i); }
        public byte GetByte(int i) { return _reader.GetByte(i); }
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return _reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
        public char GetChar(int i) { return _reader.GetChar(i); }
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return _reader.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
        public Guid GetGuid(int i) { return _reader.GetGuid(i); }
        public short GetInt16(int i) { return _reader.GetInt16(i); }
        public int GetInt32(int i) { return _reader.GetInt32(i); }
        public long GetInt64(int i) { return _reader.GetInt64(i); }
        public float GetFloat(int i) { return _reader.GetFloat(i); }
        public double GetDouble(int i) { return _reader.GetDouble(i); }
        public string GetString(int i) { return _reader.GetString(i); }
        public decimal GetDecimal(int i) { return _reader.GetDecimal(i); }
        public DateTime GetDateTime(int i) { return _reader.GetDateTime(i); }
        public IDataReader GetData(int i) { return _reader.GetData(i); }
        public bool IsDBNull(int i) { return _reader.IsDBNull(i); }
        public int FieldCount { get { return _reader.FieldCount; } }
        public object this[int i] { get { return _reader[i]; } }
        public object this[string name] { get { return _reader[name]; } }
        public void Close() { _reader.Close(); }
        public DataTable GetSchemaTable() { return _reader.GetSchemaTable(); }
        public bool NextResult() { return _reader.NextResult(); }
        public bool Read() { return _reader.Read(); }
        public int Depth { get { return _reader.Depth; } }
        public bool IsClosed { get { return _reader.IsClosed; } }
        public int RecordsAffected { get { return _reader.RecordsAffected; } }
        public void Dispose() { _reader.Dispose(); }

        #endregion
    }
}
