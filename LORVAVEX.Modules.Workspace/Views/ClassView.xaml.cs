using System;
using AvalonDock;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// Interaction logic for ClassView.xaml; the view of a document tab.
    /// </summary>
    public partial class ClassView
    {
        public ClassView(DocumentContent documentContent)
        {
            if (documentContent == null) throw new ArgumentNullException("documentContent");
            InitializeComponent();
            DocumentContent = documentContent;
        }

        /// <summary>
        /// The tab that shows this view.
        /// </summary>
        public DocumentContent DocumentContent { get; private set; }

        public ClassViewModel ViewModel
        {
            get { return (ClassViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
