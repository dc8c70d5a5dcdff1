using System;
using AvalonDock;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// Interaction logic for SchoolYearView.xaml; the view of a document tab.
    /// </summary>
    public partial class SchoolYearView
    {
        public SchoolYearView(DocumentContent documentContent)
        {
            if (documentContent == null) throw new ArgumentNullException("documentContent");
            InitializeComponent();
            DocumentContent = documentContent;
        }

        /// <summary>
        /// The tab that shows this view.
        /// </summary>
        public DocumentContent DocumentContent { get; private set; }

        public SchoolYearViewModel ViewModel
        {
            get { return (SchoolYearViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
