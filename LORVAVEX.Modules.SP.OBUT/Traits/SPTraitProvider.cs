/*
 * Exported through MEF as an ITraitProvider, supplying one dynamic trait and one student grouping.
 * Both place primary-school students into low, medium or high prior achievement from the score
 * stored under "obut.score.obut@100/15". They use the same cut-offs, 88.75 and 111.25, and the
 * same inclusive medium band. The provider builds its trait and grouping lists together on the
 * first read of either property. The grouping yields its groups lazily and adds a fourth group
 * only for students who have no score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using System.ComponentModel.Composition;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.SP.OBUT.Traits
{
    [Export(typeof(ITraitProvider))]
    public class SPTraitProvider : ITraitProvider
    {
        /// <summary>
        /// Both lists stay null until Init runs, and Init assigns them together.
        /// </summary>
        private IList<IStudentGrouping> _groupings;
        private IList<ITrait> _traits;

        public IList<ITrait> Traits
        {
            get
            {
                // The first read of Traits or Groupings builds both lists, and later reads return
                // the same instances.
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
            // This provider contributes no trait categories.
            get { return Enumerable.Empty<TraitCategory>(); }
        }

        private void Init()
        {
            _traits = new List<ITrait>
                      {
                          new EntryPotentialTrait()
                      };

            _groupings = new List<IStudentGrouping>
                            {
                                new EntryPotentialGrouping()
                            };
        }
    }

    /// <summary>
    /// Maps a student's 100/15 score to a PotentialEnum value. Values below 88.75 are Low, above
    /// 111.25 are High, and everything else is Medium.
    /// </summary>
    public class EntryPotentialTrait : IDynamicTrait
    {
        /// <summary>
        /// Both boundaries sit 11.25 either side of 100, and EntryPotentialGrouping repeats the
        /// same values.
        /// </summary>
        private const double LowBoundary = 88.75d;
        private const double HighBoundary = 111.25d;

        #region ITrait Members

        public string Name
        {
            get { return "Uprzednie osiągnięcia (OBUT)"; }
        }

        public string ID
        {
            get { return "sp.entry_potential"; }
        }

        public bool UseInDescriptiveStatistics
        {
            // The value is a category rather than a number, so it is kept out of descriptive
            // statistics.
            get { return false; }
        }

        public Type ValueType
        {
            get { return typeof (PotentialEnum); }
        }

        public object GetValue(Student student)
        {

            // The extra null check stops a missing score from counting as 0 and becoming Low. For
            // example, 85 gives Low, 88.75 gives Medium, 120 gives High, and a missing score falls
            // through to Medium.
            if ((TraitUtils.NumericTrait(student, "obut.score.obut@100/15") ?? 0) < LowBoundary
                && TraitUtils.NumericTrait(student, "obut.score.obut@100/15") != null)
            {
                return PotentialEnum.Low;
            }

            if ((TraitUtils.NumericTrait(student, "obut.score.obut@100/15") ?? 0) > HighBoundary
                && TraitUtils.NumericTrait(student, "obut.score.obut@100/15") != null)
            {
                return PotentialEnum.High;
            }

            return PotentialEnum.Medium;
        }

        public bool HasValueFor(Student student)
        {
            // A score must be present, and the school must be a primary school
            // (SchoolType.Podstawowa). A student with no school attached also qualifies.
            return (student["obut.score.obut@100/15"] != null) && (student.School == null || student.School.Type == SchoolType.Podstawowa);
        }

        #endregion
    }

    /// <summary>
    /// Splits one student group into achievement bands using the same boundaries and score key as
    /// EntryPotentialTrait.
    /// </summary>
    public class EntryPotentialGrouping : IStudentGrouping
    {
        private const double LowBoundary = 88.75d;
        private const double HighBoundary = 111.25d;

        public string Name
        {
            get { return "Uprzednie osiągnięcia"; }

        }

        public IEnumerable<ITrait> RequiredTraits
        {
            get
            {
                // The raw score trait is resolved from the trait registry through the service
                // locator on every read.
                return new[]
                       {
                           ServiceLocator.Current.GetInstance<ITraitRegistry>()["obut.score.obut@raw"]
                       };
            }
        }

        public IEnumerable<SchoolType> AllowedSchoolTypes
        {
            // The grouping is offered only for primary schools.
            get { return new[] {SchoolType.Podstawowa}; }
        }

        /// <summary>
        /// This is an iterator, so nothing is filtered until the result is enumerated. It yields
        /// the low, medium and high groups in that order, then a remaining group only when some
        /// students lack a score. Source is set to the input cast as SourceStudentGroup, which is
        /// null when the input is another kind of group.
        /// </summary>
        public IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions)
        {
            yield return new SimpleStudentGroup
                         { 
                             Description = string.Format("{0} - Osiągnięcia niskie", students.Label),
                             Label = shortDescriptions ? "Niskie" : "Osiągnięcia niskie",
                             GuidName = "Osiągnięcia niskie",
                             Students = students.Students.Where(student =>
                                                            {
                                                                // Students without a score are left out here and
                                                                // collected in the last group instead.
                                                                if (student["obut.score.obut@100/15"] != null)
                                                                {
                                                                    return (TraitUtils.NumericTrait(student, "obut.score.obut@100/15") ?? 0) <
                                                                           LowBoundary;
                                                                }
                                                                return false;
                                                            }).ToList(),
                             Source = students as SourceStudentGroup
                         };

            yield return new SimpleStudentGroup
                         {
                             Description = string.Format("{0} - Osiągnięcia średnie", students.Label),
                             Label = shortDescriptions ? "Średnie" : "Osiągnięcia średnie",
                             GuidName = "Osiągnięcia średnie",
                             Students = students.Students.Where(student =>
                                                            {
                                                                if (student["obut.score.obut@100/15"] != null)
                                                                {
                                                                    // Both boundaries are inclusive, so scores of
                                                                    // exactly 88.75 and 111.25 land in the medium group,
                                                                    // as they do in the trait.
                                                                    return (TraitUtils.NumericTrait(student, "obut.score.obut@100/15") ?? 0) >= LowBoundary && 
                                                                           (TraitUtils.NumericTrait(student, "obut.score.obut@100/15") ?? 0) <= HighBoundary;
                                                                }
                                                                return false;

                                                            }).ToList(),
                             Source = students as SourceStudentGroup
                         };

            yield return new SimpleStudentGroup
                         { 
                             Description = string.Format("{0} - Osiągnięcia wysokie", students.Label),
                             Label = shortDescriptions ? "Wysokie" : "Osiągnięcia wysokie",
                             GuidName = "Osiągnięcia wysokie",
                             Students = students.Students.Where(student =>
                                                            {
                                                                if (student["obut.score.obut@100/15"] != null)
                                                                {
                                                                    return (TraitUtils.NumericTrait(student, "obut.score.obut@100/15") ?? 0) > HighBoundary;
                                                                }
                                                                return false;
                                                            }).ToList(),
                             Source = students as SourceStudentGroup
                         };
            // A student lands here only when the 100/15 score is null, so every student ends up in
            // exactly one of the groups.
            var noValue =
                students.Students.Where(
                    student => student["obut.score.obut@100/15"] == null).ToList();
            if (noValue.Any())
            {
                // This group's label is "Pozostałe" whether or not shortDescriptions is set.
                yield return new SimpleStudentGroup
                             { 
                                 Description = string.Format("{0} - Pozostałe", students.Label),
                                 Label = "Pozostałe",
                                 GuidName = "Pozostałe",
                                 Students = noValue,
                                 StudentCount = noValue.Count,
                                 Source = students as SourceStudentGroup
                             };
            }
        }
    }
}
