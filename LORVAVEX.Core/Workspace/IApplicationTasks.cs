/*
 * Shared commands for ribbon tasks such as project files, student import, panels, updates,
 * analysis and exit.
 */
using Microsoft.Practices.Prism.Commands;

namespace LORVAVEX.Core.Workspace
{
    /// <summary>
    /// Task definitions for ribbon buttons with MultiEventCommandBehavior.
    /// </summary>
    public interface IApplicationTasks
    {
        /// <summary>
        /// Each property is a Prism CompositeCommand, so several modules can register child
        /// commands under one ribbon button.
        /// </summary>
        CompositeCommand ImportStudents { get; }
        CompositeCommand CreateNewProject { get; }
        CompositeCommand OpenProject { get; }
        CompositeCommand OpenProjectFile { get; }
        CompositeCommand SaveProject { get; }
        CompositeCommand SaveProjectAs { get; }
        CompositeCommand ExitCommand { get; }
        CompositeCommand AddPanel { get; }
        CompositeCommand CreateNewSchool { get; }
        CompositeCommand CheckForApplicationUpdates { get; }
        CompositeCommand ShowAnalysis { get; }
    }
}
