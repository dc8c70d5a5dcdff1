using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using LORVAVEX.Common.Processor;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;

namespace LORVAVEX.Modules.SP.OBUT.Model
{
    /// <summary>
    /// The SP tables of Podstawowa 2012, with OBUT as the entry test. Like Model2012 they follow
    /// the plain rule of ModelHelpers, not the published coefficients, with no corrections and
    /// normal residuals (standard deviation 12). The SP maximum of 40 comes from Model2012's
    /// "sp.100/15.2012"; OBUT Polish (20) and mathematics (21) add up to the 41 of the combined
    /// OBUT score.
    /// </summary>
    [Export(typeof(IModelProvider))]
    [Localizable(false)]
    public class SpModel : IModelProvider
    {
        private IDictionary<string, object> _models;

        public IDictionary<string, object> Models
        {
            get { return _models ?? (_models = RegisterModels()); }
        }

        public IEnumerable<System.Tuple<SchoolType, int, bool>> SchoolTypeYears
        {
            get { return new[] { new System.Tuple<SchoolType, int, bool>(SchoolType.Podstawowa, 2012, true) }; }
        }

        private static IDictionary<string, object> RegisterModels()
        {
            const int year = 2012;
            const int spMax = 40;
            const int obutPolMax = 20;
            const int obutMax = 41;
            return new Dictionary<string, object>
            {
                { "obut.max.obut-pl.raw." + year, new double[] { obutPolMax } },
                { "obut.max.obut-mat.raw." + year, new double[] { obutMax - obutPolMax } },
                { "sp.obut.100/15." + year, ModelHelpers.Scale10015(obutMax) },
                { "sp.sp.100/15." + year, ModelHelpers.Scale10015(spMax) },
                // The prediction is indexed by the raw OBUT score.
                { "sp.predicted.sp.100/15." + year, ModelHelpers.Predicted10015(obutMax) },
                { "sp.corrections.sp.100/15." + year, new Corrections() },
                { "sp.residuals.sp.10015." + year, ModelHelpers.NormalCurve(12) }
            };
        }
    }
}
