using System.Collections.Generic;

namespace LORVAVEX.Common.Processor
{
    /// <summary>
    /// Count is the number of students with both scores. Ci90 and Ci95 are half-widths around LORVAVEX.
    /// </summary>
    public class ProcessingResult
    {
        public double Ci90;
        public double Ci95;
        public double LORVAVEX;
        public IList<double> Residuals;
        public int Count;
    }
}
