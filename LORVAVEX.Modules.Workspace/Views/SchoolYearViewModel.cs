using System;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// The school year tab: its end year and its classes to open, add or remove. A class added
    /// here counts as made from the tree, so it gets the default traits of its school type.
    /// </summary>
    public class SchoolYearViewModel
    {
        public SchoolYearViewModel(SchoolYear schoolYear)
        {
            if (schoolYear == null) throw new ArgumentNullException("schoolYear");
            SchoolYear = schoolYear;

            AddClass = new DelegateCommand(() =>
                EventAggregator.GetEvent<ClassCreatedEvent>().Publish(new ClassCreatedMsg { Class = new Class(SchoolYear, Class.NewClassSymbol(SchoolYear), true) }));
            OpenClass = new DelegateCommand<Class>(@class =>
                EventAggregator.GetEvent<OpenDocumentEvent>().Publish(new DocumentMsg { Document = @class }));
            RemoveClass = new DelegateCommand<Class>(@class =>
                EventAggregator.GetEvent<ClassRemovedEvent>().Publish(new RemovedClassMsg { Class = @class }));
            RemoveSchoolYear = new DelegateCommand(() =>
                EventAggregator.GetEvent<SchoolYearRemovedEvent>().Publish(new RemovedSchoolYearMsg { SchoolYear = SchoolYear }));
        }

        public SchoolYear SchoolYear { get; private set; }

        public DelegateCommand AddClass { get; private set; }

        public DelegateCommand<Class> OpenClass { get; private set; }

        public DelegateCommand<Class> RemoveClass { get; private set; }

        public DelegateCommand RemoveSchoolYear { get; private set; }

        private static IEventAggregator EventAggregator
        {
            get { return ServiceLocator.Current.GetInstance<IEventAggregator>(); }
        }
    }
}
