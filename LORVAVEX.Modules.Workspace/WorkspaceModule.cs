using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Modules.Workspace.Views;
using LORVAVEX.Modules.Workspace.Workspace;
using LORVAVEX.Modules.Workspace.Workspace.PanelSelection;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace
{
    /// <summary>
    /// Starts the workspace: the welcome pane is shown in the shell's workspace region, and the
    /// workspace controller is created and marked initialized before any project is created, so it
    /// receives the first ProjectCreatedEvent.
    /// </summary>
    [ModuleExport(typeof(WorkspaceModule))]
    public class WorkspaceModule : IModule
    {
        public void Initialize()
        {
            var welcomePane = ServiceLocator.Current.GetInstance<WelcomePane>();
            ServiceLocator.Current.GetInstance<IRegionManager>().RegisterViewWithRegion(RegionNames.WorkspaceRegion, () => welcomePane);

            ServiceLocator.Current.GetInstance<IWorkspaceController>().IsWorkspaceInitialized = true;

            ServiceLocator.Current.GetInstance<IDialogService>().RegisterView<ConfirmRemoveDialogView, ConfirmRemoveDialog>();

            // The workspace's own application tasks: a new school in the current project, the
            // current project's analyses tab (to add an analysis), and the analysis (presenter) view.
            var shell = ServiceLocator.Current.GetInstance<IShellViewModel>();
            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            var applicationTasks = ServiceLocator.Current.GetInstance<IApplicationTasks>();
            applicationTasks.CreateNewSchool.RegisterCommand(new DelegateCommand(
                () => eventAggregator.GetEvent<SchoolCreatedEvent>().Publish(new SchoolCreatedMsg { School = new School(SchoolType.Unknown) { Project = shell.Project } }),
                () => shell.Project != null));
            applicationTasks.AddPanel.RegisterCommand(new DelegateCommand(
                () => eventAggregator.GetEvent<OpenDocumentEvent>().Publish(new DocumentMsg { Document = new PanelsDirectory { Name = WorkspaceController.PanelsName, Panels = shell.Project.PanelModels } }),
                () => shell.Project != null));
            applicationTasks.ShowAnalysis.RegisterCommand(new DelegateCommand(
                () => eventAggregator.GetEvent<ShowAnalysisEvent>().Publish(new ShowAnalysisOpeningMsg()),
                () => shell.Project != null));
        }
    }
}
