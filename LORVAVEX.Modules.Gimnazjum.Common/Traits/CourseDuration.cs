/*
 * Classifies Gimnazjum students as having a Normal or Extended course, comparing the stored
 * "gim.sp_year" value with the school year's EndYear. It is kept out of descriptive statistics.
 * Any missing or unusable input falls back to Normal rather than to no value.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;
using ListPropertyMap = System.Collections.Generic.IDictionary<string, object>;

namespace LORVAVEX.Modules.Gimnazjum.Common.Traits
{
    public class CourseDuration : IDynamicTrait
    {
        public string Name
        {
            get { return Resources.CourseDuration_Name_Długość_toku_kształcenia__Gimnazjum_; }
        }

        public string ID
        {
            get { return "gim.course_duration"; }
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
            // With no school year there is no EndYear to compare with, so the result is Normal.
            if (student.SchoolYear == null)
                return CourseDurationEnum.Normal;
            int year = student.SchoolYear.EndYear;
            object spYear = student["gim.sp_year"];
            // An absent sp_year, or one stored as anything but an int, also gives Normal, so the
            // cast below cannot fail.
            if (spYear == null || !(spYear is int))
                return CourseDurationEnum.Normal;
            // Extended only when the primary year is exactly four years before EndYear. For
            // example, EndYear 2013 with sp_year 2009 gives Extended, and 2010 gives Normal.
            return ((int)spYear == (year - 4)) ? CourseDurationEnum.Extended : CourseDurationEnum.Normal;
        }

        /// <summary>
        /// This is also true when the student has no school at all, so such students still get a
        /// value.
        /// </summary>
        public bool HasValueFor(Student student)
        {
            return
                student.School == null ||
                student.School.Type == SchoolType.Gimnazjum;
        }
    }
}
