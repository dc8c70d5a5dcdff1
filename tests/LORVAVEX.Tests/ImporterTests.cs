/*
 * Tests the importer's file readers, its header-to-trait mapping and school-type recognition, and
 * its error paths. The CSV, binary Excel (HSSF), OOXML Excel (XSSF) and ODS readers are each fed a
 * small file written into a per-test temporary directory, and the tests check the table names, the
 * column names and the row values that come back. Several readers are used without a sheet name
 * (CSV takes null) or with one per sheet. The private helpers build the files: WriteOds packs a
 * minimal ODS zip, OdsTable and Cell produce its table XML, and Row flattens one result row for
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Importer.Models;
using LORVAVEX.Modules.Importer.Readers;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace LORVAVEX.Tests
{
    public class ImporterTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID makes the directory unique to each test class instance, and xUnit makes a
        /// new instance for every test, so tests never see each other's files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "lorvavex-importer-" + Guid.NewGuid().ToString("N"));

        public ImporterTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete removes every file the test wrote, together with the directory.
            Directory.Delete(_dir, true);
        }

        private string PathOf(string name)
        {
            return Path.Combine(_dir, name);
        }

        private static object[] Row(DataTable table, int index)
        {
            // ItemArray holds the row's values in column order, so a test can compare a whole row
            // against one object array.
            return table.Rows[index].ItemArray;
        }

        #region readers

        [Theory]
        [InlineData(";")]
        [InlineData("\t")]
        public void CsvReaderFindsTheSeparatorAndReadsHeaderAndCells(string separator)
        {
            var file = PathOf("wyniki.csv");
            // The third line is empty and joins to a blank line; the expected table has two rows,
            // so the reader is expected to skip it. The last cell is quoted and holds the
            // separator, e.g. "3;0" with quotes, and it is expected back as a single unquoted cell
            // 3;0.
            var lines = new[] { new[] { "Kod ucznia", "Płeć", "GH" }, new[] { "A01", "K", "25" }, new string[0], new[] { "B02", "M", "\"3" + separator + "0\"" } };
            // The file is written in code page 1250 with a trailing line break, and the header
            // with Polish letters must come back unchanged, so the reader is expected to decode
            // that code page.
            File.WriteAllText(file, string.Join("\r\n", lines.Select(l => string.Join(separator, l))) + "\r\n", Encoding.GetEncoding(1250));

            using (var reader = new CsvImportReader { Filename = file })
            {
                // A CSV file has no sheets, so null is passed wherever a sheet name is taken.
                Assert.False(reader.UsesDatasets());
                Assert.Equal(new[] { "Kod ucznia", "Płeć", "GH" }, reader.GetColumnNames(null));
                var table = reader.AsDataTable(null);
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal(new object[] { "A01", "K", "25" }, Row(table, 0));
                Assert.Equal(new object[] { "B02", "M", "3" + separator + "0" }, Row(table, 1));
            }
        }

        [Fact]
        public void XlsReaderGivesOneTablePerSheetWithUniqueHeaders()
        {
            var file = PathOf("wyniki.xls");
            // HSSFWorkbook writes the binary .xls format. The header repeats "GH" on purpose, and
            // the value cells are a string, a number and a boolean.
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("Wyniki");
            var header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue("Kod ucznia");
            header.CreateCell(1).SetCellValue("GH");
            header.CreateCell(2).SetCellValue("GH");
            var row = sheet.CreateRow(1);
            row.CreateCell(0).SetCellValue("A01");
            row.CreateCell(1).SetCellValue(25);
            row.CreateCell(2).SetCellValue(true);
            // An empty second sheet checks that it still yields a table and that sheet order is
            // kept.
            workbook.CreateSheet("Pusty");
            using (var stream = File.Create(file))
            {
                workbook.Write(stream);
            }

            var reader = new NPOIExcelImportReader { Filename = file };
            Assert.Equal(new[] { "Wyniki", "Pusty" }, reader.AsDataSet().Tables.Cast<DataTable>().Select(t => t.TableName));
            // The duplicate header is expected as GH_1, so column names in a table stay unique.
            Assert.Equal(new[] { "Kod ucznia", "GH", "GH_1" }, reader.GetColumnNames("Wyniki"));
            var table = reader.AsDataTable("Wyniki");
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("A01", table.Rows[0]["Kod ucznia"]);
            // The numeric cell's stored type is not pinned down here; Convert.ToInt32 accepts
            // either a number or a numeric string.
            Assert.Equal(25, Convert.ToInt32(table.Rows[0]["GH"]));
            // A boolean cell is expected as the text bool.TrueString ("True"), not as a bool.
            Assert.Equal(bool.TrueString, table.Rows[0]["GH_1"]);
        }

        [Fact]
        public void XlsxReaderGivesSheetsColumnsAndNativeValues()
        {
            var file = PathOf("wyniki.xlsx");
            // XSSFWorkbook writes the .xlsx format, which this test reads with ExcelImportReader
            // rather than the NPOI reader.
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Arkusz1");
            var header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue("Kod ucznia");
            header.CreateCell(1).SetCellValue("GH");
            var row = sheet.CreateRow(1);
            row.CreateCell(0).SetCellValue("A01");
            row.CreateCell(1).SetCellValue(25);
            var second = workbook.CreateSheet("Arkusz2");
            second.CreateRow(0).CreateCell(0).SetCellValue("Nazwa szkoły");
            second.CreateRow(1).CreateCell(0).SetCellValue("SP1");
            using (var stream = File.Create(file))
            {
                workbook.Write(stream);
            }

            using (var reader = new ExcelImportReader { Filename = file })
            {
                // Unlike the CSV reader, this reader works with sheets, so callers pass a sheet
                // name.
                Assert.True(reader.UsesDatasets());
                Assert.Equal(new[] { "Arkusz1", "Arkusz2" }, reader.AsDataSet().Tables.Cast<DataTable>().Select(t => t.TableName));
                Assert.Equal(new[] { "Kod ucznia", "GH" }, reader.GetColumnNames("Arkusz1"));
                Assert.Equal(new[] { "Nazwa szkoły" }, reader.GetColumnNames("Arkusz2"));
                var table = reader.AsDataTable("Arkusz1");
                // The value 25 comes back as the double 25.0, so this reader keeps native cell
                // types, whereas the ODS reader returns text.
                Assert.Equal(new object[] { "A01", 25.0 }, Row(table, 0));
            }
        }

        /// <summary>
        /// Writes a minimal ODS package: the mimetype entry, content.xml holding the given table
        /// fragments inside the spreadsheet body, and meta.xml. When generator is null, meta.xml
        /// has no generator element.
        /// </summary>
        private void WriteOds(string file, string generator, params string[] tables)
        {
            var content =
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" " +
                "xmlns:table=\"urn:oasis:names:tc:opendocument:xmlns:table:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\">" +
                "<office:body><office:spreadsheet>" + string.Concat(tables) + "</office:spreadsheet></office:body></office:document-content>";
            var meta =
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<office:document-meta xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" " +
                "xmlns:meta=\"urn:oasis:names:tc:opendocument:xmlns:meta:1.0\"><office:meta>" +
                (generator == null ? "" : "<meta:generator>" + generator + "</meta:generator>") +
                "</office:meta></office:document-meta>";
            using (var zip = new ZipFile())
            {
                zip.AddEntry("mimetype", "application/vnd.oasis.opendocument.spreadsheet");
                zip.AddEntry("content.xml", content, Encoding.UTF8);
                zip.AddEntry("meta.xml", meta, Encoding.UTF8);
                zip.Save(file);
            }
        }

        /// <summary>
        /// Builds one table:table element with a row per string array. A cell that parses as an
        /// invariant-culture number becomes a float cell with office:value, while its displayed
        /// text uses a comma; any other text becomes a string cell.
        /// </summary>
        private static string OdsTable(string name, params string[][] rows)
        {
            return "<table:table table:name=\"" + name + "\">" + string.Concat(rows.Select(cells =>
                "<table:table-row>" + string.Concat(cells.Select(cell =>
                {
                    double number;
                    // For example, "25.5" gives office:value="25.5" and displayed text "25,5",
                    // while "A01" fails to parse and goes through Cell.
                    return double.TryParse(cell, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)
                        ? "<table:table-cell office:value-type=\"float\" office:value=\"" + cell + "\"><text:p>" + cell.Replace('.', ',') + "</text:p></table:table-cell>"
                        : Cell(cell);
                })) + "</table:table-row>")) + "</table:table>";
        }

        [Fact]
        public void OdsReaderReadsEachSheetWithItsOwnHeader()
        {
            var file = PathOf("wyniki.ods");
            WriteOds(file, "LibreOffice/7.4",
                OdsTable("S1", new[] { "Kod ucznia", "GH" }, new[] { "A01", "25.5" }, new[] { "A02", "30" }),
                OdsTable("S2", new[] { "Nazwa szkoły" }, new[] { "SP1" }));

            // Each sheet is read with its own first row as the header, so S1 and S2 have different
            // columns.
            using (var reader = new OdsImportReader { Filename = file })
            {
                Assert.Equal(new[] { "S1", "S2" }, reader.AsDataSet().Tables.Cast<DataTable>().Select(t => t.TableName));
                var first = reader.AsDataTable("S1");
                var second = reader.AsDataTable("S2");
                Assert.Equal(new[] { "Kod ucznia", "GH" }, first.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new[] { "Nazwa szkoły" }, second.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // "25.5" comes back with a dot, so the reader is expected to take office:value
                // rather than the comma text shown in the cell.
                Assert.Equal(new object[] { "A01", "25.5" }, Row(first, 0));
                Assert.Equal(new object[] { "A02", "30" }, Row(first, 1));
                Assert.Equal(new object[] { "SP1" }, Row(second, 0));
            }
        }

        [Fact]
        public void OdsReaderKeepsRepeatedAndExtraCellsUnderTheirHeaders()
        {
            var file = PathOf("luki.ods");
            // number-columns-repeated stands for that many cells. empty3 fills three positions,
            // and rest pads a row with 1000 empty cells, as spreadsheet programs do at a row's
            // end.
            const string empty3 = "<table:table-cell table:number-columns-repeated=\"3\"/>";
            const string rest = "<table:table-cell table:number-columns-repeated=\"1000\"/>";
            // After the repeats are expanded, the header is "Kod ucznia" at position 0, empty at 1
            // to 3 and GH at 4. The A01 row has 1, 2 and 3 at positions 1 to 3 and 25 at 4, and
            // the A02 row has 30 at position 4.
            WriteOds(file, "LibreOffice/7.4",
                "<table:table table:name=\"S1\">" +
                "<table:table-row>" + Cell("Kod ucznia") + empty3 + Cell("GH") + rest + "</table:table-row>" +
                "<table:table-row>" + Cell("A01") + Cell("1") + Cell("2") + Cell("3") + Cell("25") + rest + "</table:table-row>" +
                "<table:table-row>" + Cell("A02") + empty3 + Cell("30") + rest + "</table:table-row></table:table>",
                OdsTable("S2", new[] { "Kod ucznia" }, new[] { "A03", "uwaga" }));

            using (var reader = new OdsImportReader { Filename = file })
            {
                var first = reader.AsDataTable("S1");
                // The empty header cells and the 1000 trailing ones are expected to add no
                // columns.
                Assert.Equal(new[] { "Kod ucznia", "GH" }, first.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // Values under the headerless positions 1 to 3 are dropped, and 25 stays under GH,
                // which shows that repeats are counted as positions.
                Assert.Equal(new object[] { "A01", "25" }, Row(first, 0));
                Assert.Equal(new object[] { "A02", "30" }, Row(first, 1));
                var second = reader.AsDataTable("S2");
                Assert.Equal(new[] { "Kod ucznia" }, second.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // The extra "uwaga" cell, which has no header above it, is dropped from the row.
                Assert.Equal(new object[] { "A03" }, Row(second, 0));
            }
        }

        /// <summary>
        /// Builds a single string-typed ODS cell whose text is the value as given; the value is not
        /// escaped.
        /// </summary>
        private static string Cell(string value)
        {
            return "<table:table-cell office:value-type=\"string\"><text:p>" + value + "</text:p></table:table-cell>";
        }

        #endregion

        #region mapping suggestions and school types

        /// <summary>
        /// Headers are expected to match after trimming and ignoring case and punctuation, e.g. "
        /// Wynik_GH-H (Proc) " becomes gim.score.gh-h@percent. The schoolType flag changes what
        /// "sp" means, from a score column to a school-type value, and an unknown header gives
        /// null.
        /// </summary>
        [Theory]
        [InlineData("  Wynik_GH-H (Proc) ", false, "gim.score.gh-h@percent")]
        [InlineData("Płeć", false, "common.student_sex")]
        [InlineData("dys", false, "sp.dyslexia")]
        [InlineData("sp", false, "sp.score@raw")]
        [InlineData("sp", true, "common.importer.schooltype.sp")]
        [InlineData("Xyz", false, null)]
        public void ResolveColumnMapsRealHeadersToTraitIds(string header, bool schoolType, string expected)
        {
            Assert.Equal(expected, HardcodedMappingSuggestions.ResolveColumn(header, schoolType));
        }

        /// <summary>
        /// The importer's own traits are offered as the view model offers them; each is suggested for its header.
        /// </summary>
        [Fact]
        public void SuggestTraitsKeysKnownColumnsByTheirOwnText()
        {
            var code = StaticTrait.CreateTextTrait("common.student_code", "Kod ucznia");
            // The student code trait is added beside the importer's own traits, as the view model
            // offers them.
            var traits = ImporterTraits.Traits.Cast<IStaticTrait>().Concat(new[] { code }).ToList();

            var suggestions = new HardcodedMappingSuggestions().SuggestTraits(
                new List<string> { "Kod ucznia", "Kod szkoły", "Nazwa szkoły", "Rocznik", "Klasa", "Typ szkoły", "GH", "Xyz" }, traits);

            // The keys are expected in the order the headers were given. GH and Xyz get no entry
            // even though they are among the headers.
            Assert.Equal(new[] { "Kod ucznia", "Kod szkoły", "Nazwa szkoły", "Rocznik", "Klasa", "Typ szkoły" }, suggestions.Keys);
            // Assert.Same demands the very trait instance that was offered, not an equal copy.
            Assert.Same(code, suggestions["Kod ucznia"]);
            Assert.Same(ImporterTraits.SchoolCode, suggestions["Kod szkoły"]);
            Assert.Same(ImporterTraits.SchoolName, suggestions["Nazwa szkoły"]);
            Assert.Same(ImporterTraits.SchoolYear, suggestions["Rocznik"]);
            Assert.Same(ImporterTraits.ClassSymbol, suggestions["Klasa"]);
            Assert.Same(ImporterTraits.SchoolType, suggestions["Typ szkoły"]);
        }

        [Theory]
        [InlineData("Szkoła Podstawowa nr 5", SchoolType.Podstawowa)]
        [InlineData("GIMNAZJUM nr 2", SchoolType.Gimnazjum)]
        [InlineData("I Liceum Ogólnokształcące", SchoolType.Liceum)]
        [InlineData("Technikum Mechaniczne", SchoolType.Technikum)]
        public void SchoolTypeTraitRecognisesTheTypeInFreeText(string text, SchoolType expected)
        {
            // The type is expected to be found anywhere in the text and regardless of case, as
            // "GIMNAZJUM nr 2" shows; null is passed as the second argument.
            Assert.True(ImporterTraits.SchoolType.IsValid(text, null));
            Assert.Equal(expected, ImporterTraits.SchoolType.Convert(text, null));
        }

        [Fact]
        public void SchoolTypeTraitRejectsTextWithoutAType()
        {
            // Text naming no recognised type fails IsValid, and Convert then throws
            // FormatException rather than returning a default.
            Assert.False(ImporterTraits.SchoolType.IsValid("Zespół Szkół nr 1", null));
            Assert.Throws<FormatException>(() => ImporterTraits.SchoolType.Convert("Zespół Szkół nr 1", null));
        }

        #endregion

        #region error paths

        [Fact]
        public void OldExcelFormatIsReportedWithItsOwnMessage()
        {
            var file = PathOf("stary.xls");
            // An OLE2 container holding a single 64-byte stream named "Book" is written instead of
            // a real workbook.
            var fs = new POIFSFileSystem();
            fs.CreateDocument(new MemoryStream(new byte[64]), "Book");
            using (var stream = File.Create(file))
            {
                fs.WriteFileSystem(stream);
            }

            var e = Assert.Throws<ImporterOldFormatException>(() => new NPOIExcelImportReader { Filename = file }.AsDataSet());
            // This exception carries an empty Error, and its message starts with a newline
            // followed by the old-format text.
            Assert.Equal("", e.Error);
            Assert.StartsWith("\nWybrany plik jest w formacie Excel 95.", e.Message);
        }

        [Fact]
        public void CsvFieldLongerThanTheBufferIsAnImporterException()
        {
            var file = PathOf("dlugi.csv");
            // The second field is 5000 characters long; the reader is expected to report this as
            // its own ImporterException rather than let another exception escape.
            File.WriteAllText(file, "Kod;Opis\r\nA01;" + new string('x', 5000) + "\r\n", Encoding.GetEncoding(1250));

            Assert.Throws<ImporterException>(() => new CsvImportReader { Filename = file }.AsDataTable(null));
        }

        [Fact]
        public void MissingFilesAreFileNotFound()
        {
            var missing = PathOf("brak");
            // Each reader is expected to raise FileNotFoundException for a missing path. The CSV
            // reader is called through AsDataTable and the others through AsDataSet.
            Assert.Throws<FileNotFoundException>(() => new CsvImportReader { Filename = missing + ".csv" }.AsDataTable(null));
            Assert.Throws<FileNotFoundException>(() => new ExcelImportReader { Filename = missing + ".xlsx" }.AsDataSet());
            Assert.Throws<FileNotFoundException>(() => new OdsImportReader { Filename = missing + ".ods" }.AsDataSet());
        }

        [Fact]
        public void ExcelReaderRefusesAFileThatIsNotExcel()
        {
            var file = PathOf("wyniki.txt");
            // Text with a .txt name makes ExcelImportReader throw IOException with exactly this
            // message.
            File.WriteAllText(file, "Kod;GH");

            var e = Assert.Throws<IOException>(() => new ExcelImportReader { Filename = file }.AsDataSet());
            Assert.Equal("It's not an Excel file", e.Message);
        }

        [Fact]
        public void UnknownSheetGivesNoTable()
        {
            var xls = PathOf("wyniki.xls");
            var workbook = new HSSFWorkbook();
            workbook.CreateSheet("Wyniki").CreateRow(0).CreateCell(0).SetCellValue("Kod");
            using (var stream = File.Create(xls))
            {
                workbook.Write(stream);
            }

            // Asking for a sheet that does not exist gives null instead of an exception.
            Assert.Null(new NPOIExcelImportReader { Filename = xls }.AsDataTable("Brak"));
        }

        #endregion
    }
}
