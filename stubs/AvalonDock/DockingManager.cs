// Plain stand-in for AvalonDock 1.x DockingManager: no docking, the documents it is given (Items, or
// ItemsSource bound to a collection of DocumentContent) are shown as the tabs of a TabControl, each
// headed by its Title. Written for LORVAVEX's workspace view.
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Data;

namespace AvalonDock
{
    public class DockingManager : TabControl
    {
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    Release(item as DocumentContent);
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                    Adopt(item as DocumentContent);
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (var item in Items)
                    Adopt(item as DocumentContent);
        }

        protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var document = item as DocumentContent;
            var tab = element as TabItem;
            if (document != null && tab != null)
                tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Title") { Source = document });
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (var item in e.RemovedItems)
                if (item is DocumentContent)
                    ((DocumentContent) item).IsActiveDocument = false;
            foreach (var item in e.AddedItems)
                if (item is DocumentContent)
                    ((DocumentContent) item).IsActiveDocument = true;
        }

        private void Adopt(DocumentContent document)
        {
            if (document != null)
                document.Manager = this;
        }

        private void Release(DocumentContent document)
        {
            if (document != null && document.Manager == this)
            {
                document.Manager = null;
                document.IsActiveDocument = false;
            }
        }
    }
}
