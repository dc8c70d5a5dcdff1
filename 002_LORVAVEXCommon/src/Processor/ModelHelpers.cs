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

        private static string GetScaleSegment(string scale)
        {
            // An empty scale or "raw" adds no segment. Any other scale adds "." plus its name.
            return string.IsNullOrEmpty(scale) || scale == "raw" ? "" : "." + scale;
        }
    }
}
