using System.ComponentModel.Composition;

namespace LORVAVEX.Modules.Workspace.Workspace
{
    /// <summary>
    /// The welcome pane: shown alone in the workspace region until a project exists, and later in a
    /// tab of its own. The instance made by MEF gets its view model from MEF; a tab's instance is
    /// given one.
    /// </summary>
    [Export]
    public partial class WelcomePane
    {
        public WelcomePane()
        {
            InitializeComponent();
        }

        [Import]
        public WelcomePaneViewModel ViewModel
        {
            get { return (WelcomePaneViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
