/*
 * Describes the extended math exam "mma-r" without a scale of its own. It wraps an MMAPExam and an
 * MMAExam and takes its maximum as the difference between their maxima. Both inner exams are
 * created in the constructor and created again in GetMax if either is null.
 */
namespace LORVAVEX.Modules.Matura.Exams
{
    using System.ComponentModel.Composition;
    using LORVAVEX.Modules.Matura.Properties;
    using LORVAVEX.Core.Models;
    using LORVAVEX.Core.Services;
    using Microsoft.Practices.ServiceLocation;

    public class MMARExam : IExam
    {
        private MMAPExam    _mmapExam;
        private MMAExam     _mmaExam;

        public MMARExam()
        {
            this.InitExams();
        }

        /// <summary>
        /// Creates only the instances that are missing, so calling it again keeps the existing
        /// objects.
        /// </summary>
        private void InitExams()
        {
            if (this._mmapExam == null)
            {
                this._mmapExam = new MMAPExam();
            }

            if (this._mmaExam == null)
            {
                this._mmaExam = new MMAExam();
            }
        }

        public string ID
        {
            get
            {
                return "mma-r";
            }
        }

        public string ShortName
        {
            get
            {
                return Resources.MMARExam_ShortName_MMA_R;
            }
        }

        public string LongName
        {
            get
            {
                return Resources.MMARExam_LongName_Egzamin_maturalny_z_matematyki__poziom_rozszerzony;
            }
        }

        public int FromYear
        {
            get
            {
                return 0;
            }
        }

        public Exam.ExamLevel Level
        {
            get
            {
                return Exam.ExamLevel.Mat;
            }
        }

        public int GetMax(Student student)
        {
            if (this._mmapExam == null || this._mmaExam == null)
            {
                this.InitExams();
            }

            // Both inner maxima are computed before any check, so each registry lookup runs even
            // when the first one fails.
            var mmapMax = this._mmapExam.GetMax(student);
            var mmaMax  = this._mmaExam.GetMax(student);
            // A negative inner result, meaning no scale, is passed through unchanged, and MMAP is
            // checked first. Example: an MMA maximum of 80 and an MMAP maximum of 50 return 30.
            if (mmapMax < 0)
            {
                return mmapMax;
            }

            if (mmaMax < 0)
            {
                return mmaMax;
            }

            return mmaMax - mmapMax;
        }
    }
}
