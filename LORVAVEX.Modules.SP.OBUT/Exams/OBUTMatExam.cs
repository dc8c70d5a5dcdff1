/*
 * Describes the mathematics part through IExam. Its maximum raw score for a student is read from
 * the model registry, which is resolved through the service locator on each call.
 */
using System;
using LORVAVEX.Core.Models;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Core.Services;

namespace LORVAVEX.Modules.SP.OBUT.Exams
{
    public class OBUTMatExam : IExam
    {
        #region IExam Members

        public string ID
        {
            get { return "obutmat"; }
        }

        public string ShortName
        {
            get { return "OBUTMAT"; }
        }

        public string LongName
        {
            get { return "Ogólnopolskie Badanie Umiejętności Trzecioklasistów"; }
        }

        public Exam.ExamLevel Level
        {
            get { return Exam.ExamLevel.Obut; }
        }

        public int GetMax(Student student)
        {
            // SchoolYear is dereferenced without a null check, so the student must have a school
            // year here.
            var year = student.SchoolYear.EndYear;

            var modelRegistery = ServiceLocator.Current.GetInstance<IModelRegistry>();

            // The key ends with the school year's end year, so 2012 gives
            // "obut.max.obut-mat.raw.2012". When no such entry exists, the method returns -1
            // instead of reading the registry.
            if (!modelRegistery.Exists("obut.max.obut-mat.raw." + year))
            {
                return -1;
            }

            // Only the first element of the stored array is used. Convert.ToInt32 rounds it to the
            // nearest int.
            return Convert.ToInt32(modelRegistery.Get<double[]>("obut.max.obut-mat.raw." + year)[0]);
        }

        public int FromYear
        {
            get { return 0; }
        }

        #endregion

    }
}
