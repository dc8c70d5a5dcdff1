using System;
using System.Collections.ObjectModel;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Modules.Workspace.Tree
{
    /// <summary>
    /// A node of the project tree that only holds other nodes, such as a group of analyses.
    /// </summary>
    public class TreeNode
    {
        public TreeNode(string name)
        {
            Name = name;
            Children = new ObservableCollection<TreeNode>();
        }

        public string Name { get; set; }

        /// <summary>
        /// Nodes are not renamed in the tree, so this stays false.
        /// </summary>
        public bool IsEditing { get; set; }

        public ObservableCollection<TreeNode> Children { get; private set; }
    }

    /// <summary>
    /// A node that opens a document in a tab: the project, a directory, a school, a school year, a
    /// class or an analysis.
    /// </summary>
    public class DocumentNode : TreeNode, IGuid
    {
        public DocumentNode(string name, IGuid document) : base(name)
        {
            if (document == null) throw new ArgumentNullException("document");
            Document = document;
        }

        public IGuid Document { get; private set; }

        public Guid Guid
        {
            get { return Document.Guid; }
        }
    }
}
