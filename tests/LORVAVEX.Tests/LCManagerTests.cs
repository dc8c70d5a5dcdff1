/*
 * Tests the LCManager module's handling of an open request made while the current project has
 * unsaved changes. The module is composed with the event aggregator and stub exports for the
 * shell, the dialogs and file persistence. The test then counts ProjectOpeningEvent while saves
 * are published: the deferred open should run once, on the first save, and be dropped when the
 * save fails.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Xunit;

namespace LORVAVEX.Tests
{
    /// <summary>
    /// Composition points the static service locator at this container, so the test shares a
    /// collection with the other tests that do the same and does not run in parallel with them.
    /// </summary>
    [Collection(Composition.Collection)]
    public class LCManagerTests
    {
        /// <summary>A project with unsaved changes whose file exists.</summary>
        [Export(typeof(IShellViewModel))]
        public class Shell : IShellViewModel
        {
            public Project Project { get; set; }
            public bool ProjectDirty { get; set; }
            public bool AutomaticUpdatesEnabled { get; set; }
        }

        /// <summary>Answers "Yes" to the unsaved-changes question.</summary>
        [Export(typeof(IDialogService))]
        public class Dialogs : IDialogService
        {
            /// <summary>
            /// Records the last view model passed to ShowDialog; the test reads it to reach the
            /// save's progress window.
            /// </summary>
            public IDialogViewModel Shown;
            public void RegisterView<TView, TViewModel>() where TViewModel : IDialogViewModel { }
            public bool? ShowDialog(IDialogViewModel viewModel) { Shown = viewModel; return true; }
            public MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button) { return MessageBoxResult.Yes; }
            public void RegisterAction<TViewModel>(Action<IDialogViewModel> action) where TViewModel : IDialogViewModel { }
        }

        [Export(typeof(IProjectPersistenceProvider))]
        public class Files : IProjectPersistenceProvider
        {
            /// <summary>
            /// Switched to false partway through so that SaveToFile reports a failed save.
            /// </summary>
            public bool Saves = true;
            public bool SaveToFile(Project project, string filename, CancellationToken token, Dispatcher dispatcher, bool isAutosave) { return Saves; }
            public Project LoadFromFile(string filename, CancellationToken token, Dispatcher dispatcher) { return null; }
        }

        [Fact]
        public void OpenResumedAfterASaveRunsOnceNotOnEveryLaterSave()
        {
            // The first array pulls in every part of the LCManager and EventAggregator assemblies;
            // ApplicationTasks and the stubs are added one type each.
            var container = Composition.Compose(new[] { typeof(Modules.LCManager.LCManager), typeof(EventAggregator) },
                                                typeof(ApplicationTasks), typeof(Shell), typeof(Dialogs), typeof(Files));
            // GetTempFileName creates an empty file, so the project's path exists.
            var file = Path.GetTempFileName();
            var project = new Project();
            project.Filename = file;
            var shell = container.GetExportedValue<IShellViewModel>();
            shell.Project = project;
            shell.ProjectDirty = true;
            // No module manager runs here, so the module is initialised by hand before any command
            // is executed.
            container.GetExportedValues<IModule>().OfType<Modules.LCManager.LCManager>().Single().Initialize();
            var events = container.GetExportedValue<IEventAggregator>();
            var opened = 0;
            events.GetEvent<ProjectOpeningEvent>().Subscribe(msg => opened++);

            // The project is dirty, so this open is expected to wait on a save. The first saved
            // event lets it run once, and the second must not run it again.
            container.GetExportedValue<IApplicationTasks>().OpenProjectFile.Execute(file);
            events.GetEvent<ProjectSavedEvent>().Publish(new ProjectSavedMsg { Project = project });
            events.GetEvent<ProjectSavedEvent>().Publish(new ProjectSavedMsg { Project = project });

            Assert.Equal(1, opened);

            // A save that fails drops the open that waited for it.
            ((Files)container.GetExportedValue<IProjectPersistenceProvider>()).Saves = false;
            shell.ProjectDirty = true;
            container.GetExportedValue<IApplicationTasks>().OpenProjectFile.Execute(file);
            var progress = (ProgressWindowViewModel)((Dialogs)container.GetExportedValue<IDialogService>()).Shown;
            // Waits up to 5000 ms for the progress window of the failing save to close, and fails
            // the test if it does not.
            Assert.True(SpinWait.SpinUntil(() => progress.Closed, 5000));
            // A short pause gives the failed save's remaining work time to finish before the saved
            // event is published.
            Thread.Sleep(200);
            // Publishing this save must not resume the dropped open, so the count stays at 1.
            events.GetEvent<ProjectSavedEvent>().Publish(new ProjectSavedMsg { Project = project });

            Assert.Equal(1, opened);
            File.Delete(file);
        }
    }
}
