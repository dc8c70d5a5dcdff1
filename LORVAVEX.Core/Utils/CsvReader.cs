using System.Collections.Generic;
using System.Data;
using System.Text;

namespace LORVAVEX.Core.Utils
{
    /// <summary>
    /// Reads comma separated text (as the clipboard holds it) into a table. A field may be quoted, and a
    /// quote inside a quoted field is written twice.
    /// </summary>
    public class CsvReader
    {
        private readonly string _text;

        public CsvReader(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Builds a table with one row per line. With <paramref name="firstRowIsHeader"/> the first line
        /// names the columns; otherwise they are named Column1, Column2, ...
        /// </summary>
        public DataTable CreateDataTable(bool firstRowIsHeader)
        {
            var rows = ReadRows();
            var table = new DataTable();
            var columns = 0;
            foreach (var row in rows)
                if (row.Count > columns) columns = row.Count;
            for (var i = 0; i < columns; i++)
            {
                var name = firstRowIsHeader && rows.Count > 0 && i < rows[0].Count && rows[0][i] != "" ? rows[0][i] : "Column" + (i + 1);
                table.Columns.Add(table.Columns.Contains(name) ? name + "_" + (i + 1) : name);
            }
            for (var r = firstRowIsHeader ? 1 : 0; r < rows.Count; r++)
                table.Rows.Add(rows[r].ToArray());
            return table;
        }

        private List<List<string>> ReadRows()
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < _text.Length; i++)
            {
                var c = _text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < _text.Length && _text[i + 1] == '"') field.Append(_text[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\r' || c == '\n' || c == '\0')
                {
                    if (c == '\r' && i + 1 < _text.Length && _text[i + 1] == '\n') i++;
                    row.Add(field.ToString());
                    field.Clear();
                    if (row.Count > 1 || row[0] != "") rows.Add(row);
                    row = new List<string>();
                }
                else field.Append(c);
            }
            row.Add(field.ToString());
            if (row.Count > 1 || row[0] != "") rows.Add(row);
            return rows;
        }
    }
}
