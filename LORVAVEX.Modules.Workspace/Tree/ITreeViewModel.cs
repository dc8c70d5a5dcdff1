using System.Collections.ObjectModel;
using System.Windows.Input;

namespace LORVAVEX.Modules.Workspace.Tree
{
    /// <summary>
    /// The project tree: one root node per project, and the command that opens a node's document.
    /// </summary>
    public interface ITreeViewModel
    {
        ObservableCollection<TreeNode> Projects { get; }

        /// <summary>
        /// Opens the document of the DocumentNode given as parameter.
        /// </summary>
        ICommand OpenDocument { get; }

        /// <summary>
        /// Builds the tree again from the shell's project.
        /// </summary>
        void Initialize();
    }
}
