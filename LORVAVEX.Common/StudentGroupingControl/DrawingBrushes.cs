/*
 * String-keyed dictionary of DrawingBrush objects that adds no members of its own.
 */
using System.Windows.Media;

namespace LORVAVEX.Common.StudentGroupingControl
{
    using System.Collections.Generic;

    public class DrawingBrushes : Dictionary<string, DrawingBrush>
    {      
    }
}
