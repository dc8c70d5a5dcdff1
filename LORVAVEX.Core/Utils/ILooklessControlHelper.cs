/*
 * Fetches a named template part of a WPF control, typed as a DependencyObject subclass.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LORVAVEX.Core.Utils
{
    public interface ILooklessControlHelper
    {
        T GetTemplate<T>(Control element, [Localizable(false)] string partName) where T : DependencyObject;
    }
}
