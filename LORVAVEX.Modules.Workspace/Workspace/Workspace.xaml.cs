using System.ComponentModel.Composition;

namespace LORVAVEX.Modules.Workspace.Workspace
{
    /// <summary>
    /// The workspace that replaces the welcome pane once a project exists: the project tree on
    /// the left and the document tabs on the right.
    /// </summary>
    [Export]
    public partial class Workspace
    {
        [ImportingConstructor]
        public Workspace(IWorkspaceViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
