/*
 * Describes the OBUT-level exam as an IExam with fixed identifiers and level, plus a per-student
 * maximum score read from the shared model registry using the end year of the student's school
 * year.
 */
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using Microsoft.Practices.ServiceLocation;
using ExamLevel = LORVAVEX.Core.Models.Exam.ExamLevel;

namespace LORVAVEX.Modules.SP.OBUT.Exams
{
    public class OBUTPolExam : IExam
    {
        public string ID
        {
            get { return "obutpol"; }
        }

        public string ShortName
        {
            get { return "OBUTPL"; }
        }

        public string LongName
        {
            get { return "Ogólnopolskie Badanie Umiejętności Trzecioklasistów"; }
        }

        public ExamLevel Level
        {            
            get { return ExamLevel.Obut; }
        }

        public int GetMax(Student student)
        {
            var year = student.SchoolYear.EndYear;
            var registry = ServiceLocator.Current.GetInstance<IModelRegistry>();
            // A return of -1 means the registry has no maximum stored for that year.
            if (!registry.Exists("obut.max.obut-pl.raw." + year))
                return -1;
            // For EndYear 2014 the key is "obut.max.obut-pl.raw.2014". Only the first array
            // element is read, so the stored array needs at least one. Convert.ToInt32 rounds half
            // to even, so 24.5 becomes 24.
            return System.Convert.ToInt32(registry.Get<double[]>("obut.max.obut-pl.raw." + year)[0]);
        }

        public int FromYear { get { return 0; } }
    }
}
