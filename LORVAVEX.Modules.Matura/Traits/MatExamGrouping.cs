/*
 * Splits a student group by exam level into students with no raw MMA-R score and students who have
 * one. Group is an iterator, so each subgroup is built only when enumeration reaches it. Both raw
 * scores are declared as required traits, and liceum and technikum are the allowed school types.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Matura.Properties;
using Microsoft.Practices.ServiceLocation;

#endregion

namespace LORVAVEX.Modules.Matura.Traits
{
    [DataContract]
    internal class MatExamGrouping : IStudentGrouping
    {
        public string Name
        {
            get
            {
                return Resources.MatExamGrouping_Name_Poziom_egzaminu_maturalnego;
            }
        }

        public IEnumerable<ITrait> RequiredTraits
        {
            get
            {
                // A new array is built, and the registry is resolved twice, on every read.
                return new ITrait[]
                {
                        ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-p@raw"],
                        ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-r@raw"],
                };
            }
        }

        public IEnumerable<SchoolType> AllowedSchoolTypes
        {
            get
            {
                return new List<SchoolType>
                {
                        SchoolType.Liceum,
                        SchoolType.Technikum,
                };
            }
        }

        /// <summary>
        /// The tests are a null check and its negation, so every student falls into exactly one
        /// subgroup. Example: 10 students, 3 with an MMA-R score, give counts 7 and 3. Source is
        /// null when the input is not a SourceStudentGroup, because of the as cast.
        /// </summary>
        public IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions = false)
        {
            yield return new SimpleStudentGroup
            {
                    Description = String.Format(Resources.MatExamGrouping_Group__0____Poziom_podstawowy, students.Label),
                    Label = shortDescriptions ? Resources.MatExamGrouping_Group_P : Resources.MatExamGrouping_Group_Poziom_podstawowy,
                    GuidName = Resources.MatExamGrouping_Group_Poziom_podstawowy,
                    Students = students
                               .Students.Where(s => s["mat.score.mma-r@raw"] == null),
                    StudentCount = students
                                       .Students.Count(s => s["mat.score.mma-r@raw"] == null),
                    Source = students as SourceStudentGroup,
            };
            // Students stays a deferred Where query over the parent, while StudentCount is fixed
            // when this object is built, so the two can diverge if the parent's students change
            // afterwards.
            yield return new SimpleStudentGroup
            {
                    Description = String.Format(Resources.MatExamGrouping_Group__0____Poziom_podstawowy_i_rozszerzony, students.Label),
                    Label = shortDescriptions ? Resources.MatExamGrouping_Group_P_i_R : Resources.MatExamGrouping_Group_Poziom_podstawowy_i_rozszerzony,
                    GuidName = Resources.MatExamGrouping_Group_Poziom_podstawowy_i_rozszerzony,
                    Students = students
                               .Students.Where(s => s["mat.score.mma-r@raw"] != null),
                    StudentCount = students
                                       .Students.Count(s => s["mat.score.mma-r@raw"] != null),
                    Source = students as SourceStudentGroup,
            };
        }
    }
}
