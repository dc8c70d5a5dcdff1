/*
 * Callback signature that reports the chosen group measure together with the object raising it.
 */
using LORVAVEX.Core.Models.GroupMeasures;
using System.Windows;
using System.Windows.Controls;

namespace LORVAVEX.Panels.Other
{
    public delegate void MeasureSelectedHandler(object sender, IGroupMeasure selectedMeasure);
    
}
