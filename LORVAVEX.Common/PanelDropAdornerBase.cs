using System.Globalization;
using System.Windows;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;

namespace LORVAVEX.Common
{
    /// <summary>
    /// Drop adorner that covers the adorned panel with a translucent brush and writes a text in its
    /// middle. Derived adorners choose the text and the brush.
    /// </summary>
    public abstract class PanelDropAdornerBase : DropTargetAdorner
    {
        protected abstract string Text { get; }

        protected abstract Brush Brush { get; }

        protected PanelDropAdornerBase(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = AdornedElement.RenderSize;
            var brush = Brush.Clone();
            brush.Opacity = 0.5;
            drawingContext.DrawRectangle(brush, new Pen(Brush, 2), new Rect(size));

            var text = new FormattedText(Text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
                16, Brushes.Black);
            drawingContext.DrawText(text, new Point((size.Width - text.Width) / 2, (size.Height - text.Height) / 2));
        }
    }

    /// <summary>
    /// Drop adorner for an accepted drop on the graph area.
    /// </summary>
    public class GraphAreaDropAdorner : PanelDropAdornerBase
    {
        protected override string Text { get { return Properties.Resources.GraphAreaDropAdorner_Text_; } }

        protected override Brush Brush { get { return Brushes.LightGreen; } }

        public GraphAreaDropAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }
    }

    /// <summary>
    /// Drop adorner for a drop refused because the data is already on the graph.
    /// </summary>
    public class GraphAreaDropAdornerBlockedExists : PanelDropAdornerBase
    {
        protected override string Text { get { return Properties.Resources.SidebaredGraphControl_Drop_DataExistWarning; } }

        protected override Brush Brush { get { return Brushes.LightCoral; } }

        public GraphAreaDropAdornerBlockedExists(UIElement adornedElement)
            : base(adornedElement)
        {
        }
    }
}
