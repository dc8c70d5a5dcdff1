/*
 * The MEF export for IWorkspaceViewModel; its tab list starts empty and is never replaced, so
 * bindings to Tabs stay valid.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using AvalonDock;

namespace LORVAVEX.Modules.Workspace.Workspace
{
    [Export(typeof(IWorkspaceViewModel))]
    public class WorkspaceViewModel : IWorkspaceViewModel
    {
        public WorkspaceViewModel()
        {
            Tabs = new ObservableCollection<DocumentContent>();
        }

        public ObservableCollection<DocumentContent> Tabs { get; private set; }
    }
}
