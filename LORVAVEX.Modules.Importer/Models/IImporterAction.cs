/*
 * Callbacks that a view supplies to the import view model: showing the dialog, reporting an import
 * error, and choosing the file.
 */
using LORVAVEX.Core.Services;
using LORVAVEX.Modules.Importer.Views;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using LORVAVEX.Modules.Importer.ViewModels;

namespace LORVAVEX.Modules.Importer.Models
{
    public interface IImporterAction
    {
        // Do wykorzystania przez moduł IoC
        void ImporterAction(IImportViewModel model);
        void ErrorMessageAction(ImporterException ie);
        bool FileSelectAction();
    }
}
