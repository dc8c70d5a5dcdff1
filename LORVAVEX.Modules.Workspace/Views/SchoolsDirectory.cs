/*
 * Backs the schools tab: a named list of schools with commands that publish open, create and
 * remove events through the aggregator. Each instance gets a new Guid, so two directories built
 * for the same project have different Guids. Name and Schools are filled in by whoever creates the
 * directory.
 */
using System;
using System.Collections.ObjectModel;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// The schools tab: the project's schools, to open, add or remove.
    /// </summary>
    public class SchoolsDirectory : IGuid
    {
        public SchoolsDirectory()
        {
            // The Guid is random per instance and does not come from the project.
            Guid = Guid.NewGuid();
            OpenSchool = new DelegateCommand<School>(school =>
                EventAggregator.GetEvent<OpenDocumentEvent>().Publish(new DocumentMsg { Document = school }));
            // A new school starts as SchoolType.Unknown. It is attached to the shell's current
            // project, which is read when the command runs, not to the project whose schools this
            // directory lists.
            AddSchool = new DelegateCommand(() =>
                EventAggregator.GetEvent<SchoolCreatedEvent>().Publish(new SchoolCreatedMsg
                {
                    School = new School(SchoolType.Unknown) { Project = ServiceLocator.Current.GetInstance<IShellViewModel>().Project }
                }));
            RemoveSchool = new DelegateCommand<School>(school =>
                EventAggregator.GetEvent<SchoolRemovedEvent>().Publish(new RemovedSchoolMsg { School = school }));
        }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        public ObservableCollection<School> Schools { get; set; }

        public DelegateCommand<School> OpenSchool { get; private set; }

        public DelegateCommand AddSchool { get; private set; }

        public DelegateCommand<School> RemoveSchool { get; private set; }

        private static IEventAggregator EventAggregator
        {
            // The aggregator is resolved on each access, so a command never holds a stale
            // reference.
            get { return ServiceLocator.Current.GetInstance<IEventAggregator>(); }
        }
    }
}
