/*
 * Reads legacy .xls workbooks through NPOI and turns their sheets into DataTables. Each public
 * entry point reopens the workbook from Filename through OpenFile, so Filename must be set first.
 * ImportSheet takes column names from the first row through GetColumnNames, then copies every
 * later row cell by cell through GetCellValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using NPOI.HSSF;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using LORVAVEX.Modules.Importer.Models;
using LORVAVEX.Modules.Importer.Properties;

namespace LORVAVEX.Modules.Importer.Readers
{
	[Export(".xls", typeof(IImportReader))]
	public class NPOIExcelImportReader : IImportReader
	{
		#region IImportReader Members

		public void Dispose()
		{}

		public string Filename { get; set; }

		public IWorkbook OpenFile()
		{
			// Only names ending in .xls, in any letter case, are opened; any other name makes this
			// method return null.
			if (Filename.EndsWith(".xls", StringComparison.OrdinalIgnoreCase))
			{
				// The stream is closed on leaving this block, after the workbook has been built
				// from it.
				using (FileStream stream = new FileStream(Filename, FileMode.Open, FileAccess.Read))
				{
					try
					{
						return new HSSFWorkbook(stream);
					}
					catch (OldExcelFormatException)
					{
						// NPOI's exception for Excel 95 files is rethrown as
						// ImporterOldFormatException with a message from the resources.
						throw new ImporterOldFormatException("", Resources.NPOIExcelImportReader_OpenFile_Excel95);
					}
				}
			}
			return null;			
		}

		public bool UsesDatasets()
		{
			return true;
		}

		public DataTable AsDataTable(string dataset)
		{
			var hssfworkbook = OpenFile();
			var sheetIndex = hssfworkbook.GetSheetIndex(dataset);
			// GetSheetIndex gives a negative index for an unknown sheet name, so null is returned
			// instead of a table.
			if (sheetIndex < 0)
			{
				return null;
			}
			return ImportSheet(sheetIndex, hssfworkbook);
		}

		/// <summary>
		/// Provides the content of the excel work sheet as DataSet.
		/// This method may take a while if the work sheet contains a lot of data
		/// </summary>
		/// <returns>DataSet representation of the excel-worksheet. The 
		/// Tables-Collection of the dataset contains one table per
		/// work sheet. </returns>
		public DataSet AsDataSet()
		{
			var workbook = OpenFile();

			var dataSet = new DataSet();

			for (int i = 0; i < workbook.NumberOfSheets; i++)
			{
				DataTable dt = ImportSheet(i, workbook);
				dataSet.Tables.Add(dt);
			}
			return dataSet;
		}

		/// <summary>
		/// Turns a zero-based index into letters: 25 gives "Z", and 27 gives quotient 1 and 'B',
		/// recursing on 0 for "A", so "AB".
		/// </summary>
		public static string ExcelColumnName(int index)
		{
			int quotient = index / 26;
			char value = (char)(65 + index % 26);

			if (quotient > 0)
			{
				return ExcelColumnName(quotient - 1) + value;
			}
			else
			{
				return "" + value;
			}
		}

		private static DataTable ImportSheet(int sheetIndex, IWorkbook hssfworkbook)
		{
			var sheetTable = new DataTable();
			var sheet = hssfworkbook.GetSheetAt(sheetIndex);

			sheetTable.TableName = sheet.SheetName;

			// A sheet whose last row index is 0 (one row or none) gives a named table with no
			// columns.
			if (sheet.LastRowNum == 0)
			{
				return sheetTable;
			}

			foreach (var columnName in GetColumnNames(sheet))
			{
				sheetTable.Columns.Add(columnName);
			}

			// LastCellNum of the header row bounds every data row, so cells to the right of the
			// last header cell are dropped.
			short columnCount = sheet.GetRow(sheet.FirstRowNum).LastCellNum;

			for (int rowIndex = (sheet.FirstRowNum) + 1; rowIndex <= sheet.LastRowNum; rowIndex++)
			{
				IRow row = sheet.GetRow(rowIndex);
				DataRow dataRow = sheetTable.NewRow();

				if (row != null)
				{
					// Cells are stored by their own index j, so column j always matches header j;
					// cells before FirstCellNum stay DBNull.
					for (int j = row.FirstCellNum; j < columnCount; j++)
					{
						ICell cell = row.GetCell(j);
						if (cell != null)
						{
							dataRow[j] = GetCellValue(cell);
						}
					}
				}
				sheetTable.Rows.Add(dataRow);
			}
			return sheetTable;
		}

		public static object GetCellValue(ICell cell, CellType? type = null)
		{
			if (cell == null)
			{
				return null;
			}
			if (type == null)
			{
				type = cell.CellType;
			}
			switch (type)
			{
				case CellType.Numeric:
					return cell.NumericCellValue;

				case CellType.String:
					return cell.StringCellValue;

				case CellType.Formula:
					// Formula cells are read by their cached result type, so nothing is
					// recalculated.
					return GetCellValue(cell, cell.CachedFormulaResultType);

				case CellType.Boolean:
					return cell.BooleanCellValue;
			}
			return null;
		}

		public static IEnumerable<string> GetColumnNames(ISheet sheet)
		{
			if (sheet.LastRowNum == 0)
			{
				yield break;
			}
			var row = sheet.GetRow(sheet.FirstRowNum);
			var columnLength = row.LastCellNum;

			var columnNames = new List<string>();

			for (int i = 0; i < columnLength; i++)
			{
				var cell = row.GetCell(i);
				// An empty header cell is named by its column letter, so index 2 becomes "C".
				object value = GetCellValue(cell) ?? ExcelColumnName(i);
				var columName = value.ToString();
				// Repeated names get the first free suffix: a second "Name" becomes "Name_1", a
				// third "Name_2".
				if (columnNames.Contains(columName))
				{
					int index = 1;
					while (columnNames.Contains(columName + "_" + index))
					{
						index++;
					}
					columName = columName + "_" + index;
				}
				columnNames.Add(columName);
				yield return columName;
			}
		}

		public IEnumerable<string> GetColumnNames(string dataset)
		{
			var hssfworkbook = OpenFile();

			var sheet = hssfworkbook.GetSheet(dataset);
			return GetColumnNames(sheet);
		}

		#endregion

		public void Reset()
		{
		}
	}
}
