/*
 * Reports the combined GM exam's identity, level, rank and maximum score; GetMax chooses between a
 * flat 50, a registry table and the sum of the GMMExam and GMPExam maxima, based on the student's
 * school type and years.
 */
using System;

using Microsoft.Practices.ServiceLocation;

using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;

namespace LORVAVEX.Modules.Gimnazjum.Common.Exams {
    /// <summary>
    /// Egzamin GM (matematyczno-przyrodniczy) z wyników obu jego części: matematycznej i przyrodniczej.
    /// </summary>
    public class GMExam : Exam {

        public override string ID {
            get { return "gmp"; }
        }

        public override string ShortName {
            get { return Resources.GMExam_ShortName_GMP; }
        }

        public override string LongName {
            get { return Resources.GMExam_LongName_Egzamin_gimnazjalny__część_matematyczno_przyrodnicza; }
        }

        public override ExamLevel Level {
            get { return ExamLevel.Gim; }
        }

        public override int GetMax(Student student) {
            var type = student.School.Type;
            bool maturalCandidate = type == SchoolType.Gimnazjum;

            // Gimnazjum students use the school year's end; others use the "mat.gim_year" trait,
            // falling back to the school year's start.
            int studentYear = maturalCandidate ? student.SchoolYear.EndYear 
                : student.HasTrait("mat.gim_year") ? (int) student["mat.gim_year"] 
                    : student.SchoolYear.StartYear;

            if (studentYear < 2012) {
                return 50;
            } else if (!maturalCandidate) {
                int gimStartYear = student.HasTrait("mat.gim_year") ? (int)student["mat.gim_year"] : student.SchoolYear.StartYear;
                // The score table is read only when the end year minus the start year equals the
                // curriculum duration plus one, e.g. 2016 - 2012 = 4 for a duration of 3.
                if (student.SchoolYear.EndYear - gimStartYear == School.GetCurriculumDuration(type)  + 1) {
                    var registry = ServiceLocator.Current.GetInstance<IModelRegistry>();
                    string key = "mat.gmp." + type.ToString()[0] + ".100/15." + student.SchoolYear.EndYear + ".gim" + gimStartYear;

                    if (!registry.Exists(key)) {
                        return -1;
                    }

                    // The maximum is the table length minus one, so 51 entries give 50; a missing
                    // key gives -1 instead.
                    return registry.Get<double[]>(key).Length - 1;
                }
            }

            return new GMMExam().GetMax(student) + new GMPExam().GetMax(student);
        }

        public override int Rank {
            get { return 10; }
        }
    }
}
