/*
 * Backs a class tab: it holds the class it was given and one command that publishes a
 * ClassRemovedEvent carrying that class.
 */
using System;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// The class tab: the class and its students.
    /// </summary>
    public class ClassViewModel
    {
        public ClassViewModel(Class @class)
        {
            if (@class == null) throw new ArgumentNullException("class");
            Class = @class;
            // The event aggregator is looked up through the service locator each time the command
            // runs, not when the view model is built.
            RemoveClass = new DelegateCommand(() =>
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ClassRemovedEvent>().Publish(new RemovedClassMsg { Class = Class }));
        }

        public Class Class { get; private set; }

        public DelegateCommand RemoveClass { get; private set; }
    }
}
