/*
 * Contract for readers that expose an import file as named tables, with the column names of each
 * table and a reset.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace LORVAVEX.Modules.Importer.Readers
{
    public interface IImportReader : IDisposable
    {
        string Filename { get; set; }

        bool UsesDatasets();

        DataTable AsDataTable(string dataset);

        DataSet AsDataSet();

        IEnumerable<string> GetColumnNames(string dataset);

        void Reset();
    }
}
