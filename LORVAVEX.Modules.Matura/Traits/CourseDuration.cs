/*
 * Dynamic trait that sorts a student into one of three course-length classes by school type and an
 * extended flag. The flag is set when the school year's end minus the stored "mat.gim_year" equals
 * the curriculum duration plus one. A missing school year, or a gim year that is not an int,
 * counts as not extended. HasValueFor limits the trait to Liceum and Technikum.
 */
using System;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Matura.Properties;

namespace LORVAVEX.Modules.Matura.Traits
{
    public class CourseDuration : IDynamicTrait
    {
        #region IDynamicTrait Members

        public string Name
        {
            get { return Resources.CourseDuration_Name_Długość_toku_kształcenia__Matura_; }
        }

        public string ID
        {
            get { return "mat.course_duration"; }
        }

        public bool UseInDescriptiveStatistics
        {
            get { return false; }
        }
 
        public Type ValueType
        {
            get { return typeof(CourseDurationEnum); }
        }

        public object GetValue(Student student)
        {
            if (student.SchoolYear == null)
            {
                return GetDuration(student.School.Type, false);
            }
            var year = student.SchoolYear.EndYear;
            var gimYear = student["mat.gim_year"];
            if (gimYear == null || !(gimYear is int))
            {
                return GetDuration(student.School.Type, false);
            }
            // For example, with curriculum 3, gim year 2008 and end year 2012, 2012-2008 = 4 =
            // 3+1, so the course is extended; an end year of 2011 gives 3 and is not extended.
            var extended = year - (int)gimYear == student.School.CurriculumDuration + 1;
            return GetDuration(student.School.Type, extended);
        }
        public CourseDurationEnum GetDuration(SchoolType type, bool extended)
        {
            if (!extended && type == SchoolType.Liceum)
            {
                return CourseDurationEnum.NormalLO;
            }
            if (extended && type == SchoolType.Technikum)
            {
                return CourseDurationEnum.ExtendedT;
            }
            // Covers an extended Liceum and a normal Technikum, and also any other school type
            // whatever the flag.
            return CourseDurationEnum.ExtendedLONormalT;
        }

        public bool HasValueFor(Student student)
        {
            return student.School != null && (student.School.Type == SchoolType.Liceum || student.School.Type == SchoolType.Technikum);
        }

        #endregion
    }

}
