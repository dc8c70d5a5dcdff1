/*
 * Builds a liceum median over the combined "mat.score.mma@100/15" trait. Unlike the exported
 * measures, this class has no Export attribute.
 */
using System.Runtime.Serialization;
using LORVAVEX.Core.Models.GroupMeasures;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Matura.Measures
{
    [DataContract]
    public class MatMMAPMedianLO10015 : MatMeasureMedianLO
    {
        public MatMMAPMedianLO10015()
        {
            this._trait = ServiceLocator.Current.GetInstance<LORVAVEX.Core.Models.Traits.ITraitRegistry>()["mat.score.mma@100/15"];
        }
    }
}
