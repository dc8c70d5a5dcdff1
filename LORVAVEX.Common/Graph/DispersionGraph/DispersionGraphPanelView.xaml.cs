/*
 * Code-behind for a dispersion graph panel: after the XAML is loaded it exposes the named
 * sidebared graph control through a property, and it shows or hides an axis scrollbar as the user
 * zooms.
 */
using System;
using System.Windows.Controls;
using Visifire.Charts;

namespace LORVAVEX.Common.Graph.DispersionGraph
{
    public partial class DispersionGraphPanelView : UserControl
    {
        #region -Private Fields-

        #endregion

        #region -Public Properties-
        public SidebaredGraphControl SidebaredGraph { get; set; }       
        #endregion

        #region -Constructors-

        public DispersionGraphPanelView()
        {
            InitializeComponent(); 
            this.SidebaredGraph = SidebaredGraphControl;
        }

        #endregion

        private void Axis_OnZoom(object sender, AxisZoomEventArgs e)
        {
            Axis axis = sender as Axis;

            // Both ranges are rounded to whole numbers before comparing. For example, with an axis
            // of 0 to 100, zooming to 20 to 80 narrows the view, so a 10-unit scrollbar appears;
            // zooming back to 0 to 100 hides it.
            if (Convert.ToInt32(axis.ActualAxisMinimum) < Convert.ToInt32(e.MinValue) || Convert.ToInt32(axis.ActualAxisMaximum) > Convert.ToInt32(e.MaxValue))
            {
                axis.ScrollBarSize = 10.0;
            }

            else
            {
                axis.ScrollBarSize = 0.0;
            }
        }
    }
}
