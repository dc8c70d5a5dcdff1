/*
 * Backs a school tab. Each of its four commands only publishes an event through the aggregator: a
 * new SchoolYear built for this school, a year to open as a document, a year to remove, or this
 * school to remove. SchoolTypes lists every SchoolType value, for choosing the school's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// The school tab: the school's name, code and type, and its school years to open, add or
    /// remove.
    /// </summary>
    public class SchoolViewModel
    {
        public SchoolViewModel(School school)
        {
            if (school == null) throw new ArgumentNullException("school");
            School = school;

            // Each execution builds a fresh SchoolYear, passing this school to its constructor,
            // and publishes it.
            AddSchoolYear = new DelegateCommand(() =>
                EventAggregator.GetEvent<SchoolYearCreatedEvent>().Publish(new SchoolYearCreatedMsg { SchoolYear = new SchoolYear(School) }));
            // The year arrives as the command parameter and is published as it is; no null check
            // is made here.
            OpenSchoolYear = new DelegateCommand<SchoolYear>(year =>
                EventAggregator.GetEvent<OpenDocumentEvent>().Publish(new DocumentMsg { Document = year }));
            RemoveSchoolYear = new DelegateCommand<SchoolYear>(year =>
                EventAggregator.GetEvent<SchoolYearRemovedEvent>().Publish(new RemovedSchoolYearMsg { SchoolYear = year }));
            RemoveSchool = new DelegateCommand(() =>
                EventAggregator.GetEvent<SchoolRemovedEvent>().Publish(new RemovedSchoolMsg { School = School }));
        }

        public School School { get; private set; }

        /// <summary>
        /// The value list is built again on every get and keeps the enum's declaration order.
        /// </summary>
        public IEnumerable<SchoolType> SchoolTypes
        {
            get { return Enum.GetValues(typeof(SchoolType)).Cast<SchoolType>(); }
        }

        public DelegateCommand AddSchoolYear { get; private set; }

        public DelegateCommand<SchoolYear> OpenSchoolYear { get; private set; }

        public DelegateCommand<SchoolYear> RemoveSchoolYear { get; private set; }

        public DelegateCommand RemoveSchool { get; private set; }

        /// <summary>
        /// The aggregator is resolved on every access and not cached, so each command uses whatever
        /// the locator returns when it runs.
        /// </summary>
        private static IEventAggregator EventAggregator
        {
            get { return ServiceLocator.Current.GetInstance<IEventAggregator>(); }
        }
    }
}
