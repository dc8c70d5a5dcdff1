using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Modules.Workspace.Views;
using LORVAVEX.Modules.Workspace.Workspace.PanelSelection;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Modules.Workspace.Tree
{
    /// <summary>
    /// Builds the project tree: project, then the schools directory with schools, school years and
    /// classes, then the analyses directory with its groups and analyses. The tree is built again
    /// whenever schools, years, classes or analyses are added or removed, and when the project's
    /// structure changes as after an import.
    /// </summary>
    [Export(typeof(ITreeViewModel))]
    public class TreeViewModel : ITreeViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IShellViewModel _shell;
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        [ImportingConstructor]
        public TreeViewModel(IShellViewModel shell, IEventAggregator eventAggregator)
        {
            _shell = shell;
            _eventAggregator = eventAggregator;
            Projects = new ObservableCollection<TreeNode>();
            OpenDocument = new DelegateCommand<DocumentNode>(node =>
                _eventAggregator.GetEvent<OpenDocumentEvent>().Publish(new DocumentMsg { Document = node.Document }));

            _eventAggregator.GetEvent<SchoolCreatedEvent>().Subscribe(x => Initialize());
            _eventAggregator.GetEvent<SchoolYearCreatedEvent>().Subscribe(x => Initialize());
            _eventAggregator.GetEvent<ClassCreatedEvent>().Subscribe(x => Initialize());
            _eventAggregator.GetEvent<SchoolRemovedEvent>().Subscribe(x => Initialize());
            _eventAggregator.GetEvent<SchoolYearRemovedEvent>().Subscribe(x => Initialize());
            _eventAggregator.GetEvent<ClassRemovedEvent>().Subscribe(x => Initialize());
            _eventAggregator.GetEvent<PanelCreatedEvent>().Subscribe(x => Initialize());
            _eventAggregator.GetEvent<PanelRemovedEvent>().Subscribe(x => Initialize());
            _eventAggregator.GetEvent<PanelCopiedEvent>().Subscribe(x => Initialize());
            // The importer publishes for the project from its worker thread; a property change such
            // as the student count is no change of structure.
            _eventAggregator.GetEvent<DataChangedEvent>().Subscribe(x =>
            {
                if (x.Source is Project && x.PropertyChangedEventArgs == null)
                    _dispatcher.BeginInvoke((Action)Initialize);
            });

            // The tree is made while the first project is being created, after that project's
            // ProjectCreatedEvent has gone out, so it is built here.
            Initialize();
        }

        public ObservableCollection<TreeNode> Projects { get; private set; }

        public ICommand OpenDocument { get; private set; }

        public void Initialize()
        {
            Projects.Clear();
            var project = _shell.Project;
            if (project == null) return;

            var projectViewModel = new ProjectViewModel(project, _eventAggregator);
            var projectNode = new DocumentNode(project.Name, projectViewModel);

            var schoolsNode = new DocumentNode(WorkspaceController.SchoolsName, projectViewModel.SchoolsDirectory);
            foreach (var school in project.Schools)
            {
                var schoolNode = new DocumentNode(school.DisplayName, school);
                foreach (var schoolYear in school.SchoolYears)
                {
                    var schoolYearNode = new DocumentNode(schoolYear.Label, schoolYear);
                    foreach (var @class in schoolYear.Classes)
                        schoolYearNode.Children.Add(new DocumentNode(@class.Label, @class));
                    schoolNode.Children.Add(schoolYearNode);
                }
                schoolsNode.Children.Add(schoolNode);
            }
            projectNode.Children.Add(schoolsNode);

            var panelsNode = new DocumentNode(WorkspaceController.PanelsName, projectViewModel.PanelsDirectory);
            AddGroupContents(panelsNode, project.PanelModelGroupsRoot);
            projectNode.Children.Add(panelsNode);

            Projects.Add(projectNode);
        }

        private static void AddGroupContents(TreeNode node, PanelModelGroup group)
        {
            foreach (var item in group.Contents)
            {
                var subgroup = item as PanelModelGroup;
                if (subgroup != null)
                {
                    var groupNode = new TreeNode(subgroup.Name);
                    AddGroupContents(groupNode, subgroup);
                    node.Children.Add(groupNode);
                }
                else if (item is PanelModel)
                {
                    node.Children.Add(new DocumentNode(((PanelModel)item).Name, item));
                }
            }
        }
    }
}
