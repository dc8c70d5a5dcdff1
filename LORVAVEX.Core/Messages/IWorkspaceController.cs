using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Messages
{
    /// <summary>
    /// A controller used during workspace initialization in LORVAVEX, allowing a module
    /// to communicate with another asynchronously.
    /// </summary>
    public interface IWorkspaceController
    {
        /// <summary>
        /// Opens the tab for the document with the given Guid.
        /// </summary>
        void OpenTab(IGuid document);

        /// <summary>
        /// Gets or sets whether the workspace was initialized correctly.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the the workspace was initialized.
        /// <see langword="false" /> otherwise.
        /// </value>
        bool IsWorkspaceInitialized { get; set; }

        /// <summary>
        /// Re-opens the tabs from a given project.
        /// </summary>
        /// <param name="project">The project.</param>
        void ReopenTabs(Project project);
    }
}
