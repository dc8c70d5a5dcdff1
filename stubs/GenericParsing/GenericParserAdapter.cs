// Stand-in for GenericParsing's GenericParserAdapter: reads delimited text into a DataTable of string columns.
// Only the members LORVAVEX calls, written from its callers; the parsing is handed on to CsvHelper.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace LORVAVEX.Modules.Importer.Readers.GenericParsing
{
    public class GenericParserAdapter : IDisposable
    {
        private TextReader _dataSource;

        public char? ColumnDelimiter { get; set; }

        public bool FirstRowHasHeader { get; set; }

        /// <summary>
        /// The longest field the parser takes; a longer one is a ParsingException. 0 sets no limit.
        /// </summary>
        public int MaxBufferSize { get; set; }

        public char? TextQualifier { get; set; }

        public void SetDataSource(TextReader textReader)
        {
            _dataSource = textReader;
        }

        /// <summary>
        /// The header row (when FirstRowHasHeader) names the columns, a repeated name getting 1, 2, ... appended;
        /// cells beyond the named columns get columns named "Column{n}". Blank lines and lines starting with '#'
        /// are skipped; values are not trimmed.
        /// </summary>
        public DataTable GetDataTable()
        {
            var configuration = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = false,
                IgnoreBlankLines = true,
                AllowComments = true,
                Comment = '#',
                DetectColumnCountChanges = false
            };
            if (ColumnDelimiter.HasValue)
            {
                configuration.Delimiter = ColumnDelimiter.Value.ToString();
            }
            if (TextQualifier.HasValue)
            {
                configuration.Quote = TextQualifier.Value;
                configuration.Escape = TextQualifier.Value;
            }
            if (MaxBufferSize > 0)
            {
                configuration.MaxFieldSize = MaxBufferSize;
            }

            var table = new DataTable();
            try
            {
                using (var parser = new CsvParser(_dataSource, configuration, true))
                {
                    bool header = FirstRowHasHeader;
                    while (parser.Read())
                    {
                        string[] fields = parser.Record;
                        if (header)
                        {
                            header = false;
                            foreach (string field in fields)
                            {
                                string name = field;
                                for (int n = 1; table.Columns.Contains(name); n++)
                                {
                                    name = field + n;
                                }
                                table.Columns.Add(name, typeof(string));
                            }
                            continue;
                        }

                        while (table.Columns.Count < fields.Length)
                        {
                            table.Columns.Add(null, typeof(string));
                        }
                        DataRow row = table.NewRow();
                        for (int i = 0; i < fields.Length; i++)
                        {
                            row[i] = fields[i];
                        }
                        table.Rows.Add(row);
                    }
                }
            }
            catch (CsvHelperException ex)
            {
                throw new ParsingException(ex.Message, ex);
            }

            return table;
        }

        public void Dispose()
        {
            if (_dataSource != null)
            {
                _dataSource.Dispose();
                _dataSource = null;
            }
        }
    }
}
