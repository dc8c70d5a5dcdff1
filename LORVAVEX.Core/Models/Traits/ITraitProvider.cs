/*
 * Supplies traits, groupings and trait categories, exposing the first two as IList.
 */
using System.Collections.Generic;

namespace LORVAVEX.Core.Models.Traits
{
    public interface ITraitProvider
    {
        IList<ITrait> Traits { get; }
        IList<IStudentGrouping> Groupings { get; }
        IEnumerable<TraitCategory> Categories { get; }
    }
}
