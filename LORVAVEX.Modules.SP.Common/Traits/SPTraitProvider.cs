/*
 * Supplies the exam-year trait, the entry potential trait and a dyslexia yes/no trait, along with
 * a grouping for each. Both lists are built together on the first access to either property and
 * are reused after that.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.SP.Common.Exams;
using LORVAVEX.Modules.SP.Common.Properties;

namespace LORVAVEX.Modules.SP.Common.Traits
{
	[Export(typeof(ITraitProvider))]
	public class SPTraitProvider : ITraitProvider
	{
		private IList<IStudentGrouping> _groupings;
		private IList<ITrait> _traits;

		public IList<ITrait> Traits
		{
			get
			{
				if (_traits == null)
					Init();
				return _traits;
			}
		}

		public IList<IStudentGrouping> Groupings
		{
			get
			{
				if (_groupings == null)
					Init();
				return _groupings;
			}
		}

		public IEnumerable<TraitCategory> Categories
		{
			get
			{
				return Enumerable.Empty<TraitCategory>();
			}
		}

		private void Init()
		{
			var yearTrait = StaticTrait.CreateIntTrait( "gim.sp_year", Resources.SPTraitProvider_Init_Rok_pisania_sprawdzianu, null, null);
			var dyslexiaTrait = StaticTrait.CreateYesNoTrait("sp.dyslexia", Resources.SPTraitProvider_Init_Dysleksja__SP_, Resources.SPTraitProvider_Init_Dysleksja__SP_, Resources.SPTraitProvider_Init_Brak_dysleksji__SP_);
			// The grouping below uses this same decorated instance, so the year grouping works
			// with the trait paired with DefaultStartYear.
			var decoratedYearTrait = new DynamicTraitDecorator(yearTrait, DefaultStartYear);
			_traits = new List<ITrait>
			{
				decoratedYearTrait,
                
                new EntryPotentialTrait(),	
				
                dyslexiaTrait,
			};

            _groupings = new List<IStudentGrouping>
			{
				new DistinctTraitGrouping(decoratedYearTrait),				

                new EntryPotentialGrouping(),

                new DistinctTraitGrouping(dyslexiaTrait)
			};
		}

        /// <summary>
        /// Yields no year for schools of a type other than Gimnazjum and 2011 when the student has
        /// no school year. Otherwise it yields the start of the school year, including for a
        /// student with no school at all.
        /// </summary>
        private object DefaultStartYear(Student student)
        {
            if (student.School != null && student.School.Type != SchoolType.Gimnazjum)
                return null;

            if (student.SchoolYear == null)
                return defaultYear;

            return student.SchoolYear.StartYear;
        }

        private const int defaultYear = 2011;
	}
}
