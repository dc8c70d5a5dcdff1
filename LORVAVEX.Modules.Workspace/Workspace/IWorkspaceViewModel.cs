using System.Collections.ObjectModel;
using AvalonDock;

namespace LORVAVEX.Modules.Workspace.Workspace
{
    /// <summary>
    /// The document tabs of the workspace. Each tab's Tag holds the Guid of the document it shows.
    /// </summary>
    public interface IWorkspaceViewModel
    {
        ObservableCollection<DocumentContent> Tabs { get; }
    }
}
