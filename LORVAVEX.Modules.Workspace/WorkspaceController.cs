/*
 * Turns workspace events and their messages into document tabs of the AvalonDock workspace, keeps
 * a project's saved list of open tabs in step with those tabs, and rebuilds the tabs when a
 * project is created or opened. Handlers for the creation, copying and removal of schools, school
 * years, classes and panels change the shell's project model, after a confirm dialog for the
 * school, school year and class removals and for panel removals that ask for one, and then open,
 * close or refresh the matching tabs. Every tab is a DocumentContent whose Tag holds the Guid of
 * the document it shows. OpenTab is the single way tabs are made, and it does nothing until
 * IsWorkspaceInitialized is set. OnTabsChanged is the single way the saved tab list is written, so
 * ReopenTabs clears that list and lets it fill again as each tab is opened.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using AvalonDock;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Utils;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Modules.Workspace.Tree;
using LORVAVEX.Modules.Workspace.Views;
using LORVAVEX.Modules.Workspace.Workspace;
using LORVAVEX.Modules.Workspace.Workspace.PanelSelection;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using MahApps.Metro.Controls;
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Modules.Workspace
{
    [Export(typeof(IWorkspaceController))]
    public class WorkspaceController : IWorkspaceController
    {
        /// <summary>
        /// Titles given to the schools and panels directory tabs that ReopenTabs creates.
        /// </summary>
        static public readonly string SchoolsName = LORVAVEX.Modules.Workspace.Properties.Resources.SchoolsName;
        static public readonly string PanelsName = LORVAVEX.Modules.Workspace.Properties.Resources.PanelsName;

        private readonly ClassRemovedEvent _classRemovedEvent;
        private readonly IEventAggregator _eventAggregator;
        private readonly PanelCreatedEvent _panelCreatedEvent;
        private readonly PanelRemovedEvent _panelRemovedEvent;
        private readonly PanelCopiedEvent _panelCopiedEvent;
        private readonly ProjectCreatedEvent _projectCreatedEvent;
        private readonly ProjectOpenedEvent _projectOpenedEvent;
        private readonly ProjectSavedEvent _projectSavedEvent;
        private readonly IRegionManager _regionManager;
        private readonly SchoolRemovedEvent _schoolRemovedEvent;
        private readonly SchoolYearRemovedEvent _schoolYearRemovedEvent;
        private readonly ShowAnalysisEvent _showAnalysisEvent;
        private readonly FullScreenOpenedEvent _fullScreenOpenedEvent;
        private readonly FullScreenClosedEvent _fullScreenClosedEvent;
        private readonly IShellViewModel _shell;
        private readonly WelcomePane _welcomePane;
        private readonly IWorkspaceViewModel _workspaceViewModel;
        private readonly AnalysisViewModel _analysisViewModel;

        /// <summary>
        /// Maps a panel's Guid to the DocumentContent that shows its control, so DisconnectPanel
        /// can take the control off an older tab before a new one is made; OnProjectCreated empties
        /// it.
        /// </summary>
        private readonly Dictionary<Guid, DocumentContent> _panels = new Dictionary<Guid, DocumentContent>();

        /// <summary>
        /// Set by OnFullScreenOpened to the window that holds the analysis content;
        /// OnFullScreenClosed closes it.
        /// </summary>
        public MetroWindow FullScreenWindow { get; set; }

        private readonly ClassCreatedEvent _classCreatedEvent;
        private readonly OpenDocumentEvent _openDocumentEvent;
        private readonly SchoolCreatedEvent _schoolCreatedEvent;
        private readonly SchoolYearCreatedEvent _schoolYearCreatedEvent;

        //children
        private ProjectView _projectView;

        /// <summary>
        /// Stores the services, makes the one AnalysisViewModel that all analysis tabs share,
        /// fetches each event from the aggregator and then subscribes the handlers and the tab
        /// listener.
        /// </summary>
        [ImportingConstructor]
        public WorkspaceController(IWorkspaceViewModel workspaceViewModel, IEventAggregator eventAggregator, IShellViewModel shell, IRegionManager regionManager, WelcomePane welcomePane)
        {
            if (workspaceViewModel == null) throw new ArgumentNullException("workspaceViewModel");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            if (shell == null) throw new ArgumentNullException("shell");
            if (regionManager == null) throw new ArgumentNullException("regionManager");

            _welcomePane = welcomePane;
            _regionManager = regionManager;
            _shell = shell;
            _workspaceViewModel = workspaceViewModel;
            _eventAggregator = eventAggregator;
            _analysisViewModel = new AnalysisViewModel();

            _schoolCreatedEvent = _eventAggregator.GetEvent<SchoolCreatedEvent>();
            _schoolYearCreatedEvent = _eventAggregator.GetEvent<SchoolYearCreatedEvent>();
            _classCreatedEvent = _eventAggregator.GetEvent<ClassCreatedEvent>();
            _schoolRemovedEvent = _eventAggregator.GetEvent<SchoolRemovedEvent>();
            _schoolYearRemovedEvent = _eventAggregator.GetEvent<SchoolYearRemovedEvent>();
            _classRemovedEvent = _eventAggregator.GetEvent<ClassRemovedEvent>();
            _panelRemovedEvent = _eventAggregator.GetEvent<PanelRemovedEvent>();
            _panelCopiedEvent = _eventAggregator.GetEvent<PanelCopiedEvent>();
            _openDocumentEvent = _eventAggregator.GetEvent<OpenDocumentEvent>();
            _panelCreatedEvent = _eventAggregator.GetEvent<PanelCreatedEvent>();
            _projectCreatedEvent = _eventAggregator.GetEvent<ProjectCreatedEvent>();
            _projectSavedEvent = _eventAggregator.GetEvent<ProjectSavedEvent>();
            _projectOpenedEvent = _eventAggregator.GetEvent<ProjectOpenedEvent>();
            _showAnalysisEvent = _eventAggregator.GetEvent<ShowAnalysisEvent>();
            _fullScreenOpenedEvent = _eventAggregator.GetEvent<FullScreenOpenedEvent>();
            _fullScreenClosedEvent = _eventAggregator.GetEvent<FullScreenClosedEvent>();

            Subscribe();
            SubscribeToTabChanges();
        }

        private void SubscribeToTabChanges()
        {
            _workspaceViewModel.Tabs.CollectionChanged += OnTabsChanged;
        }

        /// <summary>
        /// Mirrors each change of the workspace tabs into the project's OpenTabs list as TabData
        /// entries, keyed by the Guid in each tab's Tag. It does nothing while the shell has no
        /// project. Any other change, such as a move, only marks the project dirty.
        /// </summary>
        private void OnTabsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            
            var shell = ServiceLocator.Current.GetInstance<IShellViewModel>();
            var project = shell.Project;
            if (project == null) return;

            // Every handled tab change, including one made by ReopenTabs, marks the project as
            // changed; ReopenTabs clears the flag again when it is done.
            shell.ProjectDirty = true;
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    // A Replace can carry both new and old items, so both lists are checked in
                    // this branch. New tabs are appended, which keeps OpenTabs in the order the
                    // tabs were opened.
                    if (args.NewItems != null)
                    {
                        foreach (DocumentContent content in args.NewItems)
                        {
                            var guid = (Guid)content.Tag;
                            project.OpenTabs.Add(new TabData { Guid = guid, FullTypeName = GetTabFullTypeName(guid, content.Content) });
                        }
                    }

                    if (args.OldItems != null)
                    {
                        foreach (DocumentContent content in args.OldItems)
                        {
                            var guid = (Guid)content.Tag;
                            // SingleOrDefault throws if two entries share a Guid; an entry that
                            // was never recorded is simply skipped.
                            var tabData = project.OpenTabs.SingleOrDefault(x => x.Guid == guid);
                            if (tabData != null) project.OpenTabs.Remove(tabData);
                        }
                    }
                    break;

                // A reset gives no item lists, so the whole saved list is rebuilt from the sender,
                // the tab collection itself.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    project.OpenTabs.Clear();
                    var casted = sender as ObservableCollection<DocumentContent>;
                    if (casted != null)
                    {
                        foreach (var content in casted)
                        {
                            var guid = (Guid)content.Tag;
                            project.OpenTabs.Add(new TabData { Guid = guid, FullTypeName = GetTabFullTypeName(guid, content.Content) });
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Names the type that is stored for a tab. A panel's tab content is whatever control its
        /// PanelInfo creates, so a Guid found among the project's panels is stored as the
        /// PanelModel type, which ReopenTabs looks for. Any other tab stores the type of its view,
        /// for example SchoolsView, which is why ReopenTabs accepts both the directory or model
        /// type and the view type.
        /// </summary>
        private string GetTabFullTypeName(Guid guid, object content)
        {
            Project project = ServiceLocator.Current.GetInstance<IShellViewModel>().Project;
            if (project.PanelModels != null && project.PanelModels.Any(p => p.Guid == guid))
                return typeof (PanelModel).FullName;
            return content.GetType().FullName;
        }

        /// <summary>
        /// Each event gets exactly one handler; OpenDocumentEvent goes straight to OpenTab through
        /// its DocumentMsg overload.
        /// </summary>
        private void Subscribe()
        {
            _schoolCreatedEvent.Subscribe(OnSchoolCreated);
            _schoolYearCreatedEvent.Subscribe(OnSchoolYearCreated);
            _classCreatedEvent.Subscribe(OnClassCreated);
            _schoolRemovedEvent.Subscribe(OnSchoolRemoved);
            _schoolYearRemovedEvent.Subscribe(OnSchoolYearRemoved);
            _classRemovedEvent.Subscribe(OnClassRemoved);
            _panelCreatedEvent.Subscribe(OnPanelCreated);
            _panelRemovedEvent.Subscribe(OnPanelRemoved);
            _panelCopiedEvent.Subscribe(OnPanelCopied);
            _openDocumentEvent.Subscribe(OpenTab);
            _projectCreatedEvent.Subscribe(OnProjectCreated);
            _projectSavedEvent.Subscribe(OnProjectSaved);
            _projectOpenedEvent.Subscribe(OnProjectOpened);
            _showAnalysisEvent.Subscribe(OnShowAnalysisOpened);
            _fullScreenOpenedEvent.Subscribe(OnFullScreenOpened);
            _fullScreenClosedEvent.Subscribe(OnFullScreenClosed);
        }

        /// <summary>
        /// Adds a copy of a panel to the project under a fresh Guid, puts it in the root group and
        /// opens it. The new Guid keeps the copy's tab and its _panels entry apart from the
        /// original's.
        /// </summary>
        private void OnPanelCopied(PanelCopiedMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");
            if (msg.Panel == null) throw new ArgumentException("msg.Panel == null");

            Project project = ServiceLocator.Current.GetInstance<IShellViewModel>().Project;

            // The set of current panel names, the copy's own source included, is handed to
            // UniqueNameHelper.GenerateSafeName so the copy is named against them.
            var names = new HashSet<string>(project.PanelModels.Select(x => x.Name));
            var panel = (PanelModel)msg.Panel.Clone();
            panel.Guid = Guid.NewGuid();
            panel.Name = UniqueNameHelper.GenerateSafeName(panel.Name, names);

            project.PanelModels.Add(panel);
            // A copy always goes to the root group, not to the group its source was in.
            PanelModelGroup group = _shell.Project.PanelModelGroupsRoot;

            group.Contents.Add(panel);

            OpenTab(panel);
        }

        /// <summary>
        /// Gate for OpenTab and ReopenTabs: until this is set, both return without doing anything.
        /// </summary>
        public bool IsWorkspaceInitialized { get; set; }

        void OnProjectOpened(ProjectOpenedMsg projectOpenedMsg)
        {
            // An opened project replaces the old one's tabs as a created one does.
            OnProjectCreated(new ProjectCreatedMsg { Project = projectOpenedMsg.Project });
            RecentlyUsedProjects.StoreProjectData(projectOpenedMsg.Project);
        }

        /// <summary>
        /// Closing the window also runs the Closed handler added in OnFullScreenOpened, which puts
        /// the analysis back into a tab.
        /// </summary>
        void OnFullScreenClosed(FullScreenClosedMsg fullScreenClosedMsg)
        {
            FullScreenWindow.Close();
        }

        /// <summary>
        /// Moves the content of the analysis tab into a new maximized window without minimize,
        /// maximize or close buttons, taskbar entry or title bar icon. It does nothing when no
        /// tab's Tag equals the shared analysis Guid.
        /// </summary>
        void OnFullScreenOpened(FullScreenOpenedMsg fullScreenOpenedMsg)
        {
            var analysisTab = _workspaceViewModel.Tabs.FirstOrDefault(doc => doc.Tag.Equals(_analysisViewModel.Guid));
            if (analysisTab != null)
            {
                var content = analysisTab.Content;
                // The content is cleared from the tab before it is placed in the window, because a
                // WPF element can have only one parent.
                analysisTab.Content = null;
                FullScreenWindow = new MetroWindow
                                       {
                                           WindowState = WindowState.Maximized,
                                           Content = content,
                                           ShowMinButton = false,
                                           ShowIconOnTitleBar = false,
                                           ShowCloseButton = false,
                                           ShowMaxRestoreButton = false,
                                           ShowInTaskbar = false
                                       };
                FullScreenWindow.Show();
                // When the window closes, the analysis is shown in a tab again; the tab emptied
                // above is closed and rebuilt by OnShowAnalysisOpened.
                FullScreenWindow.Closed += (c, e) => OnShowAnalysisOpened(new ShowAnalysisOpeningMsg());
            }
        }

        /// <summary>
        /// Shows the shared analysis in a fresh tab: any existing analysis tab is closed first, so
        /// OpenTab makes a new AnalysisView instead of focusing the old tab.
        /// </summary>
        void OnShowAnalysisOpened(ShowAnalysisOpeningMsg showAnalysisOpeningMsg)
        {
            var analysisTab = _workspaceViewModel.Tabs.FirstOrDefault(doc => doc.Tag.Equals(_analysisViewModel.Guid));
            if (analysisTab != null) analysisTab.Close();

            _analysisViewModel.IsInFullScreen = false;
            OpenTab(_analysisViewModel);
        }

        /// <summary>
        /// Opens doc and drops its entry from savedTabs only when their Guids agree. The true
        /// result ends the loop conditions in ReopenTabs' search through schools, years and
        /// classes.
        /// </summary>
        bool OpenTabIfMatchAndRemoveFromCollection(IGuid doc, List<TabData> savedTabs, TabData match)
        {
            if (match.Guid == doc.Guid)
            {
                OpenTab(doc);
                savedTabs.Remove(match);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used for documents that are built just for the entry, such as directories and view
        /// models, where no Guid is compared.
        /// </summary>
        void OpenAndRemoveFromCollection(IGuid doc, List<TabData> savedTabs, TabData match)
        {
            OpenTab(doc);
            savedTabs.Remove(match);
        }

        /// <summary>
        /// Rebuilds a project's tabs from its saved TabData list. Each entry is matched by its
        /// stored type name to the document to open, and as each tab opens OnTabsChanged writes a
        /// new entry, so the saved list ends up as the tabs that were really reopened, in order.
        /// </summary>
        public void ReopenTabs(Project project)
        {
            // Without an initialized workspace the saved list is left untouched, since OpenTab
            // would open nothing.
            if (!IsWorkspaceInitialized) return;

            // The entries are copied out before clearing, because every OpenTab below adds to
            // project.OpenTabs through OnTabsChanged.
            var savedTabs = project.OpenTabs.ToList();
            project.OpenTabs.Clear();
            // The loop walks over a second copy because matched entries are removed from savedTabs as
            // it goes, and a list can't be changed while it is being enumerated.
            foreach (TabData tab in savedTabs.ToList())
            {
                if (savedTabs.Count == 0) break;

                if (tab.FullTypeName == typeof (SchoolsDirectory).FullName || tab.FullTypeName == typeof(SchoolsView).FullName)
                {
                    OpenAndRemoveFromCollection(new SchoolsDirectory { Name = SchoolsName, Schools = project.Schools }, savedTabs, tab);
                    continue;
                }

                if (tab.FullTypeName == typeof (PanelsDirectory).FullName || tab.FullTypeName == typeof(PanelsView).FullName)
                {
                    OpenAndRemoveFromCollection(new PanelsDirectory { Name = PanelsName, Panels = project.PanelModels }, savedTabs, tab);
                    continue;
                }

                if (tab.FullTypeName == typeof (PanelModel).FullName)
                {
                    // Single throws when no panel of the project has the saved Guid or when
                    // several do.
                    PanelModel panel = project.PanelModels.Single(x => x.Guid == tab.Guid);
                    OpenTabIfMatchAndRemoveFromCollection(panel, savedTabs, tab);
                    continue;
                }

                if (tab.FullTypeName == typeof (WelcomePaneViewModel).FullName || tab.FullTypeName == typeof(WelcomePane).FullName)
                {
                    OpenAndRemoveFromCollection(new WelcomePaneViewModel(), savedTabs, tab);
                    continue;
                }

                if (tab.FullTypeName == typeof(ProjectViewModel).FullName || tab.FullTypeName == typeof(ProjectView).FullName)
                {
                    OpenAndRemoveFromCollection(new ProjectViewModel(project, _eventAggregator), savedTabs, tab);
                    continue;
                }

                // If no ProjectView has been created yet, the analysis tab is skipped and the
                // later tabs are still reopened.
                if (tab.FullTypeName == typeof (AnalysisViewModel).FullName || tab.FullTypeName == typeof(AnalysisView).FullName)
                {
                    if (_projectView == null)
                        continue;
                    else
                    {
                        OpenAndRemoveFromCollection(_analysisViewModel, savedTabs, tab);
                        continue;    
                    }
                }

                // A search through schools, their years and their classes driven only by the loop
                // conditions. For each school the condition first tries the school itself; a match
                // opens it and ends this loop. Otherwise the year loop runs for that school,
                // trying each year and, failing that, each class of that year. A class or year
                // match ends only the innermost running loop, and the outer loops go on checking
                // while savedTabs still has entries. An entry with no matching Guid opens nothing.
                for (int s = 0; s < project.Schools.Count && savedTabs.Count > 0 && !OpenTabIfMatchAndRemoveFromCollection(project.Schools[s], savedTabs, tab); s++)
                    for (int sy = 0; sy < project.Schools[s].SchoolYears.Count && savedTabs.Count > 0 && !OpenTabIfMatchAndRemoveFromCollection(project.Schools[s].SchoolYears[sy], savedTabs, tab); sy++)
                        for (int c = 0; c < project.Schools[s].SchoolYears[sy].Classes.Count && savedTabs.Count > 0 && !OpenTabIfMatchAndRemoveFromCollection(project.Schools[s].SchoolYears[sy].Classes[c], savedTabs, tab); c++) ;
            }

            // Reopening fires OnTabsChanged, which marks the project dirty; a freshly opened
            // project has no unsaved changes.
            ServiceLocator.Current.GetInstance<IShellViewModel>().ProjectDirty = false;
        }

        /// <summary>
        /// Points the shared analysis at the current project's panel list for both all panels and
        /// the displayed panels. It swaps the welcome pane in the workspace region for the
        /// Workspace view, which only happens while the welcome pane is still there.
        /// </summary>
        private void RegisterWorkspace()
        {
            _analysisViewModel.AllPanels = _analysisViewModel.PanelsToBeDisplayed = _shell.Project.PanelModels;

            if (_regionManager.Regions[RegionNames.WorkspaceRegion].Views.Contains(_welcomePane))
            {
                _regionManager.Regions[RegionNames.WorkspaceRegion].Remove(_welcomePane);

                var workspace = ServiceLocator.Current.GetInstance<Workspace.Workspace>();
                _regionManager.RegisterViewWithRegion(RegionNames.WorkspaceRegion, () => workspace);
            }
        }

        private void OnProjectSaved(ProjectSavedMsg projectSavedMsg)
        {
            RecentlyUsedProjects.StoreProjectData(projectSavedMsg.Project);
        }

        /// <summary>
        /// Resets the workspace for a project: registers the workspace view, closes all tabs,
        /// forgets panel tabs and reopens the project's saved tabs.
        /// </summary>
        private void OnProjectCreated(ProjectCreatedMsg msg)
        {
            RegisterWorkspace();
            // The new project is already set on the shell, so the old tabs are closed without
            // writing their removal into its saved tabs.
            _workspaceViewModel.Tabs.CollectionChanged -= OnTabsChanged;
            // A copy is walked because closing a tab changes the collection being enumerated.
            foreach (DocumentContent doc in _workspaceViewModel.Tabs.ToList())
            {
                doc.Close();
            }
            _workspaceViewModel.Tabs.CollectionChanged += OnTabsChanged;
            // Panel tabs from the previous project are gone, so their mapping is cleared before
            // any panel is reopened.
            _panels.Clear();
            ReopenTabs(msg.Project);
            // When nothing was reopened, the project overview tab is opened so the workspace is
            // not empty.
            if (msg.Project.OpenTabs.Count == 0)
            {
                OpenTab(new ProjectViewModel(msg.Project, _eventAggregator));
            }
        }

        private void OpenTab(DocumentMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");
            OpenTab(msg.Document);
        }

        /// <summary>
        /// After the user confirms, removes the class from its school year and closes its tab;
        /// nothing changes when the dialog is not confirmed.
        /// </summary>
        private void OnClassRemoved(RemovedClassMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");

            var confirmRemoveDialog = new ConfirmRemoveDialog { Name = msg.Class.Symbol + "", TypeString = Properties.Resources.WorkspaceController_OnClassRemoved_klasę };
            ServiceLocator.Current.GetInstance<IDialogService>().ShowDialog(confirmRemoveDialog);

            if (!confirmRemoveDialog.Confirmed) return;

            msg.Class.SchoolYear.Classes.Remove(msg.Class);           
            CloseTab(msg.Class.Guid);
        }

        /// <summary>
        /// Removing a school year needs the confirm dialog and, when it still has classes, a second
        /// Yes/No warning. After that the year is removed from its school and its tab and any open
        /// class tabs under it are closed.
        /// </summary>
        private void OnSchoolYearRemoved(RemovedSchoolYearMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");

            var confirmRemoveDialog = new ConfirmRemoveDialog { Name = msg.SchoolYear.EndYear + "", TypeString = Properties.Resources.WorkspaceController_OnSchoolYearRemoved_rocznik };
            ServiceLocator.Current.GetInstance<IDialogService>().ShowDialog(confirmRemoveDialog);

            if (!confirmRemoveDialog.Confirmed) return;

            if (msg.SchoolYear.Classes.Count > 0)
            {
                var res = MessageBox.Show(
                    string.Format(Properties.Resources.SchoolYearRemovingEnsurance, msg.SchoolYear.EndYear),
                    Properties.Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (res == MessageBoxResult.No) return;
            }

            msg.SchoolYear.School.SchoolYears.Remove(msg.SchoolYear);
            CloseTab(msg.SchoolYear.Guid);

            // The year's classes are kept in memory even though the year left its school, so their
            // tabs can still be found by Guid.
            foreach (Class @class in msg.SchoolYear.Classes)
            {
                if (_workspaceViewModel.Tabs.Any(tab => @class.Guid.Equals(tab.Tag)))
                    CloseTab(@class.Guid);
            }

        }

        /// <summary>
        /// Removes a panel from the project's list and from the one group that contains it, after a
        /// dialog only when the message asks for one, then closes the panel's tab.
        /// </summary>
        private void OnPanelRemoved(PanelRemovedMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");

            if (msg.ShowDialog)
            {
                var confirmRemoveDialog = new ConfirmRemoveDialog { Name = msg.Panel.Name ?? "", TypeString = Properties.Resources.WorkspaceController_OnPanelRemoved_analizę };
                ServiceLocator.Current.GetInstance<IDialogService>().ShowDialog(confirmRemoveDialog);

                if (!confirmRemoveDialog.Confirmed) return;
            }

            var project = ServiceLocator.Current.GetInstance<IShellViewModel>().Project;
            project.PanelModels.Remove(msg.Panel);
            // Searches every group depth first; Single throws unless exactly one group holds the
            // panel.
            PanelModelGroup group = project.PanelModelGroupsRoot.AllGroupsDFS().Single(x => x.Contents.Contains(msg.Panel));
            group.Contents.Remove(msg.Panel);

            CloseTab(msg.Panel.Guid);


            // If the analysis tab is the active document, it is closed and opened again so a new
            // AnalysisView is built and runs RefreshPanels without the removed panel.
            var analysisTab = _workspaceViewModel.Tabs.FirstOrDefault(t => t.Content.GetType() == typeof (AnalysisView));
            if (analysisTab != null && analysisTab.IsActiveDocument)
                try
                {
                    CloseTab((Guid)analysisTab.Tag);
                    OpenTab(_analysisViewModel);
                }
                catch (Exception)
                {
                }
        }

        /// <summary>
        /// Removing a school needs the confirm dialog and, when it has school years, a second
        /// Yes/No warning, after which the tabs of the school, its years and their classes are
        /// closed.
        /// </summary>
        private void OnSchoolRemoved(RemovedSchoolMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");

            var confirmRemoveDialog = new ConfirmRemoveDialog { Name = msg.School.DisplayName ?? "", TypeString = Properties.Resources.WorkspaceController_OnSchoolRemoved_szkołę };
            ServiceLocator.Current.GetInstance<IDialogService>().ShowDialog(confirmRemoveDialog);

            if (!confirmRemoveDialog.Confirmed) return;

            if (msg.School.SchoolYears.Count > 0)
            {
                var res = MessageBox.Show(
                    string.Format(Properties.Resources.SchoolRemovingEnsurance, msg.School.Name),
                    Properties.Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (res == MessageBoxResult.No) return;
            }

            // The schools directories hold the project's own list, so the school is removed from
            // the project.
            _shell.Project.Schools.Remove(msg.School);
            CloseTab(msg.School.Guid);

            // Class tabs are closed before their year's tab; only tabs that are open are closed.
            foreach (SchoolYear schoolYear in msg.School.SchoolYears)
            {
                foreach (Class @class in schoolYear.Classes)
                {
                    if (_workspaceViewModel.Tabs.Any(tab => @class.Guid.Equals(tab.Tag)))
                        CloseTab(@class.Guid);
                }

                if (_workspaceViewModel.Tabs.Any(tab => schoolYear.Guid.Equals(tab.Tag)))
                    CloseTab(schoolYear.Guid);
            }

        }

        /// <summary>
        /// A new school is added to the project and opened, which makes its tab active.
        /// </summary>
        private void OnSchoolCreated(SchoolCreatedMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");

            _shell.Project.Schools.Add(msg.School);
            OpenTab(msg.School);
        }

        /// <summary>
        /// The panel is listed in the project and in the message's group, or in the root group when
        /// no group is given, and then opened.
        /// </summary>
        private void OnPanelCreated(PanelCreatedMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");

            _shell.Project.PanelModels.Add(msg.Panel);
            var group = msg.Group ?? _shell.Project.PanelModelGroupsRoot;
            group.Contents.Add(msg.Panel);
            OpenTab(msg.Panel);
        }

        /// <summary>
        /// Years and classes are only opened here; this handler adds them to no collection.
        /// </summary>
        private void OnSchoolYearCreated(SchoolYearCreatedMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");
            OpenTab(msg.SchoolYear);
        }

        private void OnClassCreated(ClassCreatedMsg msg)
        {
            if (msg == null) throw new ArgumentNullException("msg");
            OpenTab(msg.Class);
        }

        /// <summary>
        /// Keeps the created view in _projectView, which ReopenTabs checks before it reopens an
        /// analysis tab.
        /// </summary>
        private void CreateProjectView(ProjectViewModel model, DocumentContent documentContent)
        {
            _projectView = new ProjectView(documentContent) {ViewModel = model};
            documentContent.Content = _projectView;
            documentContent.Title = model.Project.Name;
        }

        private void CreateSchoolView(School model, DocumentContent documentContent)
        {
            var viewModel = new SchoolViewModel(model);
            var view = new SchoolView(documentContent) { ViewModel = viewModel };
            documentContent.Content = view;
            documentContent.Title = model.DisplayName;
        }

        private void CreateSchoolYearView(SchoolYear schoolYear, DocumentContent documentContent)
        {
            var viewModel = new SchoolYearViewModel(schoolYear);
            var view = new SchoolYearView(documentContent) { ViewModel = viewModel };
            documentContent.Content = view;
            documentContent.Title = schoolYear.EndYear.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private void CreateClassView(Class @class, DocumentContent documentContent)
        {
            var viewModel = new ClassViewModel(@class);
            var view = new ClassView(documentContent) { ViewModel = viewModel };
            documentContent.Content = view;
            documentContent.Title = String.Format(Properties.Resources.WorkspaceController_CreateClassView_Klasa__0_, @class.Symbol);

            // A class just made from the tree gets its static traits from its school's type and
            // then has the tabs of its school and year rebuilt. Those tabs are closed and opened
            // again so their views are made anew; CloseTab puts the earlier active tab back, and
            // the class tab, added after this returns, ends up active.
            if (@class.IsCreationFromTree)
            {
                foreach (var staticTrait in GenerateTraits(@class.SchoolYear.School.Type))
                {
                    @class.Traits.Add(staticTrait);
                }
                // The traits are added once; the class's next tab must not add them again.
                @class.IsCreationFromTree = false;
                var schoolGuid = @class.School.Guid;
                if(_workspaceViewModel.Tabs.Any(tab => schoolGuid.Equals(tab.Tag)))
                {
                    CloseTab(schoolGuid);
                    OpenTab(@class.School);
                }

                var schoolYearGuid = @class.SchoolYear.Guid;
                if (_workspaceViewModel.Tabs.Any(tab => schoolYearGuid.Equals(tab.Tag)))
                {
                    CloseTab(schoolYearGuid);
                    OpenTab(@class.SchoolYear);
                }
            }
        }

        /// <summary>
        /// Builds the static traits to add to a class. Every school type gets the student sex
        /// trait, and the Podstawowa, Gimnazjum, Liceum and Technikum types add their own entries;
        /// for example a Liceum class gets six traits. Any other type gets only the first.
        /// </summary>
        IEnumerable<IStaticTrait> GenerateTraits(SchoolType type)
        {
            List<IStaticTrait> traits = new List<IStaticTrait>();
            var traitRegistry = ServiceLocator.Current.GetInstance<ITraitRegistry>();
            traits.Add(traitRegistry["common.student_sex"] as IStaticTrait);
            if (type == SchoolType.Podstawowa)
            {
                traits.Add(traitRegistry["sp.dyslexia"] as IStaticTrait);
                traits.Add(traitRegistry["obut.score.obut@raw"] as IStaticTrait);
                traits.Add(traitRegistry["sp.score@raw"] as IStaticTrait);
            }
            else if (type == SchoolType.Gimnazjum)
            {
                traits.Add(traitRegistry["gim.dyslexia"] as IStaticTrait);
                traits.Add(traitRegistry["sp.dyslexia"] as IStaticTrait);
                traits.Add(traitRegistry["sp.score@raw"] as IStaticTrait);
                traits.Add(traitRegistry["gim.score.gh-p@raw"] as IStaticTrait);
                traits.Add(traitRegistry["gim.score.gh-h@raw"] as IStaticTrait);
                traits.Add(traitRegistry["gim.score.gm-p@raw"] as IStaticTrait);
                traits.Add(traitRegistry["gim.score.gm-m@raw"] as IStaticTrait);
            }
            else if (type == SchoolType.Liceum || type == SchoolType.Technikum)
            {
                traits.Add(traitRegistry["gim.dyslexia"] as IStaticTrait);
                traits.Add(traitRegistry["mat.dyslexia"] as IStaticTrait);
                traits.Add(traitRegistry["gim.score.gmp@raw"] as IStaticTrait);
                traits.Add(traitRegistry["mat.score.mma-p@raw"] as IStaticTrait);
                traits.Add(traitRegistry["mat.score.mma-r@raw"] as IStaticTrait);
            }
            return traits;
        }


        /// <summary>
        /// Opens or focuses the tab for a document. A tab whose Tag equals the document's Guid is
        /// focused; otherwise a view is built for the document's type and added as a new, active
        /// tab.
        /// </summary>
        public void OpenTab(IGuid document)
        {
            // Calls that come before initialization are dropped, so documents are not opened
            // before the workspace exists.
            if (!IsWorkspaceInitialized) return;
            if (document == null) throw new ArgumentNullException("document");

            if (TryToFocus(document.Guid)) return;

            // The Tag holds the Guid that TryToFocus, CloseTab and OnTabsChanged use to find the
            // tab later.
            var documentContent = new DocumentContent { Tag = document.Guid };

            // Project, schools directory, panels directory and analysis each have at most one tab,
            // found by the type of its view. A new document of one of these kinds takes over the
            // existing tab by being written into its Tag, so later lookups by the new Guid find
            // that tab.
            if (document is ProjectViewModel)
            {
                var projectView = _workspaceViewModel.Tabs.SingleOrDefault(x => x.Content.GetType() == typeof(ProjectView));
                if (projectView != null)
                {
                    projectView.Tag = document.Guid;
                    projectView.Activate();
                    return;
                }
                CreateProjectView((ProjectViewModel)document, documentContent);
            }
            else if (document is WelcomePaneViewModel)
            {
                CreateWelcomePaneView((WelcomePaneViewModel)document, documentContent);
            }
            else if (document is School)
            {
                CreateSchoolView((School)document, documentContent);
            }
            else if (document is SchoolYear)
            {
                CreateSchoolYearView((SchoolYear)document, documentContent);
            }

            else if (document is Class)
            {
                CreateClassView((Class)document, documentContent);
            }

            else if (document is SchoolsDirectory)
            {
                var schoolsView = _workspaceViewModel.Tabs.SingleOrDefault(x => x.Content.GetType() == typeof(SchoolsView));
                if (schoolsView != null)
                {
                    schoolsView.Tag = document.Guid;
                    schoolsView.Activate();
                    return;
                }
                CreateSchoolsDirectoryView((SchoolsDirectory)document, documentContent);
            }
            else if (document is PanelsDirectory)
            {
                var panelsView = _workspaceViewModel.Tabs.SingleOrDefault(x => x.Content.GetType() == typeof (PanelsView));
                if (panelsView != null)
                {
                    panelsView.Tag = document.Guid;
                    panelsView.Activate();
                    return;
                }
                CreatePanelsDirectoryView((PanelsDirectory)document, documentContent);
            }
            else if (document is PanelModel)
            {
                var panel = (PanelModel)document;

                // A panel's control may still sit in an older tab tracked in _panels; it is cut
                // loose before a new control is made for this tab.
                DisconnectPanel(panel.Guid);
                CreatePanelView(panel, documentContent);
            }

            else if (document is AnalysisViewModel)
            {
                // Content holds the view, so this compares against the view type.
                var analysisView = _workspaceViewModel.Tabs.SingleOrDefault(x => x.Content.GetType() == typeof(AnalysisView));
                if (analysisView != null)
                {
                    analysisView.Tag = document.Guid;
                    analysisView.Activate();
                    return;
                }
                // A fresh analysis tab always starts at the first index of the shared view model.
                _analysisViewModel.SelectedIndex = 0;
                CreateAnalysisDirectoryView((AnalysisViewModel)document, documentContent);
            }
            // This is what fires OnTabsChanged, so the tab is recorded in the project's saved
            // tabs.
            _workspaceViewModel.Tabs.Add(documentContent);
            documentContent.Activate();
        }

        /// <summary>
        /// Takes the content off the tab recorded for the Guid and forgets the entry; a Guid with
        /// no entry is ignored.
        /// </summary>
        void DisconnectPanel(Guid guid)
        {
            if (!_panels.ContainsKey(guid))
                return;

            _panels[guid].Content = null;
            _panels.Remove(guid);
        }

        /// <summary>
        /// The panel's control comes from its PanelInfo, and the tab is recorded in _panels under
        /// the panel's Guid. Dictionary.Add throws if that Guid is already recorded, which
        /// DisconnectPanel in OpenTab keeps from happening.
        /// </summary>
        private void CreatePanelView(PanelModel panel, DocumentContent documentContent)
        {
            documentContent.Content = panel.PanelInfo.CreateControl(panel);
            // The title follows the panel's Name through a one-way binding, so renaming the panel
            // renames the tab.
            documentContent.SetBinding(DocumentContent.TitleProperty, new System.Windows.Data.Binding("Name") { Source = panel, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged, Mode = System.Windows.Data.BindingMode.OneWay });
            _panels.Add(panel.Guid, documentContent);
        }

        private void CreateWelcomePaneView(WelcomePaneViewModel model, DocumentContent documentContent)
        {
            var view = new WelcomePane { ViewModel = model };
            documentContent.Content = view;
            documentContent.Title = Properties.Resources.WorkspaceController_CreateWelcomePaneView_Ekran_startowy;
        }

        private void CreatePanelsDirectoryView(PanelsDirectory document, DocumentContent documentContent)
        {
            var view = new PanelsView(documentContent) { ViewModel = document };
            documentContent.Content = view;
            documentContent.Title = document.Name;
        }

        private void CreateSchoolsDirectoryView(SchoolsDirectory document, DocumentContent documentContent)
        {
            var view = new SchoolsView(documentContent) { ViewModel = document };
            documentContent.Content = view;
            documentContent.Title = document.Name;
        }

        private void CreateAnalysisDirectoryView(AnalysisViewModel document, DocumentContent documentContent)
        {
            var view = new AnalysisView(documentContent) { ViewModel = document };
            // Panels are refreshed each time a new analysis view is built, which OnPanelRemoved
            // uses after a panel is removed.
            view.ViewModel.RefreshPanels();
            documentContent.Content = view;
            documentContent.Title = document.Name;
        }

        /// <summary>
        /// Activates the first tab whose Tag equals the Guid and reports whether one was found.
        /// </summary>
        private bool TryToFocus(Guid tag)
        {
            foreach (var doc in _workspaceViewModel.Tabs.Where(doc => tag.Equals(doc.Tag)))
            {
                doc.Activate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Closes every tab tagged with the Guid and then activates the tab that was active before,
        /// so closing a background tab does not change focus.
        /// </summary>
        private void CloseTab(Guid guid)
        {
            DocumentContent previous = _workspaceViewModel.Tabs.FirstOrDefault(tab => tab.IsActiveContent);
            
            // A copy is enumerated because closing a tab removes it from the collection.
            foreach (var doc in _workspaceViewModel.Tabs.ToList().Where(tab => guid.Equals(tab.Tag)))
            {
                doc.Close();
            }

            if (previous != null)
                previous.Activate();
        }
    }
}
