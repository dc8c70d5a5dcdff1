/*
 * Backs a project tab. The constructor wraps the project's schools and panel models in two
 * directory objects, named by WorkspaceController constants. Three commands publish on the
 * injected aggregator: two publish one of those directories as a document to open, and one
 * publishes a ShowAnalysisOpeningMsg. The Guid is read from the project and is not stored
 * separately.
 */
using System;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Modules.Workspace.Workspace.PanelSelection;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// The project tab: the project with its schools and analyses directories. It has the project's
    /// Guid, so a project has one tab.
    /// </summary>
    public class ProjectViewModel : IGuid
    {
        public ProjectViewModel(Project project, IEventAggregator eventAggregator)
        {
            // Both arguments are required, because the directories and commands below dereference
            // them.
            if (project == null) throw new ArgumentNullException("project");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");

            Project = project;
            // The directory gets the same collection objects as the project, not copies, so
            // schools and panels added to the project appear in it.
            SchoolsDirectory = new SchoolsDirectory { Name = WorkspaceController.SchoolsName, Schools = project.Schools };
            PanelsDirectory = new PanelsDirectory { Name = WorkspaceController.PanelsName, Panels = project.PanelModels };

            // The event is fetched once here and captured by both open commands.
            var openDocumentEvent = eventAggregator.GetEvent<OpenDocumentEvent>();
            // Every execution publishes the same directory instance, so repeated opens carry the
            // same document and Guid.
            OpenSchools = new DelegateCommand(() => openDocumentEvent.Publish(new DocumentMsg { Document = SchoolsDirectory }));
            OpenPanels = new DelegateCommand(() => openDocumentEvent.Publish(new DocumentMsg { Document = PanelsDirectory }));
            ShowAnalysis = new DelegateCommand(() => eventAggregator.GetEvent<ShowAnalysisEvent>().Publish(new ShowAnalysisOpeningMsg()));
        }

        public Project Project { get; private set; }

        public Guid Guid
        {
            // The Guid is read through the project on each get, so it follows the project's
            // current Guid.
            get { return Project.Guid; }
        }

        public SchoolsDirectory SchoolsDirectory { get; private set; }

        public PanelsDirectory PanelsDirectory { get; private set; }

        public DelegateCommand OpenSchools { get; private set; }

        public DelegateCommand OpenPanels { get; private set; }

        public DelegateCommand ShowAnalysis { get; private set; }
    }
}
