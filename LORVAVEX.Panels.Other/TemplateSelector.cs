/*
 * Two selectors choose the data template and the container style for each entry of a mixed list. A
 * MeasureSelection gets the measure version and a MeasureCategory gets the category version. Any
 * other item throws NotSupportedException.
 */
using System.Windows;
using System.Windows.Controls;
using LORVAVEX.Core.Models.GroupMeasures;

namespace LORVAVEX.Panels.Other
{

    // Simple item template selector
    // that when assigned items can separate the item being a measure 
    // or a category
    internal class TemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Returned as is, so a template left unset yields null.
        /// </summary>
        public DataTemplate MeasureTemplate { get; set; }
        public DataTemplate CategoryTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is MeasureSelection)
                return MeasureTemplate;
            else if (item is MeasureCategory)
                return CategoryTemplate;
            // Reached for any other type, and for null, so the bound list may hold only these two
            // types.
            throw new System.NotSupportedException();
        }
    }
    /// <summary>
    /// Applies the same type test as TemplateSelector, but returns styles instead of templates.
    /// </summary>
    internal class MeasureStyleSelector : StyleSelector
    {
        public Style MeasureStyle { get; set; }
        public Style CategoryStyle { get; set; }
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is MeasureSelection)
                return MeasureStyle;
            else if (item is MeasureCategory)
                return CategoryStyle;
            // Any other item, null included, throws here too.
            throw new System.NotSupportedException();
        }

    }

}
