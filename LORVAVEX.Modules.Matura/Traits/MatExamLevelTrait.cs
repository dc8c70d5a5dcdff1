/*
 * Derives the matura exam level from which raw scores a student has. No basic score gives
 * NotSpecified, a basic score alone gives Basic, and both scores give Expanded.
 */
using System;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Matura.Properties;

namespace LORVAVEX.Modules.Matura.Traits
{
    public class MatExamLevelTrait : IDynamicTrait
    {
        #region IDynamicTrait Members

        public string Name
        {
            get { return Resources.MatExamGrouping_Name_Poziom_egzaminu_maturalnego; }
        }

        public string ID
        {
            get { return "mat.exam_level"; }
        }

        public bool UseInDescriptiveStatistics
        {
            get { return false; }
        }

        public Type ValueType
        {
            get { return typeof (MatExamLevelEnum); }
        }

        public object GetValue(Student student)
        {
            // The extended score is read only when a basic score exists, so an extended score
            // without a basic one still gives NotSpecified.
            return student["mat.score.mma-p@raw"] == null
                       ? MatExamLevelEnum.NotSpecified
                       : student["mat.score.mma-r@raw"] == null ? MatExamLevelEnum.Basic : MatExamLevelEnum.Expanded;
        }

        public bool HasValueFor(Student student)
        {
            // Unlike CourseDuration, a student with no school is also accepted.
            return student.School == null || student.School.Type == SchoolType.Liceum || student.School.Type == SchoolType.Technikum;
        }

        #endregion
    }

    
}
