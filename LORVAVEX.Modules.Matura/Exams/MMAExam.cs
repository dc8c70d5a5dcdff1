/*
 * Describes the basic math exam "mma" and derives its maximum score for a student from a per-year
 * scale array in the model registry. GetMax returns -1 when no scale exists for the student's
 * school-year end.
 */
#region

using System.ComponentModel.Composition;
using LORVAVEX.Modules.Matura.Properties;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using Microsoft.Practices.ServiceLocation;

#endregion

namespace LORVAVEX.Modules.Matura.Exams
{
    public class MMAExam : Exam
    {
        public override string ID
        {
            get
            {
                return "mma";
            }
        }

        public override string ShortName
        {
            get
            {
                return Resources.MMAExam_ShortName_MMA;
            }
        }

        public override string LongName
        {
            get
            {
                return Resources.MMAExam_LongName_Egzamin_maturalny_z_matematyki;
            }
        }

        public override int FromYear
        {
            get
            {
                return 0;
            }
        }

        public override ExamLevel Level
        {
            get
            {
                return ExamLevel.Mat;
            }
        }

        public override int GetMax(Student student)
        {
            int year = student.SchoolYear.EndYear;
            var modelRegistry = ServiceLocator.Current.GetInstance<IModelRegistry>();
            // The key always uses level "L", whatever the student's school type. Example: EndYear
            // 2015 gives "mat.mma.L.100/15.2015", and a 101-entry array gives a maximum of 100,
            // because the array is indexed by score from 0 up to the maximum.
            if (!modelRegistry.Exists("mat.mma.L.100/15." + year)) return -1;
            return modelRegistry.Get<double[]>("mat.mma.L.100/15." + year).Length - 1;
        }
    }
}
