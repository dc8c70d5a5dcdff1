/*
 * Exports score traits for the whole exam and for its Polish and mathematics parts. Each is a
 * three-scale set built by TraitScaleHelper, with norm tables read from the imported model
 * registry. The trait list is created on the first read of Traits and cached. The whole-exam raw
 * score is never stored: it is computed as the sum of the two part raw scores. Two categories
 * group the traits by ID prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Modules.SP.OBUT.Exams;

namespace LORVAVEX.Modules.SP.OBUT.Traits
{
    [Export(typeof(ITraitProvider))]
    public class Scores : ITraitProvider
    {
        /// <summary>
        /// Model registry used to load norm scales
        /// </summary>
        [Import]
        public IModelRegistry ModelRegistry { get; set; }

        /// <summary>
        /// Stays null until CreateTraits assigns it, after which Traits returns the cached list.
        /// </summary>
        private IList<ITrait> _traits = null;
        /// <summary>
        /// Score traits
        /// </summary>
        public IList<ITrait> Traits { get { return _traits ?? CreateTraits(); } }

        /// <summary>
        /// There are no groupings 
        /// </summary>
        public IList<IStudentGrouping> Groupings
        {
            // Each read returns a new empty list.
            get { return new List<IStudentGrouping>(); }
        }

        private IEnumerable<TraitCategory> _categories;
        /// <summary>
        /// Categories of traits
        /// </summary>
        public IEnumerable<TraitCategory> Categories
        {
            get
            {
                // Built once on first read and kept in _categories.
                return _categories ?? (_categories = new[] {
                                                                new TraitCategory
                                                                    {
                                                                        IDPrefix = "obut.lorvavex.obut",
                                                                        Name = Properties.Resources.Scores_CreateCategories_LORVAVEX_SP
                                                                    },
                                                                new TraitCategory
                                                                    {
                                                                        IDPrefix = "obut.score.obut",
                                                                        Name = Properties.Resources.Scores_CreateCategories_Wynik_OBUT
                                                                    }
                                                            });
            }
        }

        /// <summary>
        /// Each helper receives an ID prefix, a display name, an exam, a per-student norm lookup
        /// and a factory for the raw trait. The part traits take their maximum from the exam's
        /// GetMax, which reads the registry for the student's year. The whole-exam raw trait comes
        /// from CreateMixedObutScoreTrait. Only the second CreateThreeScaleTraitSet flag differs:
        /// it is true for the whole exam and false for the parts.
        /// </summary>
        private IList<ITrait> CreateTraits()
        {
            var obutMatExam = new OBUTMatExam();
            var obutPolExam = new OBUTPolExam();
            var traits = new ITrait[] { }
                .Concat(new TraitScaleHelper("obut.score.obut", "Wynik OBUT", new OBUTExam(), s => GetScale(s, "sp.obut"), (id, name) => CreateMixedObutScoreTrait(id, name, "obut.score.obut.pol", "obut.score.obut.mat")).CreateThreeScaleTraitSet(true, true))
                .Concat(new TraitScaleHelper("obut.score.obut.pol", "Wynik OBUT j. polski", obutPolExam, s => GetScale(s, "obut.pol"), (id, name) => new VariableMaxIntTrait(id, name, true, s => obutPolExam.GetMax(s))).CreateThreeScaleTraitSet(true, false))
                .Concat(new TraitScaleHelper("obut.score.obut.mat", "Wynik OBUT matematyka", obutMatExam, s => GetScale(s, "obut.mat"), (id, name) => new VariableMaxIntTrait(id, name, true, s => obutMatExam.GetMax(s))).CreateThreeScaleTraitSet(true, false))
                                         ;
            _traits = traits.ToList();
            return _traits;
        }

        /// <summary>
        /// Builds the key from the scale name, ".100/15." and the end year, so "obut.mat" and 2012
        /// give "obut.mat.100/15.2012". A student without a school year gets null, and no lookup is
        /// made.
        /// </summary>
        private double[] GetScale(Student s, [Localizable(false)]string modelScaleName)
        {
            return s.SchoolYear == null
                       ? null
                       : ModelRegistry.Get<double[]> (modelScaleName + ".100/15." + s.SchoolYear.EndYear);
        }

        private IStaticTrait CreateMixedObutScoreTrait(string baseId, string name, [Localizable(false)]string subIdA, [Localizable(false)]string subIdB)
        {
            var trait = CreateObutVariableMaxIntTrait(baseId, name);

            // Reads each part's "@raw" value, for example "obut.score.obut.pol@raw". If either
            // value is null, the result is null; otherwise it is their sum, so 20 and 18 give 38.
            // The casts throw if a stored value is not a boxed int.
            var valueEvaluator =  new DynamicTraitDecorator.ValueEvaluator(student =>
            {
                object rawA = student[subIdA + "@raw"];
                object rawB = student[subIdB + "@raw"];

                if (rawA == null || rawB == null) return null;

                return (((int) rawA) + ((int) rawB));
                
            });

            return new DynamicTraitDecorator(trait, valueEvaluator);
        }

        private static VariableMaxIntTrait CreateObutVariableMaxIntTrait(string id, string name)
        {
            // The maximum is a fixed 41 whenever the student has a school year and null otherwise.
            // Unlike the part traits, it does not consult the registry.
            Func<Student, int?> max = student =>
                                          {
                                              if (student.SchoolYear == null) return null;
                                              return 41;
                                          };
            return new VariableMaxIntTrait(id, name, true, max);
        }
    }
}
