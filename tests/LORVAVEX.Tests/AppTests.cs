/*
 * Composes the application tasks with Prism's real event aggregator and checks how they react to
 * project events. One empty child command is registered in each of the tasks' composite commands.
 * The test then counts how often each child raises CanExecuteChanged after the project created,
 * saved and opened events.
 */
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace LORVAVEX.Tests
{
    [Collection(Composition.Collection)]
    public class AppTests
    {
        /// <summary>
        /// The eleven composite commands the test expects to react to project events, all taken
        /// from the composed tasks.
        /// </summary>
        private static CompositeCommand[] Composites(IApplicationTasks tasks)
        {
            return new[]
            {
                tasks.ImportStudents, tasks.CreateNewProject, tasks.OpenProject, tasks.OpenProjectFile, tasks.SaveProject,
                tasks.SaveProjectAs, tasks.ExitCommand, tasks.AddPanel, tasks.CreateNewSchool,
                tasks.CheckForApplicationUpdates, tasks.ShowAnalysis
            };
        }

        [Fact]
        public void ProjectEventRefreshesEveryRegisteredCommand()
        {
            // ApplicationTasks composes from the application's assembly with the Prism event aggregator.
            var container = Composition.Compose(new[] { typeof(ApplicationTasks), typeof(EventAggregator) });
            var tasks = container.GetExportedValue<IApplicationTasks>();
            var eventAggregator = container.GetExportedValue<IEventAggregator>();

            var composites = Composites(tasks);

            // Raise counts per composite start at zero, so a composite whose child never
            // re-announces fails the first check.
            var raised = new Dictionary<CompositeCommand, int>();
            foreach (var composite in composites)
            {
                var child = new DelegateCommand(() => { });
                var owner = composite;
                raised[owner] = 0;
                child.CanExecuteChanged += (s, e) => raised[owner]++;
                composite.RegisterCommand(child);
            }

            eventAggregator.GetEvent<ProjectCreatedEvent>().Publish(new ProjectCreatedMsg());
            // A single published event must raise each child's CanExecuteChanged exactly once, not
            // zero or several times.
            Assert.All(composites, c => Assert.Equal(1, raised[c]));

            eventAggregator.GetEvent<ProjectSavedEvent>().Publish(new ProjectSavedMsg());
            eventAggregator.GetEvent<ProjectOpenedEvent>().Publish(new ProjectOpenedMsg());
            // Counts add up across events: one from the created event, plus one each from the
            // saved and opened events, gives 3.
            Assert.All(composites, c => Assert.Equal(3, raised[c]));
        }
    }
}
