using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Modules.Matura.Properties;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Matura.Exams
{
    public class MMAPExam : IExam
    {
        #region IExam Members

        public string ID
        {
            get { return "mma-p"; }
        }

        public string ShortName
        {
            get { return Resources.MMAPExam_ShortName_MMA_P; }
        }

        public string LongName
        {
            get { return Resources.MMAPExam_LongName_Egzamin_maturalny_z_matematyki__poziom_podstawowy; }
        }

        public int FromYear
        {
            get { return 0; }
        }

        public Exam.ExamLevel Level
        {
            get { return Exam.ExamLevel.Mat; }
        }

        /// <summary>
        /// Needs a non-null SchoolYear. Returns -1 when no model exists for the end year. Otherwise
        /// it returns the model array length minus one, so a 51-entry array gives 50. The LO model
        /// key is used for every school type.
        /// </summary>
        public int GetMax(Student student)
        {
            var year = student.SchoolYear.EndYear;
            var modelRegistry = ServiceLocator.Current.GetInstance<IModelRegistry>();
            if (!modelRegistry.Exists("mat.mma-p.L.100/15." + year))
            {
                return -1;
            }
            return modelRegistry.Get<double[]>("mat.mma-p.L.100/15." + year).Length - 1;
        }
        
        #endregion
    }
}
