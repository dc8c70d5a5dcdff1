/*
 * A labelled panel group with an image source; the constructor starts it with an empty list.
 */
using System.Collections.Generic;

namespace LORVAVEX.Core.Models
{
    public class PanelCategory
    {
        public PanelCategory() {
            PanelInfos = new List<PanelInfo>();
        }

        public string Label { get; set; }
        public IList<PanelInfo> PanelInfos { get; set; }
        public string ImageSource { get; set; }
    }
}
