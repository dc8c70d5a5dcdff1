/*
 * Contract for proposing which trait each named import column holds, given the available traits.
 */
using LORVAVEX.Core.Models.Traits;
using System.Collections.Generic;

namespace LORVAVEX.Modules.Importer.Models
{
    public interface ITraitMappingSuggestions
    {
        IDictionary<string, IStaticTrait> SuggestTraits(IList<string> columns, IList<IStaticTrait> allTraits);
    }
}
