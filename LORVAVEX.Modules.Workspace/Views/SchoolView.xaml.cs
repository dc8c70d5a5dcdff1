using System;
using AvalonDock;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// Interaction logic for SchoolView.xaml; the view of a document tab.
    /// </summary>
    public partial class SchoolView
    {
        public SchoolView(DocumentContent documentContent)
        {
            if (documentContent == null) throw new ArgumentNullException("documentContent");
            InitializeComponent();
            DocumentContent = documentContent;
        }

        /// <summary>
        /// The tab that shows this view.
        /// </summary>
        public DocumentContent DocumentContent { get; private set; }

        public SchoolViewModel ViewModel
        {
            get { return (SchoolViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
