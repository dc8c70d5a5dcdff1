/*
 * Exported through MEF as a trait provider, it builds the score traits for the gimnazjum exams and
 * the categories that group traits by ID prefix. Both lists are built on first access and cached
 * in fields. Each exam's traits come from a TraitScaleHelper, which receives a lambda that loads
 * that exam's normal-scale table from the injected ModelRegistry for a given student. The combined
 * gmp and gh results are sums of their two part scores. The part exams take their maximum from the
 * matching exam's GetMax.
 */
using System.Collections.Generic;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;
using System.ComponentModel.Composition;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Models;
using System;
using ListPropertyMap = System.Collections.Generic.IDictionary<string, object>;
using System.Linq;
using System.ComponentModel;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Modules.Gimnazjum.Common.Exams;

namespace LORVAVEX.Modules.Gimnazjum.Common.Traits
{
    [Export(typeof(ITraitProvider))]
    public class Scores : ITraitProvider
    {
        /// <summary>
        /// GetExamNormalScale dereferences this registry whenever a scale lambda runs, so the
        /// import has to be satisfied before any scaled trait is evaluated.
        /// </summary>
        [Import]
        public IModelRegistry ModelRegistry { get; set; }

        private IList<ITrait> _traits;

        public IList<ITrait> Traits
        {
            // The first read builds the list, and CreateTraits stores it in _traits, so later
            // reads return that same list.
            get { return _traits ?? CreateTraits(); }
        }

        public IList<IStudentGrouping> Groupings
        {
            // Each read returns a new empty list, so this provider contributes no groupings.
            get { return new List<IStudentGrouping>(); }
        }

        private IEnumerable<TraitCategory> _categories;

        public IEnumerable<TraitCategory> Categories
        {
            get { return _categories ?? CreateCategories(); }
        }

        private IEnumerable<TraitCategory> CreateCategories()
        {
            // The assignment inside the return fills the cache. The prefixes overlap, since "gim."
            // also covers every more specific prefix below it.
            return _categories = new[]
            {
                new TraitCategory {IDPrefix = "gim.", Name = Resources.Scores_CreateCategories_Gimnazjum},

                new TraitCategory {IDPrefix = "gim.lorvavex.gh", Name = Resources.Scores_CreateCategories_LORVAVEX_GH},
                new TraitCategory {IDPrefix = "gim.lorvavex.gmp", Name = Resources.Scores_CreateCategories_LORVAVEX_GMP},

                new TraitCategory {IDPrefix = "gim.score.gmp@", Name = Resources.Scores_CreateCategories_Wynik_GMP},
                new TraitCategory {IDPrefix = "gim.score.gh@", Name = Resources.Scores_CreateCategories_Wynik_GH},
                new TraitCategory {IDPrefix = "gim.score.gm-m@", Name = Resources.Scores_CreateCategories_Wynik_GM_M},
                new TraitCategory {IDPrefix = "gim.score.gm-p@", Name = Resources.Scores_CreateCategories_Wynik_GM_P},
                new TraitCategory {IDPrefix = "gim.score.gh-p@", Name = Resources.Scores_CreateCategories_Wynik_GH_P},
                new TraitCategory {IDPrefix = "gim.score.gh-h@", Name = Resources.Scores_CreateCategories_Wynik_GH_H}
            };
        }

        /// <summary>
        /// Six trait sets are concatenated, each from CreateThreeScaleTraitSet with the same flags.
        /// The gmp and gh sets use a mixed trait summed from their part scores. The four part sets
        /// use a VariableMaxIntTrait whose maximum comes from the exam's GetMax for each student.
        /// The exam ID passed to GetExamNormalScale becomes part of the registry key.
        /// </summary>
        private IList<ITrait> CreateTraits()
        {
            // These instances are shared between each helper and its maximum lambda, so a set's
            // scale and maximum come from one exam object.
            var ghhExam = new GHHExam();
            var gmpExam = new GMPExam();
            var ghpExam = new GHPExam();
            var gmmExam = new GMMExam();
            var list = new ITrait[] { }
                .Concat(new TraitScaleHelper(
                    "gim.score.gmp",
                    Resources.Scores_CreateCategories_Wynik_GMP,
                    new GMExam(),
                    s => GetExamNormalScale(s, "gmp"),
                    (id, name) => CreateMixed2012ScoreTrait(id, name, "gim.score.gm-m", "gim.score.gm-p"))
                    .CreateThreeScaleTraitSet(true, true))
                .Concat(new TraitScaleHelper(
                    "gim.score.gh",
                    Resources.Scores_CreateCategories_Wynik_GH,
                    new GHExam(),
                    s => GetExamNormalScale(s, "gh"),
                    (id, name) => CreateMixed2012ScoreTrait(id, name, "gim.score.gh-p", "gim.score.gh-h"))
                    .CreateThreeScaleTraitSet(true, true))
                .Concat(new TraitScaleHelper(
                    "gim.score.gh-p",
                    Resources.Scores_CreateCategories_Wynik_GH_P,
                    ghpExam,
                    s => GetExamNormalScale(s, "gh-p"),
                    (id, name) => new VariableMaxIntTrait(id, name, true, s => ghpExam.GetMax(s)))
                    .CreateThreeScaleTraitSet(true, true))
                .Concat(new TraitScaleHelper(
                    "gim.score.gh-h",
                    Resources.Scores_CreateCategories_Wynik_GH_H,
                    ghhExam,
                    s => GetExamNormalScale(s, "gh-h"),
                    (id, name) => new VariableMaxIntTrait(id, name, true, s => ghhExam.GetMax(s)))
                    .CreateThreeScaleTraitSet(true, true))
                .Concat(new TraitScaleHelper(
                   "gim.score.gm-p",
                   Resources.Scores_CreateCategories_Wynik_GM_P,
                   gmpExam,
                   s => GetExamNormalScale(s, "gm-p"),
                   (id, name) => new VariableMaxIntTrait(id, name, true, s => gmpExam.GetMax(s)))
                   .CreateThreeScaleTraitSet(true, true))
                .Concat(new TraitScaleHelper(
                   "gim.score.gm-m",
                   Resources.Scores_CreateCategories_Wynik_GM_M,
                   gmmExam,
                   s => GetExamNormalScale(s, "gm-m"),
                   (id, name) => new VariableMaxIntTrait(id, name, true, s => gmmExam.GetMax(s)))
                   .CreateThreeScaleTraitSet(true, true));
            // Caching here means the helpers and lambdas are created only once for each provider
            // instance.
            return _traits = list.ToList();
        }


