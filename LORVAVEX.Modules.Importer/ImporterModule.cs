/*
 * Registers a Prism module that contributes the student import command. The constructor resolves
 * its services from the service locator. It then builds ImportStudents, which, when run, gives the
 * importer action a new ImportViewModel bound to the shell's project. Initialize adds that command
 * to the application-wide ImportStudents command, and the command is enabled only while a project
 * is open.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Modules.Importer.Models;
using LORVAVEX.Modules.Importer.ViewModels;

namespace LORVAVEX.Modules.Importer
{
    [ModuleExport(typeof(ImporterModule))]
    public class ImporterModule : IModule
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IImporterAction _importerAction;
        private readonly IShellViewModel _shellViewModel;

        public ImporterModule()
        {
            _importerAction = ServiceLocator.Current.GetInstance<IImporterAction>();
            _shellViewModel = ServiceLocator.Current.GetInstance<IShellViewModel>();
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            // IsActive is set so the command counts as active when it is part of a composite
            // command that tracks activity.
            ImportStudents =
                new DelegateCommand(
                    () => _importerAction.ImporterAction(new ImportViewModel { Project = _shellViewModel.Project }),
                    CanImportExecute) { IsActive = true };
        }

        public DelegateCommand ImportStudents { get; private set; }

        public void Initialize()
        {
            var at = ServiceLocator.Current.GetInstance<IApplicationTasks>();
            at.ImportStudents.RegisterCommand(ImportStudents);
        }

        /// <summary>
        /// DelegateCommand asks this predicate whether the command may run, so the import stays
        /// disabled while the shell has no project.
        /// </summary>
        private bool CanImportExecute()
        {
            return _shellViewModel.Project != null;
        }
    }
}
