// Plain stand-in for GongSolutions.Wpf.DragDrop: the drop-target interfaces LORVAVEX implements, the
// attached properties its XAML sets (held, with no drag handling of their own) and the drop adorners
// it names. Only the members LORVAVEX uses, written from its callers.
using System;
using System.Windows;
using System.Windows.Documents;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    public interface IDropInfo
    {
        object Data { get; }

        int InsertIndex { get; }

        Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }
    }

    public static class DragDrop
    {
        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop), new PropertyMetadata(null));

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool) target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget) target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }
    }

    /// <summary>Base of the adorners a drop target shows over itself while something is dragged over it.</summary>
    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }
    }

    public static class DropTargetAdorners
    {
        public static Type Insert
        {
            get { return typeof(DropTargetInsertionAdorner); }
        }
    }

    public class DropTargetInsertionAdorner : DropTargetAdorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }
    }
}