        /// <summary>
        /// The maximum follows the year rule in Create2012VariableMaxIntTrait. The value is the sum
        /// of the two raw part scores, so gh-p 30 plus gh-h 25 gives gh 55. If either part is
        /// missing, the result is null.
        /// </summary>
        private IStaticTrait CreateMixed2012ScoreTrait(string baseId, string name,
            [Localizable(false)] string subIdA, [Localizable(false)] string subIdB)
        {
            var maxTrait = Create2012VariableMaxIntTrait(baseId, name);

            DynamicTraitDecorator.ValueEvaluator Evaluator = student =>
            {
                // The part IDs get the "@raw" suffix, for example "gim.score.gh-p@raw". A stored
                // value that is not an int makes the cast below throw.
                var a = student[subIdA + "@raw"];
                var b = student[subIdB + "@raw"];
                if (a == null || b == null)
                    return null;
                return (int)a + (int)b;
            };

            return new DynamicTraitDecorator(maxTrait, Evaluator);
        }

        private static VariableMaxIntTrait Create2012VariableMaxIntTrait(string id, string name)
        {
            Func<Student, int?> func = student =>
            {
                if (student.SchoolYear == null)
                    return null;
                // An EndYear of 2012 or later gives a maximum of 100, and 2011 gives 50. Without a
                // school year the maximum is null.
                return student.SchoolYear.EndYear >= 2012 ? 100 : 50;
            };
            return new VariableMaxIntTrait(id, name, true, func);
        }



        /// <summary>
        /// Builds the registry key from school type, exam ID and EndYear. For Gimnazjum, "gh" and
        /// 2013 the key is "gim.gh.100/15.2013". Returns null for no school year, no school or an
        /// Unknown school type. Any other school type throws.
        /// </summary>
        private double[] GetExamNormalScale(Student s, [Localizable(false)] string examID)
        {
            if (s.SchoolYear == null || s.School == null)
                return null;
            // When "mat.gim_year" is earlier than StartYear, Liceum and Technikum keys get a
            // ".gim" suffix built from StartYear minus one, not from gim_year itself. For example,
            // Liceum with "gmp", StartYear 2010, EndYear 2013 and gim_year 2008 gives
            // "mat.gmp.L.100/15.2013.gim2009".
            bool alwaysSP = false;
            // "mat.gim_year" must be an int when present.
            if (s["mat.gim_year"] != null && (int)s["mat.gim_year"] < s.SchoolYear.StartYear)
                alwaysSP = true;
            switch (s.School.Type)
            {
                case SchoolType.Unknown:
                    return null;
                case SchoolType.Podstawowa:
                    // Podstawowa keys use the "sp." prefix with the same 100/15 and EndYear layout
                    // as Gimnazjum.
                    return ModelRegistry.Get<double[]>("sp." + examID + ".100/15." + s.SchoolYear.EndYear );
                case SchoolType.Gimnazjum:
                    return ModelRegistry.Get<double[]>("gim." + examID + ".100/15." + s.SchoolYear.EndYear );
                case SchoolType.Liceum:
                    return ModelRegistry.Get<double[]>("mat." + examID + ".L.100/15." + s.SchoolYear.EndYear + (alwaysSP ? ".gim" + (s.SchoolYear.StartYear - 1) : ""));
                case SchoolType.Technikum:
                    return ModelRegistry.Get<double[]>("mat." + examID + ".T.100/15." + s.SchoolYear.EndYear + (alwaysSP ? ".gim" + (s.SchoolYear.StartYear - 1) : ""));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
