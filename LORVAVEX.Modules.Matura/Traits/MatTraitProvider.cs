/*
 * Exported trait provider that builds the module's four traits and four groupings on the first
 * read of either list. Init fills both fields in one pass, so it does not matter which property is
 * read first. Three groupings wrap the same trait instances held in the trait list, and the
 * start-year trait is a decorator over a static int trait. No categories are offered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using LORVAVEX.Core.Models;
using static LORVAVEX.Core.Models.ModelGroups;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Matura.Properties;

namespace LORVAVEX.Modules.Matura.Traits
{
    [Export(typeof(ITraitProvider))]
    public class MatTraitProvider : ITraitProvider
    {
        public IList<ITrait> Traits
        {
            get
            {
                if (_traits == null)
                {
                    Init();
                }

                return _traits;
            }
        }

        public IList<IStudentGrouping> Groupings
        {
            get
            {
                if (_groupings == null)
                {
                    Init();
                }

                return _groupings;
            }
        }


        public IEnumerable<TraitCategory> Categories
        {
            get { return Enumerable.Empty<TraitCategory>(); }
        }

        private IList<IStudentGrouping> _groupings;
        /// <summary>
        /// Both lists stay null until Init runs, and both getters rely on that null check to
        /// trigger it.
        /// </summary>
        private IList<ITrait> _traits; private void Init()
        {
            var dyslexiaTrait = StaticTrait.CreateYesNoTrait(
                "mat.dyslexia",
                Resources.MatTraitProvider_Init_Dysleksja__Matura_,
                Resources.MatTraitProvider_Init_Dysleksja__Matura_,
                Resources.MatTraitProvider_Init_Brak_dysleksji__Matura_
                );
            var courseDurationTrait = new CourseDuration();
            var startYearTrait = StaticTrait.CreateIntTrait("mat.gim_year", Resources.MatTraitProvider_Init_Rok_pisania_egzaminu_gimnazjalnego, null, null, false);
            // Pairs the static "mat.gim_year" trait with DefaultStartYear. CourseDuration reads
            // the same ID, so this value feeds its extended test.
            var startYearTraitStudent = new DynamicTraitDecorator(startYearTrait, DefaultStartYear);
            var examLevelTrait = new MatExamLevelTrait();

            _traits = new List<ITrait>
                          {
                              dyslexiaTrait,
                              courseDurationTrait,
                              startYearTraitStudent,
                              examLevelTrait
                          };

            // Each grouping takes the same trait instance listed above, so both lists refer to the
            // same objects.
            _groupings = new List<IStudentGrouping>
                             {
                                 new DistinctTraitGrouping(dyslexiaTrait),
                                 new DistinctTraitGrouping(courseDurationTrait),
                                 new DistinctTraitGrouping(startYearTraitStudent),
                                 new MatExamGrouping()
                             };
        }

        /// <summary>
        /// Returns null for a school that is neither Liceum nor Technikum. Otherwise it returns the
        /// school year's StartYear, or 2011 when there is no school year. A student with no school
        /// gets the same path as Liceum or Technikum.
        /// </summary>
        private object DefaultStartYear(Student student)
        {
            return student.School != null && !(student.School.Type == SchoolType.Liceum || student.School.Type == SchoolType.Technikum)
                       ? null
                       : student.SchoolYear == null ? 2011 : (object)student.SchoolYear.StartYear;
        }
    }
}
