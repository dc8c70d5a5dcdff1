using System;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Common.Processor
{
    public class ModelHelpers
    {
        private readonly IModelRegistry _models;

        public IModelRegistry Models
        {
            get { return _models; }
        }

        /// <summary>
        /// The registry is resolved through the service locator. The other constructor takes it
        /// directly.
        /// </summary>
        public ModelHelpers()
        {
            _models = ServiceLocator.Current.GetInstance<IModelRegistry>();
        }

        public ModelHelpers(IModelRegistry models)
        {
            _models = models;
        }

        public double[] PredictedScores(int startYear, int endYear, Exam exam, string scale, SchoolType type)
        {
            // Only a span of the curriculum duration or one more is modelled. For example, with a
            // duration of 4 only spans of 4 or 5 are accepted. Any other span gives null.
            if (endYear - startYear < School.GetCurriculumDuration(type) || endYear - startYear > School.GetCurriculumDuration(type) + 1)
            {
                return null;
            }

            var examLevel = exam.Level.GetKey();
            // Only mat exams get a specialization segment: ".L" for Liceum and ".T"
            // otherwise.
            var specialization = exam.Level == Exam.ExamLevel.Mat ? (type == SchoolType.Liceum ? ".L" : ".T") : "";
            var key = string.Format("{3}.predicted.{0}{4}{1}.{2}", exam.ID, GetScaleSegment(scale), endYear, examLevel, specialization);
            
            if (endYear - startYear == School.GetCurriculumDuration(type) + 1)
            {
                // A span one year longer than the curriculum adds ".gim" or ".sp" followed by the
                // start year.
                key += (exam.Level == Exam.ExamLevel.Mat ? ".gim" : ".sp") + startYear;
            }

            return _models.Get<double[]>(key);
        }

        public Corrections? Corrections(int startYear, int endYear, Exam exam, string scale, SchoolType type)
        {
            var examLevel = exam.Level.GetKey();
            var specialization = exam.Level == Exam.ExamLevel.Mat ? (type == SchoolType.Liceum ? ".L" : ".T") : "";
            var key = string.Format("{3}.corrections.{0}{4}{1}.{2}", exam.ID, GetScaleSegment(scale), endYear, examLevel, specialization);
            return _models.Get<Corrections?>(key);
        }

        /// <summary>
        /// The plain rule of the shipped model tables (not the published coefficients): raw score
        /// i of max points is 100 + 15 * (i - max / 2) / (max / 6) on the 100/15 scale.
        /// </summary>
        public static double[] Scale10015(int max)
        {
            var scale = new double[max + 1];
            for (var i = 0; i <= max; i++)
                scale[i] = 100 + 15 * (i - max / 2.0) / (max / 6.0);
            return scale;
        }

        /// <summary>
        /// The predicted 100/15 exit score by raw entry score: it keeps 0.7 of the entry score's
        /// distance from the middle.
        /// </summary>
        public static double[] Predicted10015(int entryMax)
        {
            return Scale10015(entryMax).Select(entry => 100 + 0.7 * (entry - 100)).ToArray();
        }

        /// <summary>
        /// Index 0 holds the residuals from -3 to 3 standard deviations, index 1 their density.
        /// </summary>
        public static double[][] NormalCurve(double sd)
        {
            var x = new double[61];
            var y = new double[61];
            for (var i = 0; i < x.Length; i++)
            {
                x[i] = (i - 30) * sd / 10;
                y[i] = Math.Exp(-x[i] * x[i] / (2 * sd * sd)) / (sd * Math.Sqrt(2 * Math.PI));
            }
            return new[] { x, y };
        }

        private static string GetScaleSegment(string scale)
        {
            // An empty scale or "raw" adds no segment. Any other scale adds "." plus its name.
            return string.IsNullOrEmpty(scale) || scale == "raw" ? "" : "." + scale;
        }
    }
}
