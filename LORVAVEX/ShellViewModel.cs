/*
 * Backs the main window with the current project, its dirty flag, the window title, the
 * auto-update preference and a command that opens the welcome tab. RefreshWindowTitle builds the
 * title. The constructor hooks the object's own PropertyChanged so that any change other than
 * WindowTitle rebuilds the title, keeping it in step with Project and ProjectDirty.
 * AutomaticUpdatesEnabled writes through to the application settings and saves them on every set.
 * RecentProjectList reads the most-recently-used store again on each get.
 */
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Modules.Workspace;
using LORVAVEX.Modules.Workspace.Workspace;
using LORVAVEX.Properties;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;

namespace LORVAVEX
{
    [Export(typeof(IShellViewModel))]
    public class ShellViewModel : INotifyPropertyChanged, IShellViewModel
    {
        private bool _automaticUpdatesEnabled;

        private IApplicationTasks _applicationTasks;

        private DelegateCommand _openWelcomePaneCommand;

        private Project _project;
        private bool _projectDirty;
        private string _windowTitle;

        [ImportingConstructor]
        public ShellViewModel(IApplicationTasks applicationTasks)
        {
            if (applicationTasks == null)
            {
                throw new ArgumentNullException("applicationTasks");
            }

            ApplicationTasks = applicationTasks;
            // This runs before the PropertyChanged handler is attached, so the first title is the
            // splash text alone.
            RefreshWindowTitle(null);

            IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            PropertyChanged += (s, a) =>
                {
                    // WindowTitle is excluded because RefreshWindowTitle sets WindowTitle, which
                    // raises PropertyChanged again; without the check the handler would recurse
                    // without end.
                    if (!a.PropertyName.Equals("WindowTitle"))
                    {
                        RefreshWindowTitle(Project);
                    }
                };

            // This assignment goes through the setter after the handler is attached. It therefore
            // rebuilds the title, with Project still null, and writes the same value back to the
            // settings and saves them.
            AutomaticUpdatesEnabled = Settings.Default.AutoupdateEnabled;
            OpenWelcomePaneCommand = new DelegateCommand(OpenWelcomePane);
        }

        private void OpenWelcomePane()
        {
            // The controller is resolved at call time, and a new WelcomePaneViewModel is created
            // on each invocation.
            ServiceLocator.Current.GetInstance<LORVAVEX.Core.Messages.IWorkspaceController>().OpenTab(new WelcomePaneViewModel());
        }

        private void RefreshWindowTitle(Project project)
        {
            // For example, a dirty project named "Term1" whose Filename ends in term1.proj gives
            // "<splash> - Term1 [term1.proj]*". Path.GetFileName drops the directory. A project
            // with a null Filename gets no bracketed part.
            String fullTitle = Properties.Resources.SplashText;

            if (project != null)
            {
                fullTitle = fullTitle + " - " + project.Name;

                String projectFilename = project.Filename;
                if (projectFilename != null)
                {
                    fullTitle += " [" + Path.GetFileName(projectFilename) + "]";
                }

                if (ProjectDirty)
                {
                    fullTitle += "*";
                }
            }

            WindowTitle = fullTitle;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IApplicationTasks ApplicationTasks
        {
            get { return _applicationTasks; }
            set
            {
                _applicationTasks = value;
                OnPropertyChanged("ApplicationTasks");
            }
        }

        public List<RecentProjectEntry> RecentProjectList
        {
            get
            {
                List<RecentProjectEntry> recentProjects = RecentlyUsedProjects.GetMRUProjects();

                // The list is capped at eight entries: 12 entries return the first 8, and 3
                // entries return all 3. An empty store returns null rather than an empty list, so
                // binders must handle null.
                int count = recentProjects.Count < 8 ? recentProjects.Count : 8;

                if (recentProjects.Count > 0)
                {
                    return recentProjects.GetRange(0, count);
                }

                return null;
            }
        }

        public DelegateCommand OpenWelcomePaneCommand
        {
            get { return _openWelcomePaneCommand; }
            set
            {
                _openWelcomePaneCommand = value;
                OnPropertyChanged("OpenWelcomePaneCommand");
            }
        }

        public Project Project
        {
            get { return _project; }
            set
            {
                _project = value;
                OnPropertyChanged("Project");
            }
        }

        public bool ProjectDirty
        {
            get { return _projectDirty; }
            set
            {
                _projectDirty = value;
                OnPropertyChanged("ProjectDirty");
            }
        }

        public String WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        public bool AutomaticUpdatesEnabled
        {
            get { return _automaticUpdatesEnabled; }
            set
            {
                _automaticUpdatesEnabled = value;
                OnPropertyChanged("AutomaticUpdatesEnabled");
                // The setting is saved to disk on every assignment, even when the value has not
                // changed.
                LORVAVEX.Properties.Settings.Default.AutoupdateEnabled = value;
                LORVAVEX.Properties.Settings.Default.Save();
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChangedEventHandler = PropertyChanged;
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
