/*
 * Reads an OpenDocument spreadsheet (.ods, a zip archive) into ADO.NET DataTables, one per sheet.
 * OpenFile loads content.xml and meta.xml once, then caches the parsed content, a namespace
 * manager and a flag saying whether the generator looks like Microsoft Office. Reset clears that
 * cache so the next call reads the file again. AsDataSet turns each table:table element into a
 * DataTable, skipping the header row, and GetRow and GetCell expand repeat attributes into real
 * rows and columns. AsDataTable then renames columns from the header row and drops unnamed ones.
 * GetColumnNames and IsAnyHeaderEmpty read the cached fields without calling OpenFile, so they
 * rely on an earlier AsDataSet or AsDataTable call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Ionic.Zip;
using LORVAVEX.Common.Properties;

namespace LORVAVEX.Modules.Importer.Readers
{
	/// <summary>
	/// MEF exports this reader under the ".ods" contract name, so it can be looked up by file
	/// extension.
	/// </summary>
	[Export(".ods", typeof(IImportReader))]
	public class OdsImportReader : IImportReader
	{
		/// <summary>
		/// Prefix and URI pairs registered on the namespace manager, so XPath queries can use
		/// prefixes such as "office:", "table:" and "meta:".
		/// </summary>
		private static readonly string[,] Namespaces =
			{
				{"table", "urn:oasis:names:tc:opendocument:xmlns:table:1.0"}, {"office", "urn:oasis:names:tc:opendocument:xmlns:office:1.0"}, {"style", "urn:oasis:names:tc:opendocument:xmlns:style:1.0"}, {"text", "urn:oasis:names:tc:opendocument:xmlns:text:1.0"},
				{"draw", "urn:oasis:names:tc:opendocument:xmlns:drawing:1.0"}, {"fo", "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0"}, {"dc", "http://purl.org/dc/elements/1.1/"}, {"meta", "urn:oasis:names:tc:opendocument:xmlns:meta:1.0"},
				{"number", "urn:oasis:names:tc:opendocument:xmlns:datastyle:1.0"}, {"presentation", "urn:oasis:names:tc:opendocument:xmlns:presentation:1.0"}, {"svg", "urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0"}, {"chart", "urn:oasis:names:tc:opendocument:xmlns:chart:1.0"},
				{"dr3d", "urn:oasis:names:tc:opendocument:xmlns:dr3d:1.0"}, {"math", "http://www.w3.org/1998/Math/MathML"}, {"form", "urn:oasis:names:tc:opendocument:xmlns:form:1.0"}, {"script", "urn:oasis:names:tc:opendocument:xmlns:script:1.0"},
				{"ooo", "http://openoffice.org/2004/office"}, {"ooow", "http://openoffice.org/2004/writer"}, {"oooc", "http://openoffice.org/2004/calc"}, {"dom", "http://www.w3.org/2001/xml-events"}, {"xforms", "http://www.w3.org/2002/xforms"},
				{"xsd", "http://www.w3.org/2001/XMLSchema"}, {"xsi", "http://www.w3.org/2001/XMLSchema-instance"}, {"rpt", "http://openoffice.org/2005/report"}, {"of", "urn:oasis:names:tc:opendocument:xmlns:of:1.2"},
				{"rdfa", "http://docs.oasis-open.org/opendocument/meta/rdfa#"}, {"config", "urn:oasis:names:tc:opendocument:xmlns:config:1.0"}
			};
		private FileInfo _fileInfo;
		private string _fullPath;
		private XmlNamespaceManager _namespaceManager;
		private XmlDocument _contentXml;
		/// <summary>
		/// Set to true when meta.xml has no generator entry, as well as when the generator text
		/// contains "MicrosoftOffice".
		/// </summary>
		private bool _isOdsFromExcel;

		private void OpenFile()
		{
			// Both cached values must be present to skip loading, and Reset nulls both of them.
			if ((_contentXml != null) && (_namespaceManager != null))
			{
				return;
			}

			if (Filename == null)
			{
				throw new NullReferenceException();
			}
			if (!File.Exists(Filename))
			{
				throw new FileNotFoundException();
			}

			_fullPath = Path.GetFullPath(Filename);
			// Both XML parts are loaded fully into memory, so the zip archive can be disposed
			// before any sheet is read.
			using (var zipFile = ZipFile.Read(_fullPath))
			{
				_contentXml = GetContentXmlFile(zipFile, "content.xml");
				_namespaceManager = InitializeXmlNamespaceManager(_contentXml);
				// This must come after the namespace manager is set, because CheckIfOdsFromExcel
				// queries through _namespaceManager.
				_isOdsFromExcel = CheckIfOdsFromExcel(GetContentXmlFile(zipFile, "meta.xml"));
			}
		}

		private XmlNamespaceManager InitializeXmlNamespaceManager(XmlDocument xmlDocument)
		{
			var namespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
			for (int i = 0; i < Namespaces.GetLength(0); i++)
			{
				namespaceManager.AddNamespace(Namespaces[i, 0], Namespaces[i, 1]);
			}
			return namespaceManager;
		}

		private XmlNodeList GetTableNodes(XmlDocument contentXmlDocument, XmlNamespaceManager nmsManager)
		{
			return contentXmlDocument.SelectNodes("/office:document-content/office:body/office:spreadsheet/table:table", nmsManager);
		}

		private bool CheckIfOdsFromExcel(XmlDocument metaDocument)
		{
			var generators = metaDocument.SelectNodes("/office:document-meta/office:meta/meta:generator", _namespaceManager);
			if (generators == null || generators.Count == 0)
			{
				// A file with no generator entry is handled as if Excel had written it.
				return true;
			}
			return generators[0].InnerText.Contains("MicrosoftOffice");
		}

		private XmlDocument GetContentXmlFile(ZipFile zipFile, string fileToRead)
		{
			var xmlZipFile = zipFile[fileToRead];
			var memStream = new MemoryStream();
			xmlZipFile.Extract(memStream);
			// The extracted bytes leave the stream positioned at its end, so it is rewound before
			// Load reads it.
			memStream.Seek(0, SeekOrigin.Begin);
			var contentDoc = new XmlDocument();
			// With no resolver, loading does not fetch external DTDs or entities.
			contentDoc.XmlResolver = null;
			contentDoc.Load(memStream);
			return contentDoc;
		}

		private XmlNode GetTableNode(string dataset)
		{
			// First throws InvalidOperationException when no sheet has the requested name.
			return GetTableNodes(_contentXml, _namespaceManager).Cast<XmlNode>().First(tableNode => tableNode.Attributes["table:name"].Value == dataset);
		}

		private DataTable GetSheet(XmlNode tableNode, XmlNamespaceManager nmsManager)
		{
			var sheet = new DataTable(tableNode.Attributes["table:name"].Value);
			var rows = tableNode.SelectNodes("table:table-row", nmsManager);
			// Shared by reference across GetRow calls, so each call knows where the next sheet row
			// belongs.
			int rowIndex = 0;

			//first row is header; therefore we start at 1
			for (int i = 1; i < rows.Count; i++)
			{
				GetRow(rows[i], sheet, nmsManager, ref rowIndex);
			}
			return sheet;
		}

		private void GetRow(XmlNode rowNode, DataTable sheet, XmlNamespaceManager nmsManager, ref int rowIndex)
		{
			var numberRowsRepeated = rowNode.Attributes["table:number-rows-repeated"];
			// A missing attribute gives 0, but the do-while still runs once, so 0 and "1" both
			// produce a single row.
			int repeatedRows = numberRowsRepeated == null ? 0 : Convert.ToInt32(numberRowsRepeated.Value);
			int currentRepeatedRowIndex = 0;

			do
			{
				// Pads the sheet with blank rows until its row count reaches rowIndex.
				while (sheet.Rows.Count < rowIndex)
				{
					sheet.Rows.Add(sheet.NewRow());
				}

				var row = sheet.NewRow();

				var cells = rowNode.SelectNodes("table:table-cell", nmsManager);

				int cellIndex = 0;
				foreach (XmlNode cellNode in cells)
				{
					GetCell(cellNode, row, ref cellIndex, cells.Count);
				}

				// A row with one cell element that repeats more than 10 times is dropped entirely,
				// instead of being added that many times. With a repeat of 5, five identical rows
				// are added.
				if (cells.Count == 1 && repeatedRows > 10)
				{
					break;
				}

				sheet.Rows.Add(row);
				rowIndex++;
				currentRepeatedRowIndex++;

			} while (currentRepeatedRowIndex < repeatedRows);

			// Excel ODS files have always at least one row, even if there are no columns. Then it has another row and a column with the name "Column1".
			// We check this by making sure the Sheet has more than 0 rows and if not we add empty Row and Column

			if (sheet.Rows.Count != 0)
			{
				return;
			}

			sheet.Rows.Add(sheet.NewRow());
			sheet.Columns.Add();
		}

		private void GetCell(XmlNode cellNode, DataRow row, ref int cellIndex, int numberOfCellsInRow)
		{
			var columnsRepeated = cellNode.Attributes["table:number-columns-repeated"];
			int repeatedColumns = columnsRepeated == null ? 0 : Convert.ToInt32(columnsRepeated.Value);

			DataTable sheet = row.Table;
			int currentRepeatedCellIndex = 0;
			do
			{
				// Columns are added as cells need them, so the widest data row sets the table
				// width.
				if (sheet.Columns.Count <= cellIndex)
				{
					sheet.Columns.Add();
				}

				var cellValue = ReadCellValue(cellNode);
				// The last cell in a row is skipped when it is blank and its repeat count exceeds
				// the cell count minus 2. For example, with 3 cells and a blank last cell repeated
				// 1020 times, 1020 > 1, so nothing is written. The column was already added above.
				if (String.IsNullOrWhiteSpace(cellValue) && repeatedColumns > numberOfCellsInRow - 2 && cellNode.NextSibling == null)
				{
					return;
				}
				row[cellIndex] = ReadCellValue(cellNode);
				cellIndex++;
				currentRepeatedCellIndex++;
			} while (currentRepeatedCellIndex < repeatedColumns);
		}

		private string ReadCellValue(XmlNode cell)
		{
			// Numeric-style cells store their raw value in office:value. Other cells, such as
			// dates and booleans, fall back to their displayed text, and empty text gives null.
			XmlAttribute value = cell.Attributes["office:value"];
			if (value == null)
			{
				if (!String.IsNullOrEmpty(cell.InnerText))
				{
					return cell.InnerText;
				}
				return null;
			}
			return value.Value;
		}

		#region IImportReader implementations

		public string Filename { get; set; }

		public bool UsesDatasets()
		{
			return true;
		}

		/// <summary>
		/// Provides the dataset as DataTable.
		/// </summary>
		/// <param name="dataset">The desired <see cref="DataTable"/> to retrieve of the ods file.</param>
		/// <returns><see cref="DataTable"/> which represents the datasheet by given name.</returns>
		/// <exception cref="NullReferenceException" > is the ods file has not been specified through the <see cref="Filename"/> parameter </exception>
		public DataTable AsDataTable(string dataset)
		{
			OpenFile();
			// Every sheet is rebuilt through AsDataSet, and then the sheet whose name equals
			// dataset is picked.
			DataTable table = AsDataSet().Tables.Cast<DataTable>().FirstOrDefault(table1 => table1.TableName.Equals(dataset));

			// Null headers are kept so that each position lines up with its column index.
			var columnNamesWithNullValues = GetColumnNamesWithNullValues(dataset).ToList();

			// For Excel files the last column is left out of renaming and removed at the end.
			var cellsInRowToSkip = _isOdsFromExcel ? 1 : 0;
			var numberOfEmptyHeaderNames = 0;
			// Example: headers ["Id", null, "Name"] in a non-Excel file become "Id",
			// placeholder+"0", "Name". The loop below then removes the placeholder column.
			for (int i = 0; i < (table.Columns.Count - cellsInRowToSkip); i++)
			{
				if (i < columnNamesWithNullValues.Count && !String.IsNullOrEmpty(columnNamesWithNullValues[i]))
				{
					table.Columns[i].ColumnName = columnNamesWithNullValues[i];
				}
				else
				{
					table.Columns[i].ColumnName = Resources.OdsImportReader_AsDataTable_EmptyHeader + numberOfEmptyHeaderNames;
					numberOfEmptyHeaderNames++;
				}
			}

			// The loop runs backwards so that RemoveAt does not shift columns not yet visited.
			// Matching uses Contains on the placeholder text.
			for (int i = (table.Columns.Count - cellsInRowToSkip) - 1; i >= 0; i--)
			{
				if (table.Columns[i].ColumnName.Contains(Resources.OdsImportReader_AsDataTable_EmptyHeader))
				{
					table.Columns.RemoveAt(i);
				}
			}
			if (_isOdsFromExcel)
			{
				table.Columns.RemoveAt(table.Columns.Count - 1);
			}
			return table;
		}

		public DataSet AsDataSet()
		{
			OpenFile();

			// The DataSet is named after the file name without its directory.
			var retval = new DataSet(Path.GetFileName(_fullPath));

			var tableNodes = GetTableNodes(_contentXml, _namespaceManager);

			foreach (XmlNode tableNode in tableNodes)
			{
				retval.Tables.Add(GetSheet(tableNode, _namespaceManager));
			}

			return retval;
		}

		public IEnumerable<string> GetColumnNames(string dataset)
		{
			// Blank header cells read as null and are dropped, so positions here no longer match
			// column indexes.
			return GetColumnNamesWithNullValues(dataset).Where(header => header != null);
		}

		public void Reset()
		{
			// Filename and _isOdsFromExcel stay as they are, and only the cached documents are
			// cleared.
			_namespaceManager = null;
			_contentXml = null;
		}

		private IEnumerable<string> GetColumnNamesWithNullValues(string dataset)
		{
			var tableNode = GetTableNode(dataset);
			var rows = tableNode.SelectNodes("table:table-row", _namespaceManager);
			var headerCells = rows[0].SelectNodes("table:table-cell", _namespaceManager);

			// A repeated header cell counts once per repeat. For example, a blank cell with
			// number-columns-repeated="3" yields three nulls.
			var columnHeaders = headerCells.Cast<XmlNode>().SelectMany(headerCell => Enumerable.Repeat(ReadCellValue(headerCell),
				headerCell.Attributes["table:number-columns-repeated"] == null ? 1 : Convert.ToInt32(headerCell.Attributes["table:number-columns-repeated"].Value))).ToList();

			return columnHeaders;
		}

		public bool IsAnyHeaderEmpty(string dataset)
		{
			var tableNode = GetTableNode(dataset);
			var rows = tableNode.SelectNodes("table:table-row", _namespaceManager);
			var headerCells = rows[0].SelectNodes("table:table-cell", _namespaceManager);

			// Repeats are not expanded here, so there is one entry per cell element.
			// Whitespace-only headers count as empty.
			var columnHeaders = headerCells.Cast<XmlNode>().Select(headerCell => ReadCellValue(headerCell)).ToList();
			return columnHeaders.Any(string.IsNullOrWhiteSpace);

		}

		public void Dispose()
		{
			// The zip archive is already closed in OpenFile, so disposing only drops the cached
			// documents.
			Reset();
		}

		#endregion
	}
}
