/*
 * Supplies the matura score traits and trait categories through MEF, using the imported model
 * registry. Both lists are built on first read and cached in fields. The traits are one combined
 * "mat.score.mma@100/15" trait plus the sets that TraitScaleHelper.CreateThreeScaleTraitSet
 * returns for MMA-P and MMA-R. Scaled values come from GetScale, which fetches a per-year,
 * per-school-type double[] from ModelRegistry and indexes it by raw score. ModelRegistry must be
 * imported before any trait expression that calls GetScale is evaluated.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Modules.Matura.Exams;
using LORVAVEX.Modules.Matura.Properties;

#endregion

namespace LORVAVEX.Modules.Matura.Traits
{
    [Export(typeof(ITraitProvider))]
    public class Scores : ITraitProvider
    {
        [Import]
        public IModelRegistry ModelRegistry
        {
            get;
            set;
        }

        private IList<ITrait> _traits;

        private IEnumerable<TraitCategory> _categories;

        /// <summary>
        /// CreateTraits assigns _traits itself, so reads after the first return the cached list.
        /// </summary>
        public IList<ITrait> Traits
        {
            get
            {
                return this._traits ?? CreateTraits();
            }
        }

        /// <summary>
        /// Returns a new empty list on every read, so this provider contributes no groupings.
        /// </summary>
        public IList<IStudentGrouping> Groupings
        {
            get
            {
                return new List<IStudentGrouping>();
            }
        }

        public IEnumerable<TraitCategory> Categories
        {
            get
            {
                return this._categories ?? CreateCategories();
            }
        }

        /// <summary>
        /// The prefixes nest: for example, "mat.score.mma-p@raw" begins with both "mat." and
        /// "mat.score.mma-p@".
        /// </summary>
        private IEnumerable<TraitCategory> CreateCategories()
        {
            return (this._categories = new[]
            {
                    new TraitCategory{ IDPrefix = "mat.", Name = Resources.Scores_CreateCategories_Matura},
                    new TraitCategory{ IDPrefix = "mat.lorvavex.mma", Name = Resources.Scores_CreateCategories_LORVAVEX_MMA},
                    new TraitCategory{ IDPrefix = "mat.score.mma@", Name = Resources.Scores_CreateCategories_Wynik_MMA},
                    new TraitCategory{ IDPrefix = "mat.score.mma-p@", Name = Resources.Scores_CreateCategories_Wynik_MMA_P},
                    new TraitCategory{ IDPrefix = "mat.score.mma-r@", Name = Resources.Scores_CreateCategories_Wynik_MMA_R},
            });
        }
    
        /// <summary>
        /// The exam objects are created once here and captured by the max-score lambdas, so every
        /// VariableMaxIntTrait built by the helpers shares them. The scale lambdas pass the base
        /// names "mat.mma-p" and "mat.mma-r" to GetScale.
        /// </summary>
        private IList<ITrait> CreateTraits()
        {
            var mmapExam = new MMAPExam();
            var mmarExam = new MMARExam();
            return this._traits = new ITrait[]
            {
                    this.CreateMixedMatScoreTrait("mat.score.mma@100/15", String.Format(Resources.Format_10015, Resources.Scores_CreateCategories_Wynik_MMA),
                                       "mat.score.mma-p", "mat.score.mma-r")
            }
                        .Concat(new TraitScaleHelper("mat.score.mma-p", Resources.Scores_CreateCategories_Wynik_MMA_P, mmapExam,
                                                     student => this.GetScale(student, "mat.mma-p"),
                                                     (id, name) => new VariableMaxIntTrait(id, name, false, s => mmapExam.GetMax(s)))
                            .CreateThreeScaleTraitSet()
                        .Concat(new TraitScaleHelper("mat.score.mma-r", Resources.Scores_CreateCategories_Wynik_MMA_R, mmarExam,
                                                     student => this.GetScale(student, "mat.mma-r"),
                                                     (id, name) => new VariableMaxIntTrait(id, name, false, s => mmarExam.GetMax(s)))
                            .CreateThreeScaleTraitSet()))
                    .ToList();
        }

        /// <summary>
        /// Returns null when the raw MMA-P score is missing, the scale is unavailable, or the sum
        /// lies outside the array, and a missing MMA-R score counts as 0. Example: MMA-P 40 plus
        /// MMA-R 20 give a sum of 60, and the result is scale[60].
        /// </summary>
        private ITrait CreateMixedMatScoreTrait(string baseId, string name, [Localizable(false)]string mmap, [Localizable(false)]string mmar)
        {
            return new SimpleDynamicTrait
                   {
                           ID = baseId,
                           Name = name,
                           ValueType = typeof(double),
                           Expression =
                                   student =>
                                   {
                                       var mmapRaw = student[mmap + "@raw"];
                                       var mmarRaw = student[mmar + "@raw"] ?? 0;
                                       if (mmapRaw == null) return null;
                                       // Unboxing with (int) requires both raw values to be boxed
                                       // ints; a value of any other boxed type throws
                                       // InvalidCastException.
                                       var sum = (int) mmapRaw + (int) mmarRaw;
                                       var scale = this.GetScale(student, "mat.mma", true);
                                       if (scale == null) return null;
                                       // The range check keeps the index valid: a scale of length
                                       // 51 accepts sums 0 through 50.
                                       if (sum < 0 || sum >= scale.Length) return null;
                                       return scale[sum];
                                   }
                   };
        }

        /// <summary>
        /// Looks up "&lt;name&gt;.&lt;L|T&gt;.100/15.&lt;EndYear&gt;". Returns null when the
        /// student has no school year or no school.
        /// </summary>
        private double[] GetScale(Student s, [Localizable(false)]string modelScaleName, bool isFullExam = false)
        {
            if (s.SchoolYear == null || s.School == null) return null;
            // Any school type other than Liceum maps to "T". Example: a liceum student with
            // EndYear 2015 and base name "mat.mma-r" reads "mat.mma-r.L.100/15.2015".
            var level = s.School.Type == SchoolType.Liceum ? "L" : "T";
            var modelScaleName2 = modelScaleName;
            // For the combined score, a student without an MMA-R score is scored on the
            // "mat.mma-p" scale instead of "mat.mma". The check reads the fixed trait
            // "mat.score.mma-r@raw", not a parameter.
            if (isFullExam && s["mat.score.mma-r@raw"] == null) modelScaleName2 = "mat.mma-p";
            // No Exists check is made here, unlike in MMAExam.GetMax, so the registry's Get
            // decides what happens when the key is missing.
            return this.ModelRegistry.Get<double[]>(modelScaleName2 + "." + level + ".100/15." + s.SchoolYear.EndYear);
        }
    }
}
