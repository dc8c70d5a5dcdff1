/*
 * Wraps a TraitCategory with a mixed list of ITrait items and nested category view models, forming
 * a tree.
 */
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Common.TraitSelector
{
	class TraitCategoryViewModel
	{
		public TraitCategoryViewModel()
		{
			this.NestedTraits = new List<object>();
		}
		public TraitCategory Category { get; set; }
		public string Name { get { return this.Category.Name; } }

		public List<object> NestedTraits { get; private set; }

		/// <summary>
		/// Recurses through nested categories, so this is true only if some descendant holds a
		/// trait.
		/// </summary>
		public bool HasTraits()
		{
			return this.NestedTraits.OfType<ITrait>().Any() ||
			       this.NestedTraits.OfType<TraitCategoryViewModel>().Any(x => x.HasTraits());
		}
	}
}
