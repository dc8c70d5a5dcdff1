using System.Collections.Generic;
using LORVAVEX.Common.Processor;

namespace LORVAVEX.Modules.Gimnazjum.Model
{
    public partial class Model2012
    {
        /// <summary>
        /// Builds the Gimnazjum 2012 tables. The published model coefficients are not part of this
        /// repository: every table here follows one plain rule (ModelHelpers). A raw score's 100/15
        /// value is 100 + 15 * (score - max / 2) / (max / 6). The predicted exit score keeps 0.7 of
        /// the entry (SP) score's distance from the middle, on the exit exam's scale. There are no
        /// corrections, and the residual curves are normal with a standard deviation of 12 on
        /// the 100/15 scale. The SP maximum is 40; the four exam parts have a maximum of 50 each,
        /// so GH and GMP have 100.
        /// </summary>
        private IDictionary<string, object> RegisterModels()
        {
            const int year = 2012;
            const int spMax = 40;
            // A four-year gap between the SP year and the end year reads the same tables under
            // the ".sp" suffix.
            var suffixes = new[] { "", ".sp" + (year - 4) };
            var exams = new Dictionary<string, int> { { "gh", 100 }, { "gmp", 100 }, { "gh-h", 50 }, { "gh-p", 50 }, { "gm-m", 50 }, { "gm-p", 50 } };
            var models = new Dictionary<string, object>();

            foreach (var suffix in suffixes)
                models["sp.100/15." + year + suffix] = ModelHelpers.Scale10015(spMax);

            foreach (var exam in exams)
            {
                var id = exam.Key;
                var max = exam.Value;
                models["gim." + id + ".100/15." + year] = ModelHelpers.Scale10015(max);
                models["gim.corrections." + id + ".100/15." + year] = new Corrections();
                models["gim.residuals." + id + ".10015." + year] = ModelHelpers.NormalCurve(12);
                var predicted10015 = ModelHelpers.Predicted10015(spMax);
                foreach (var suffix in suffixes)
                    models["gim.predicted." + id + ".100/15." + year + suffix] = predicted10015;

                // Raw-score models exist for the whole exams only.
                if (id != "gh" && id != "gmp")
                    continue;
                models["gim.corrections." + id + "." + year] = new Corrections();
                models["gim.residuals." + id + "." + year] = ModelHelpers.NormalCurve(12 * max / 90.0);
                var predictedRaw = new double[spMax + 1];
                for (var i = 0; i <= spMax; i++)
                    predictedRaw[i] = max * (0.5 + 0.7 * ((double)i / spMax - 0.5));
                foreach (var suffix in suffixes)
                    models["gim.predicted." + id + "." + year + suffix] = predictedRaw;
            }

            return _models = models;
        }
    }
}
