/*
 * Drop adorner for a graph area that refuses a drop. It gives the base class a light coral brush
 * and a localized text, and adds no behaviour of its own.
 */
namespace LORVAVEX.Common
{
    public class GraphAreaDropAdornerBlocked : PanelDropAdornerBase
    {
        #region -Properties -

        protected override string Text { get { return Properties.Resources.GraphAreaDropAdornerBlocked_Text_; } }
       
        protected override System.Windows.Media.Brush Brush { get { return System.Windows.Media.Brushes.LightCoral; } }

        #endregion
      
        public GraphAreaDropAdornerBlocked(System.Windows.UIElement adornedElement)
            : base(adornedElement)
        {
        
        }
    }
}
