/*
 * Hands out an endless sequence of chart brushes that wraps around a fixed palette.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace LORVAVEX.Common.Graph
{
    public class ColorCycler
    {
        public readonly Brush[] BrushColours = { Brushes.DodgerBlue, Brushes.LimeGreen, Brushes.OrangeRed, Brushes.Gold, 
                                                 Brushes.DarkViolet, Brushes.DeepPink, Brushes.DarkOrange, Brushes.LightSkyBlue, 
                                                 Brushes.DarkMagenta, Brushes.Gray };

        public IEnumerable<Brush> Sequence(bool skipFirst = false)
        {
            int i = skipFirst ? 1 : 0;
            while(true)
            {
                yield return BrushColours[i];
                // Without skipFirst the indices run 0, 2, 3, …, 9, 0, 2, so index 1 is always
                // skipped. With skipFirst they run 1 to 9 and then 0, 1, so the whole palette is
                // used.
                i = (i + (i != 0 || skipFirst ? 1 : 2))%BrushColours.Length;
            }
        }
    }
}
