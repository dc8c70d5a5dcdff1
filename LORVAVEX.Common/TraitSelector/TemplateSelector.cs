/*
 * Chooses the data template for each tree item: TraitTemplate for ITrait items and
 * CategoryTemplate for TraitCategoryViewModel items; any other item type raises
 * NotSupportedException.
 */
using System.Windows;
using System.Windows.Controls;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Common.TraitSelector
{
	class TemplateSelector : DataTemplateSelector
	{
		public DataTemplate TraitTemplate { get; set; }
		public DataTemplate CategoryTemplate { get; set; }
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item is ITrait)
			{
				return this.TraitTemplate;
			}
			if (item is TraitCategoryViewModel)
			{
				return this.CategoryTemplate;
			}
			throw new System.NotSupportedException();
		}
	}
}
