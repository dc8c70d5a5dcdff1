/*
 * Picks a style for each tree item: TraitStyle for ITrait items and CategoryStyle for
 * TraitCategoryViewModel items; any other item raises NotSupportedException.
 */
using System.Windows;
using System.Windows.Controls;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Common.TraitSelector
{
	class StyleSelector : System.Windows.Controls.StyleSelector
	{
		public Style TraitStyle { get; set; }
		public Style CategoryStyle { get; set; }
		public override Style SelectStyle(object item, DependencyObject container)
		{
			if (item is ITrait)
			{
				return this.TraitStyle;
			}
			if (item is TraitCategoryViewModel)
			{
				return this.CategoryStyle;
			}
			throw new System.NotSupportedException();
		}
	}
}
