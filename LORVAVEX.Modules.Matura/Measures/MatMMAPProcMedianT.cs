/*
 * Exports to MEF a technikum median measure over the percentage MMA-P score trait, which is
 * resolved from the trait registry at construction. MatMeasureMedianT supplies all other
 * behaviour.
 */
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models.GroupMeasures;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Matura.Measures
{
    [DataContract]
    [Export(typeof(IGroupMeasure))]
    public class MatMMAPProcMedianT : MatMeasureMedianT
    {
        public MatMMAPProcMedianT()
        {
            this._trait = ServiceLocator.Current.GetInstance<LORVAVEX.Core.Models.Traits.ITraitRegistry>()["mat.score.mma-p@percent"];
        }
    }
}
