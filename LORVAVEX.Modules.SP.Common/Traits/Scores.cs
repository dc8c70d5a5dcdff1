/*
 * Exports the exam score traits and two trait categories, one for every "sp." ID and one for the
 * "sp.score@" scores. The traits come from TraitScaleHelper, which gets GetSPScale to find a
 * student's conversion scale and a factory whose traits take their per-student maximum from
 * SPExam.GetMax. Traits and categories are built once and cached, while groupings are an empty
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using System;
using LORVAVEX.Modules.SP.Common.Exams;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Modules.SP.Common.Properties;
using System.ComponentModel.Composition;

namespace LORVAVEX.Modules.SP.Common.Traits
{
    [Export(typeof(ITraitProvider))]
    public class Scores : ITraitProvider
    {
        private IList<ITrait> _traits;
        private IEnumerable<TraitCategory> _categories;

        /// <summary>
        /// Set by composition, and GetSPScale needs it set before any scale lookup.
        /// </summary>
        [Import]
        public IModelRegistry ModelRegistry { get; set; }

        public IList<ITrait> Traits
        {
            get
            {
                return _traits ?? CreateTraits();
            }
        }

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
                return _categories ?? CreateCategories();
            }
        }

        private IEnumerable<TraitCategory> CreateCategories()
        {
            return _categories = new[] { new TraitCategory()
            {
                IDPrefix="sp.",
                Name=Resources.Scores_CreateCategories_SP
            }, new TraitCategory()
            {
                IDPrefix="sp.score@",
                Name=Resources.Scores_CreateCategories_Wynik_SP
            } };
        }

        private IList<ITrait> CreateTraits()
        {
            var exam = new SPExam();
            // The trait factory captures exam, so each trait it creates calls GetMax on that one
            // instance.
            _traits =
                // Wyniki sprawdzianu
                new ITrait[0]
                .Concat(
                    new TraitScaleHelper("sp.score", Resources.Scores_CreateTraits_Wynik_sprawdzianu, new SPExam(),
                        GetSPScale, (id, name) => new VariableMaxIntTrait(id, name, true, s => exam.GetMax(s)))
                    .CreateThreeScaleTraitSet(true, true)).ToList();
            
            return _traits;
        }

        /// <summary>
        /// Primary schools use the scale "sp.sp.100/15.&lt;end year&gt;". Other schools use
        /// "sp.100/15.&lt;end year&gt;" and append ".sp&lt;exam year&gt;" when the exam was written
        /// four years before the end year, so an end of 2015 and an exam in 2011 give
        /// "sp.100/15.2015.sp2011". The result is null without a school year, or outside primary
        /// schools without an exam year, since there is no start-year fallback here as there is in
        /// GetMax.
        /// </summary>
        private double[] GetSPScale(Student s)
        {
            if (s.SchoolYear == null) return null;
            string scaleName;
            if (s.School.Type == SchoolType.Podstawowa)
            {
                scaleName = "sp.sp.100/15." + s.SchoolYear.EndYear;
            }
            else
            {
                scaleName = "sp.100/15." + s.SchoolYear.EndYear;
                var spYear = s["gim.sp_year"];
                if (spYear == null) return null;
                if (s.SchoolYear.EndYear - (int)spYear == 4) scaleName += ".sp" + spYear;
            }

            return ModelRegistry.Get<double[]>(scaleName);
        }
    }
}
