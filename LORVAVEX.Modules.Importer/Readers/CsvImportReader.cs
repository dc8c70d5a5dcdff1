/*
 * Reads a delimited text file into a DataTable for the importer and is exported for the ".csv"
 * extension. AsDataTable, AsDataSet and GetColumnNames all go through OpenFile. OpenFile decodes
 * the file as Windows-1250 and guesses the delimiter from the first five lines. It then parses the
 * whole file with GenericParser, treating the first row as column headers, and stores the result
 * in _table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using LORVAVEX.Modules.Importer.Models;

namespace LORVAVEX.Modules.Importer.Readers
{
    [Export(".csv", typeof(IImportReader))]
    public class CsvImportReader : IImportReader, IDisposable
    {
        private FileInfo _fileInfo;
        private StreamReader _reader;
        private System.Data.DataTable _table;

        private void OpenFile()
        {
            // A missing file is reported before any path work or opening, as a
            // FileNotFoundException that carries no file name.
            if (!File.Exists(Filename))
            {
                throw new FileNotFoundException();
            }
            var filePath = Path.GetFullPath(Filename);
            if (_fileInfo != null && _table != null && _fileInfo.FullName.Equals(filePath))
            {
                // file has been opened before - no updates have been made so this information remains the same
                return;
            }
            using (var file = File.OpenRead(Filename))
            {
                Encoding encoding = Encoding.GetEncoding("Windows-1250");
                var reader = new StreamReader(file, encoding);
                var delimiters = new[] { ';', '\t', ',' };
                // Semicolon is the fallback delimiter when no candidate gives a consistent column
                // count.
                char delimiter = InferDelimiter(reader, delimiters, ';');
                using (
                    var parser =
                        new GenericParsing.GenericParserAdapter())
                {
                    // Delimiter inference has already consumed and buffered part of the stream.
                    // The file is therefore rewound and read through a fresh StreamReader, because
                    // the first reader's buffer would skip data.
                    file.Seek(0, SeekOrigin.Begin);
                    parser.SetDataSource(new StreamReader(file, encoding));
                    parser.ColumnDelimiter = delimiter;
                    parser.FirstRowHasHeader = true;
                    parser.MaxBufferSize = 4 * 1024;
                    parser.TextQualifier = '\"';
                    try
                    {
                        _table = parser.GetDataTable();
                    }
                    catch (GenericParsing.ParsingException)
                    {
                        // Parser errors are turned into an ImporterException with empty arguments,
                        // so the original parsing details are not passed on.
                        throw new ImporterException("", "");
                    }
                }
            }
        }

        /// <summary>
        /// Records, for each candidate, the column count of every non-blank line among the first
        /// five lines. Blank lines still count toward the five. It picks the first candidate in the
        /// dictionary's key order whose counts are all equal and nonzero. For example, with lines
        /// "a;b;c" and "1;2;3", semicolon gives [2,2] while tab and comma give [0,0], so semicolon
        /// wins. If no line is non-blank, every list is empty and passes the test, so the first
        /// candidate is chosen instead of the fallback.
        /// </summary>
        private char InferDelimiter(StreamReader reader, IEnumerable<char> delimiters, char fallback)
        {
            var set = new Dictionary<char, List<int>>();
            foreach (char ch in delimiters)
            {
                set[ch] = new List<int>();
            }

            foreach (var line in Lines(reader).Take(5))
            {
                if (line.Trim().Any())
                {
                    foreach (var delim in set.Keys)
                    {
                        set[delim].Add(DetermineColumnCount(delim, line));
                    }
                }
            }

            return set.Keys.Where(delim => AllItemsEqualButNotZero(set[delim])).Select(delim => (char?)(delim)).FirstOrDefault() ?? fallback;
        }

        private static int DetermineColumnCount(char delim, string line)
        {
            var parser = new GenericParsing.GenericParserAdapter();
            parser.SetDataSource(new StringReader(line));
            parser.ColumnDelimiter = delim;
            parser.FirstRowHasHeader = false;
            parser.TextQualifier = '"';
            System.Data.DataTable table;
            try
            {
                table = parser.GetDataTable();
            }
            catch (GenericParsing.ParsingException)
            {
                return 0;
            }
            var colCount = table.Columns.Count;
            // Subtracting one makes the result the number of delimiters the line holds. A line
            // without the delimiter therefore scores 0, the same as a parse failure, and either
            // case rules the candidate out.
            return colCount - 1;
        }

        private bool AllItemsEqualButNotZero(List<int> ints)
        {
            // An empty list passes here, because only a non-empty list has a first item that could
            // be zero.
            return AllItemsEqual(ints) && (!ints.Any() || ints[0] != 0);
        }

        private bool AllItemsEqual<T>(IEnumerable<T> seq)
        {
            using (var enumerator = seq.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                    return true; // Special-cased: Empty sequences
                var first = enumerator.Current;
                while (enumerator.MoveNext())
                {
                    if (!EqualityComparer<T>.Default.Equals(enumerator.Current, first))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private IEnumerable<string> Lines(StreamReader reader)
        {
            // Lines are produced lazily, so Take(5) reads no more of the stream than it needs.
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                yield return line;
            }
        }

        public void Dispose()
        {
            if (_reader != null)
            {
                _reader.Close();
            }
        }

        #region Implementation of IImportReader

        public string Filename { get; set; }

        /// <summary>
        /// Files of this type hold one table, so the dataset name passed to the other members is
        /// ignored.
        /// </summary>
        public bool UsesDatasets()
        {
            return false;
        }

        public System.Data.DataTable AsDataTable(String dataset)
        {
            OpenFile();
            return _table;
        }

        public System.Data.DataSet AsDataSet()
        {
            // Wraps the single parsed table in a new DataSet.
            return new System.Data.DataSet { Tables = { AsDataTable(null) } };
        }

        public IEnumerable<string> GetColumnNames(string dataset)
        {
            return AsDataTable(dataset).Columns.OfType<System.Data.DataColumn>().Select(c => c.ColumnName);
        }

        /// <summary>
        /// Only the reader is released. The parsed table in _table is left as it is.
        /// </summary>
        public void Reset()
        {
            if (_reader != null)
            {
                _reader.Close();
            }
            _reader = null;
        }

        #endregion
    }
}
