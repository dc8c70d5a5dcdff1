/*
 * Read-only access to registered traits, static traits, groupings and categories, with lookup by
 * ID.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace LORVAVEX.Core.Models.Traits
{
    public interface ITraitRegistry
    {
        /// <summary>
        /// Key is a non-localized trait ID, as in ITrait.ID.
        /// </summary>
        ITrait this[[Localizable(false)]string traitID] { get; }

        IEnumerable<ITrait> Traits { get; }
        IEnumerable<IStaticTrait> StaticTraits { get; }
        IEnumerable<IStudentGrouping> StudentGroupings { get; }
        IEnumerable<TraitCategory> TraitCategories { get; }
    }
}
