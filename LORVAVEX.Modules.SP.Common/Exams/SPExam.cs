/*
 * Describes the primary-school exam with ID "sp" and derives a student's maximum score from the
 * length of a conversion scale looked up in the model registry, keyed by the school year's end and
 * the year the exam was written.
 */
using LORVAVEX.Core.Models;
using LORVAVEX.Modules.SP.Common.Properties;
using Microsoft.Practices.ServiceLocation;
using System;
using LORVAVEX.Core.Services;
namespace LORVAVEX.Modules.SP.Common.Exams
{
    public class SPExam : Exam
    {
        public override string ID { get { return "sp"; } }

        public override string ShortName { get { return Resources.SPExam_ShortName_SP; } }

        public override string LongName { get { return Resources.SPExam_LongName_Sprawdzian_na_koniec_szkoły_podstawowej; } }

        public override Exam.ExamLevel Level
        {
            get { return Exam.ExamLevel.Sp; }
        }
        
        public override int GetMax(Student student)
        {
            var endYear = student.SchoolYear.EndYear;
            var key = "sp.100/15." + endYear;
            var spYear = student.HasTrait("gim.sp_year")
                         ? (int)student["gim.sp_year"]
                         : student.SchoolYear.StartYear;
            // Example: with a curriculum duration of 3, an end year of 2015 and an exam year of
            // 2011, 2015 - 2011 = 4 matches, so the key becomes "sp.100/15.2015.sp2011".
            if (student.SchoolYear.EndYear - spYear == School.GetCurriculumDuration(student.School.Type) + 1)
                key += ".sp" + spYear;

            var modelRegistry = ServiceLocator.Current.GetInstance<IModelRegistry>();
            if (!modelRegistry.Exists(key)) return -1;
            // A scale of 41 entries gives a maximum of 40, and -1 means no scale is registered
            // under the key.
            return modelRegistry.Get<double[]>(key).Length - 1;
        }
    }
}
