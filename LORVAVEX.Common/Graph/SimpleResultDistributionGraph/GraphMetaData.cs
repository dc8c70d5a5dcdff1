/*
 * Plain data holders for a distribution graph. CustomDataSeries is one labelled point with a
 * position and a value, and GraphMetaData gathers axis limits, title endings and the list of
 * points.
 */
using System.Collections.Generic;

namespace LORVAVEX.Common.Graph.SimpleResultDistributionGraph
{
    public class CustomDataSeries
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public double Value { get; set; }

        public double XValue { get; set; }
    }

    public class GraphMetaData
    {
        public string TitleEndPredicted;
        public string TitleEnd;
        public double Xmin;
        public double Xmax;
        public List<CustomDataSeries> Xvalues;
        public double YMaxPredicted;
        public double YMaxActual;
        public double Ymax;
    }
}
