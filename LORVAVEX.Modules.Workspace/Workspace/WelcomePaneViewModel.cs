using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Windows;

using AvalonDock;

using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Modules.Workspace.Version;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace.Workspace {

    /// <summary>
    /// The View Model for the Welcome Pane
    /// </summary>
    [Export]
    public class WelcomePaneViewModel : IGuid {

        /// <summary>
        /// Constructor
        /// </summary>
        public WelcomePaneViewModel() {
            // One fixed Guid for every welcome pane, so it has at most one tab, which is focused
            // when the pane is opened again.
            Guid = new Guid("5b0c7d62-3f1e-4a8e-9c1d-2e6f0a4b7c31");

            // Set internationalized strings
            AppTitle = Properties.Resources.AppName;
            WelcomeMessage = Properties.Resources.WelcomeMessage;
            WelcomeHeader = Properties.Resources.WelcomeHeader;
            
            // Set background image
            BgImageSource = "pack://application:,,,/LORVAVEX;component/Resources/Images/loga_plewd.png";

            // Create empty tabs collection
            Tabs = new ObservableCollection<DocumentContent>();
            
            // Get MRU projects
            MruProjects = RecentlyUsedProjects.GetMRUProjects();

            // Only NullReferenceException is swallowed; other resolution failures still propagate,
            // and code using ApplicationTasks must allow it to be null.
            try {
                ApplicationTasks =
                    ServiceLocator.Current.GetInstance<IApplicationTasks>();
            } catch (NullReferenceException) {
                // This is necessary to prevent crashes during the unit tests
                // In this case, ApplicationTasks will be null
            }

            // GetEntryAssembly returns null when the process was not started from a managed
            // executable, such as some test hosts; Version then stays null.
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null) {
                // Gives all four parts, for example 1.2.0.0.
                Version = entryAssembly.GetName().Version.ToString();
            }
        }

        #region Public Properties

        /// <summary>
        /// List of available tabs in welcome window
        /// </summary>
        public ObservableCollection<DocumentContent> Tabs { get; set; }

        /// <summary>
        /// List of most recently opened projects
        /// </summary>
        public List<RecentProjectEntry> MruProjects { get; set; }

        /// <summary>
        /// Command for opening a project given its file path
        /// </summary>
        public CompositeCommand OpenProjectFilePath { get; set; }

        /// <summary>
        /// Command for opening a project
        /// </summary>
        public CompositeCommand OpenProject { get; set; }

        /// <summary>
        /// Command for creating a new project
        /// </summary>
        public CompositeCommand NewProject { get; set; }

        /// <summary>
        /// Version string for application
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Application tasks
        /// </summary>
        public IApplicationTasks ApplicationTasks { get; set; }

        /// <summary>
        /// Application title
        /// </summary>
        public string AppTitle { get; set; }

        /// <summary>
        /// Welcome message
        /// </summary>
        public string WelcomeMessage { get; set; }
        
        /// <summary>
        /// Welcome header
        /// </summary>
        public string WelcomeHeader { get; set; }

        /// <summary>
        /// Version information
        /// </summary>
        public List<VersionInfo> VersionInfos {
            get { return VersionInfoList.VersionInfos; }
        }

        /// <summary>
        /// Global ID for the ViewModel
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Background image source
        /// </summary>
        public string BgImageSource { get; set; }

        /// <summary>
        /// New version visibility
        /// </summary>
        public Visibility NewVersionInfoVisible {
            // Computed on each read from the current list, so it is Collapsed whenever no version
            // entries exist; the list itself must not be null.
            get {
                return (VersionInfoList.VersionInfos.Count > 0) ?
                    Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion
    }
}
