/*
 * User control that hosts a Visifire chart inside the sidebared graph control, exposes that
 * control, and shows an axis scrollbar only while that axis is zoomed in.
 */
using System;
using System.Windows.Controls;

using Visifire.Charts;

namespace LORVAVEX.Common.Graph.ResultDistributionGraph
{
	/// <summary>
	/// Interaction logic for ResultDistributionGraphPanelView.xaml
	/// </summary>
	public partial class ResultDistributionGraphPanelView : UserControl
	{
		public SidebaredGraphControl SidebaredGraph { get; set; }

		public ResultDistributionGraphPanelView()
		{
			InitializeComponent();

			this.SidebaredGraph = SidebaredGraphControl;
		}

		private void Axis_OnZoom(object sender, AxisZoomEventArgs e)
		{
			var axis = sender as Axis;

			// Both sides are rounded to integers first, so a zoom from 0 to 0.4 at the minimum
			// counts as no zoom.
			if (Convert.ToInt32(axis.ActualAxisMinimum) < Convert.ToInt32(e.MinValue) ||
				Convert.ToInt32(axis.ActualAxisMaximum) > Convert.ToInt32(e.MaxValue))
			{
				axis.ScrollBarSize = 10;
			}
			else
			{
				axis.ScrollBarSize = 0;

			}
		}
	}
}
