using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Workspace
{
    /// <summary>
    /// Allows for commands such as "Spwan Tab (with this project)"
    /// </summary>
    public interface IShellViewModel
    {
        /// <summary>
        /// Project shown by the shell.
        /// </summary>
        Project Project { get; set; }
        /// <summary>
        /// Set when there are unsaved changes.
        /// </summary>
        bool ProjectDirty { get; set; }

        bool AutomaticUpdatesEnabled { get; set; }
    }
}
