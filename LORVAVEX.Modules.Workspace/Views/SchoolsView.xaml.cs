using System;
using AvalonDock;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// Interaction logic for SchoolsView.xaml; the view of a document tab.
    /// </summary>
    public partial class SchoolsView
    {
        public SchoolsView(DocumentContent documentContent)
        {
            if (documentContent == null) throw new ArgumentNullException("documentContent");
            InitializeComponent();
            DocumentContent = documentContent;
        }

        /// <summary>
        /// The tab that shows this view.
        /// </summary>
        public DocumentContent DocumentContent { get; private set; }

        public SchoolsDirectory ViewModel
        {
            get { return (SchoolsDirectory)DataContext; }
            set { DataContext = value; }
        }
    }
}
