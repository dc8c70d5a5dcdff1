/*
 * Sorts Liceum and Technikum students into Low, Medium or High potential by their
 * "gim.score.gmp@100/15" score. A score strictly below LowBoundary is Low, one strictly above
 * HighBoundary is High, and everything else is Medium.
 */
using System;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;

namespace LORVAVEX.Modules.Gimnazjum.Common.Traits
{
    public class EntryPotentialTrait : IDynamicTrait
    {
        /// <summary>
        /// The bounds are exclusive. A score of exactly 88.75 or 111.25 is Medium, while 85 gives
        /// Low and 115 gives High.
        /// </summary>
        private const double LowBoundary = 88.75 ;
        private const double HighBoundary = 111.25 ;

        public string Name
        {
            get { return Resources.EntryPotentialTrait_Name_Potencjał_wejściowy__Gim_; }
        }

        public string ID
        {
            get { return "mat.entry_potential"; }
        }

        public bool UseInDescriptiveStatistics
        {
            get { return false; }
        }

        public Type ValueType
        {
            get { return typeof(PotentialEnum); }
        }

        public object GetValue(Student student)
        {
            // A missing score makes both comparisons false, so it falls through to Medium.
            if (TraitUtils.NumericTrait(student, "gim.score.gmp@100/15") < LowBoundary &&
                TraitUtils.NumericTrait(student,  "gim.score.gmp@100/15").HasValue)
                return PotentialEnum.Low;
            if (TraitUtils.NumericTrait(student, "gim.score.gmp@100/15") > HighBoundary &&
                TraitUtils.NumericTrait(student, "gim.score.gmp@100/15").HasValue)
                return PotentialEnum.High;
            return PotentialEnum.Medium;
        }

        /// <summary>
        /// A value exists only when the score is stored and the school is absent, a Technikum or a
        /// Liceum.
        /// </summary>
        public bool HasValueFor(Student student)
        {
            return
                student["gim.score.gmp@100/15"] != null &&
                (student.School == null ||
                student.School.Type == SchoolType.Technikum||
                student.School.Type == SchoolType.Liceum);
        }
    }
}
