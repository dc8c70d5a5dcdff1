/*
 * Exports to MEF a technikum average measure over the raw MMA-P score trait, which is fetched from
 * the trait registry at construction. All logic is in MatMeasureAVGT.
 */
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models.GroupMeasures;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Matura.Measures
{
    [Export(typeof(IGroupMeasure))]
    [DataContract]
    public class MatMMAPAvgT : MatMeasureAVGT
    {
        public MatMMAPAvgT()
        {
            this._trait = ServiceLocator.Current.GetInstance<LORVAVEX.Core.Models.Traits.ITraitRegistry>()["mat.score.mma-p@raw"];
        }
    }
}
