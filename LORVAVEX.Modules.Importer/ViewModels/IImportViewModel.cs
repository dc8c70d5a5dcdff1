/*
 * View model side of the import dialog: holds the view's callbacks and signals when the import
 * ends.
 */
using LORVAVEX.Modules.Importer.Models;
using System;

namespace LORVAVEX.Modules.Importer.ViewModels
{
    public interface IImportViewModel
    {
        IImporterAction ImporterAction { get; set; }
        event EventHandler ImportFinished;
        bool ImporterDialogShowing();
    }
}
