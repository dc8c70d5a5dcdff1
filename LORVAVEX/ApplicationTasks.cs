/*
 * Holds the application-wide composite commands that other parts of the program register their own
 * commands with, and exports them through MEF as IApplicationTasks. The constructor subscribes to
 * the project created, saved and opened events. Each time one of those events arrives, the code
 * walks the commands registered under every composite and re-raises CanExecuteChanged on those
 * derived from DelegateCommandBase, so bound controls re-check whether they can run. Registered
 * commands of any other type are skipped.
 */
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace LORVAVEX
{
    [Export(typeof(IApplicationTasks))]
    public class ApplicationTasks : IApplicationTasks
    {
        public CompositeCommand ImportStudents { get; private set; }

        public CompositeCommand CreateNewProject { get; private set; }

        public CompositeCommand OpenProject { get; private set; }

        public CompositeCommand OpenProjectFile { get; private set; }

        public CompositeCommand SaveProject { get; private set; }

        public CompositeCommand SaveProjectAs { get; private set; }

        public CompositeCommand ExitCommand { get; private set; }

        public CompositeCommand AddPanel { get; private set; }

        public CompositeCommand CreateNewSchool { get; private set; }

        public CompositeCommand CheckForApplicationUpdates { get; private set; }

        public CompositeCommand ShowAnalysis { get; private set; }

        [ImportingConstructor]
        public ApplicationTasks(IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }

            eventAggregator.GetEvent<ProjectCreatedEvent>().Subscribe(x => CanExecuteChanged());
            eventAggregator.GetEvent<ProjectSavedEvent>().Subscribe(x => CanExecuteChanged());
            eventAggregator.GetEvent<ProjectOpenedEvent>().Subscribe(x => CanExecuteChanged());

            ImportStudents = new CompositeCommand();
            CreateNewProject = new CompositeCommand();
            OpenProject = new CompositeCommand();
            OpenProjectFile = new CompositeCommand();
            SaveProject = new CompositeCommand();
            SaveProjectAs = new CompositeCommand();
            ExitCommand = new CompositeCommand();
            AddPanel = new CompositeCommand();
            CreateNewSchool = new CompositeCommand();
            CheckForApplicationUpdates = new CompositeCommand();
            ShowAnalysis = new CompositeCommand();
        }

        /// <summary>
        /// CompositeCommand listens to its registered commands' CanExecuteChanged, so raising the
        /// event on each child also refreshes the composite that controls are bound to.
        /// </summary>
        private void CanExecuteChanged()
        {
            // This list names each composite by hand. A new CompositeCommand property must also be
            // added here, or its commands will not refresh on project events.
            var delegateCommands = new List<CompositeCommand>
            {
                ImportStudents,
                CreateNewProject,
                OpenProject,
                OpenProjectFile,
                SaveProject,
                SaveProjectAs,
                ExitCommand,
                AddPanel,
                CreateNewSchool,
                CheckForApplicationUpdates,
                ShowAnalysis
            }.SelectMany(cc => cc.RegisteredCommands.OfType<DelegateCommandBase>());

            // SelectMany is lazy, so RegisteredCommands is read here, at the moment the event is
            // handled, and not when the query is built.
            foreach (var delegateCommand in delegateCommands)
            {
                delegateCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
