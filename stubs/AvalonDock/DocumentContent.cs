// Plain stand-in for AvalonDock 1.x DocumentContent: a document shown as a tab of a DockingManager. It
// holds its Title and content, can be made the active tab and closed; closing removes it from the
// collection of documents it sits in. Only the members LORVAVEX uses, written from its callers.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    public class DocumentContent : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(DocumentContent), new PropertyMetadata(null));

        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>True while this is the selected tab of its DockingManager.</summary>
        public bool IsActiveDocument { get; internal set; }

        /// <summary>True while this is the selected tab of its DockingManager (documents are the only content here).</summary>
        public bool IsActiveContent
        {
            get { return IsActiveDocument; }
        }

        /// <summary>The DockingManager showing this document, once one does.</summary>
        internal DockingManager Manager { get; set; }

        public void Activate()
        {
            if (Manager != null)
                Manager.SelectedItem = this;
        }

        public void Close()
        {
            if (Manager == null)
                return;
            var source = Manager.ItemsSource as IList;
            if (source != null)
                source.Remove(this);
            else
                Manager.Items.Remove(this);
        }
    }
}
