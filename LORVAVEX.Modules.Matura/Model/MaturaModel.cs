using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using LORVAVEX.Common.Processor;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;

namespace LORVAVEX.Modules.Matura.Model
{
    /// <summary>
    /// The Matura mathematics tables of Liceum 2015 and Technikum 2016, whose students wrote the
    /// Gimnazjum exam in 2012. Like Model2012 they follow the plain rule of ModelHelpers, not the
    /// published coefficients, with no corrections and normal residuals (standard deviation 12).
    /// The basic and extended papers have 50 points each, the combined score 100, and the entry
    /// score (GMP) 100.
    /// </summary>
    [Export(typeof(IModelProvider))]
    [Localizable(false)]
    public class MaturaModel : IModelProvider
    {
        private IDictionary<string, object> _models;

        public IDictionary<string, object> Models
        {
            get { return _models ?? (_models = RegisterModels()); }
        }

        public IEnumerable<System.Tuple<SchoolType, int, bool>> SchoolTypeYears
        {
            get
            {
                return new[]
                {
                    new System.Tuple<SchoolType, int, bool>(SchoolType.Liceum, 2015, true),
                    new System.Tuple<SchoolType, int, bool>(SchoolType.Technikum, 2016, true)
                };
            }
        }

        private IDictionary<string, object> RegisterModels()
        {
            var maxima = new Dictionary<string, int> { { "mma", 100 }, { "mma-p", 50 }, { "mma-r", 50 }, { "gmp", 100 } };
            var models = new Dictionary<string, object>();
            foreach (var schoolTypeYear in SchoolTypeYears)
            {
                var year = schoolTypeYear.Item2;
                var type = schoolTypeYear.Item1 == SchoolType.Liceum ? "L" : "T";
                // MMAExam and MMAPExam read their maxima from the Liceum tables for every school
                // type, so a Technikum year has its scales under "L" as well.
                foreach (var letter in new[] { "L", type }.Distinct())
                    foreach (var exam in maxima)
                        models["mat." + exam.Key + "." + letter + ".100/15." + year] = ModelHelpers.Scale10015(exam.Value);

                // The prediction is indexed by the raw GMP score of the year the course started.
                models["mat.predicted.mma." + type + ".100/15." + year] = ModelHelpers.Predicted10015(maxima["gmp"]);
                models["mat.corrections.mma." + type + ".100/15." + year] = new Corrections();
                models["mat.residuals.mma." + type + ".10015." + year] = ModelHelpers.NormalCurve(12);
            }
            return models;
        }
    }
}
