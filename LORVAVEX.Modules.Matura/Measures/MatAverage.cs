/*
 * Declares twelve exported group measures, each a thin subclass of one of four base classes whose
 * constructor only sets the inherited _trait field. The trait is looked up by ID in the
 * ITraitRegistry from the service locator, so the locator and registry must be ready before MEF
 * constructs any of these classes. Three trait IDs are covered, and each is paired with all four
 * bases: mma on the 100/15 scale, mma-r as a percent, and mma-r raw.
 */
namespace LORVAVEX.Modules.Matura.Measures
{
    using System.ComponentModel.Composition;
    using System.Runtime.Serialization;

    using LORVAVEX.Core.Models.GroupMeasures;
    using LORVAVEX.Core.Models.Traits;

    using Microsoft.Practices.ServiceLocation;

    [DataContract] [Export(typeof (IGroupMeasure))]
    public class MatMMAAvgLO10015 : MatMeasureAVGLO
    {
        /// <summary>
        /// The registry is queried on every construction, so each instance holds whatever trait the
        /// registry returns for this ID at that moment.
        /// </summary>
        public MatMMAAvgLO10015() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma@100/15"]; }
    }

    [DataContract] [Export(typeof (IGroupMeasure))]
    public class MatMMAMedianLO10015 : MatMeasureMedianLO
    {
        public MatMMAMedianLO10015() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma@100/15"]; }
    }

    [DataContract] [Export(typeof (IGroupMeasure))]
    public class MatMMAAvgT10015 : MatMeasureAVGT
    {
        public MatMMAAvgT10015() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma@100/15"]; }
    }

    [DataContract] [Export(typeof (IGroupMeasure))]
    public class MatMMAMedianT10015 : MatMeasureMedianT
    {
        public MatMMAMedianT10015() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma@100/15"]; }
    }


    /// <summary>
    /// The four classes below share the mma-r percent trait and differ only in their base class.
    /// </summary>
    [DataContract] [Export(typeof (IGroupMeasure))]
    public class MatLorvavexMMARProcLO : MatMeasureAVGLO
    {
        public MatLorvavexMMARProcLO() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-r@percent"]; }
    }

    [DataContract] [Export(typeof (IGroupMeasure))]
    public class MatMMARProcMedianLO : MatMeasureMedianLO
    {
        public MatMMARProcMedianLO() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-r@percent"]; }
    }

    [DataContract] [Export(typeof (IGroupMeasure))]
    public class MatLorvavexMMARProcT : MatMeasureAVGT
    {
        public MatLorvavexMMARProcT() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-r@percent"]; }
    }

    [DataContract] [Export(typeof (IGroupMeasure))]
    public class MatMMARProcMedianT : MatMeasureMedianT
    {
        public MatMMARProcMedianT() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-r@percent"]; }
    }

    /// <summary>
    /// The last four classes repeat the same pattern with the raw mma-r score.
    /// </summary>
    [DataContract]
    [Export(typeof(IGroupMeasure))]
    public class MatMMARAvgLO : MatMeasureAVGLO
    {
        public MatMMARAvgLO() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-r@raw"]; }
    }

    [DataContract]
    [Export(typeof(IGroupMeasure))]
    public class MatMMARMedianLO : MatMeasureMedianLO
    {
        public MatMMARMedianLO() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-r@raw"]; }
    }

    [DataContract]
    [Export(typeof(IGroupMeasure))]
    public class MatMMARAvgT : MatMeasureAVGT
    {
        public MatMMARAvgT() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-r@raw"]; }
    }

    [DataContract]
    [Export(typeof(IGroupMeasure))]
    public class MatMMARMedianT : MatMeasureMedianT
    {
        public MatMMARMedianT() { _trait = ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-r@raw"]; }
    }

}
