using System;
using AvalonDock;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// Interaction logic for ProjectView.xaml; the view of a document tab.
    /// </summary>
    public partial class ProjectView
    {
        public ProjectView(DocumentContent documentContent)
        {
            if (documentContent == null) throw new ArgumentNullException("documentContent");
            InitializeComponent();
            DocumentContent = documentContent;
        }

        /// <summary>
        /// The tab that shows this view.
        /// </summary>
        public DocumentContent DocumentContent { get; private set; }

        public ProjectViewModel ViewModel
        {
            get { return (ProjectViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
