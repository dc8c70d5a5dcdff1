/*
 * Hands out chart marker shapes from a fixed list of six and starts over once the list is used up.
 */
using System.Collections.Generic;
using Visifire.Commons;

namespace LORVAVEX.Common
{
    public class ShapesCycler
    {
        public readonly MarkerTypes[] Markers = {
            MarkerTypes.Circle, MarkerTypes.Square, MarkerTypes.Triangle,
            MarkerTypes.Cross, MarkerTypes.Diamond, MarkerTypes.Line};

        public IEnumerable<MarkerTypes> Sequence()
        {
            int i = 0;
            // The iterator never ends, so callers must bound it, for example with Take. After Line
            // at index 5, (5 + 1) % 6 sets i back to 0, giving Circle again.
            while(true)
            {
                yield return Markers[i];

                i = (i + 1) % Markers.Length;
            }
        }
    }
}
