using System;
using AvalonDock;

namespace LORVAVEX.Modules.Workspace.Workspace.PanelSelection
{
    /// <summary>
    /// Interaction logic for PanelsView.xaml; the view of a document tab.
    /// </summary>
    public partial class PanelsView
    {
        public PanelsView(DocumentContent documentContent)
        {
            if (documentContent == null) throw new ArgumentNullException("documentContent");
            InitializeComponent();
            DocumentContent = documentContent;
        }

        /// <summary>
        /// The tab that shows this view.
        /// </summary>
        public DocumentContent DocumentContent { get; private set; }

        public PanelsDirectory ViewModel
        {
            get { return (PanelsDirectory)DataContext; }
            set { DataContext = value; }
        }
    }
}
