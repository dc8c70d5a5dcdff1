using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using LORVAVEX.Core.Utils;

namespace LORVAVEX.Common.DynamicGrid
{
    /// <summary>
    /// This class helps us to work around some of the limitations we have with
    /// our lookless controls.  Two things in particular make lookless controls
    /// difficult to work with, template generation, and control lookup.
    /// 
    /// You use this class by exporting it on your part, and calling the
    /// required methods from your lookless control.
    /// 
    /// This is probably not suitable for a part that will be used by multiple
    /// clients simultaneously.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ILooklessControlHelper))]
    public class LooklessControlHelper : FrameworkElement, ILooklessControlHelper
    {
        #region ILooklessControlHelper Members

        /// <summary>
        /// Only callable through ILooklessControlHelper. The control's template must already be
        /// applied, or Template is null. Returns null when the part is missing or is not a T.
        /// </summary>
        T ILooklessControlHelper.GetTemplate<T>(Control element, string partName)
        {
            return (element.Template.FindName(partName, element) as T);
        }

        #endregion
    }
}
