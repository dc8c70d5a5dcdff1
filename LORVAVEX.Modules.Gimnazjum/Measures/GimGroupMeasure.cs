using System;
using System.ComponentModel;
using System.Linq;
using LORVAVEX.Common.Processor;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using System.Runtime.Serialization;

namespace LORVAVEX.Modules.Gimnazjum.Measures
{
	/// <summary>
	/// Abstrakcyjna klasa bazowa dla miar gimnazjum. Przyjmuje całą logikę z interfejsu
	/// <see cref="IGroupMeasure"/>.
	/// </summary>
	[DataContract]
	public abstract class GimGroupMeasure : IGroupMeasure
	{
		/// <summary>
		/// Unikalny identyfikator jakości.
		/// </summary>
		[Localizable(false)]
		public abstract string ID
		{
			get;
		}

		/// <summary>
		/// Zwraca miarę jakości dla podanej grupy uczniów.
		/// </summary>
		/// <param name="group">Grupa uczniów</param>
		/// <param name="issueCallback">Callback, którym przekazywane są błędy w trakcie obliczania miary</param>
		/// <param name="context">Kontekst sterowania grupowaniem (opcjonalny)</param>
		/// <returns>Obliczona miara</returns>
		public abstract object GetMeasure(IStudentGroup group, Action<Issue> issueCallback, object context);

		/// <summary>
		/// Nazwa miary jakości.
		/// </summary>
		public abstract string Name
		{
			get;
		}
		/// <summary>
		/// Czy miara jest dostępna dla danego typu szkoły i danego roku?
		/// </summary>
		public bool IsAvailableFor(SchoolType schoolType, int year)
		{
			// Zero marks the cached last year as not loaded yet; it is fetched once per instance.
			if (_lastYear == 0)
				GetLastYear();

			// Both bounds are inclusive. Example: FromYear 2012, last year 2014 → 2011 false, 2012
			// and 2014 true.
			return schoolType == SchoolType.Gimnazjum && year >= FromYear && (year <= _lastYear);
		}

		private void GetLastYear()
		{
			var availableYears = Processor.Models.Models.GetAvailableYearsFor(SchoolType.Gimnazjum);
			// Takes the highest year flagged true. Example: (2012,true), (2013,true), (2014,false)
			// gives 2013. First throws if no year is flagged.
			_lastYear = (from x in availableYears where x.Item2 orderby x.Item1 descending select x).First().Item1;
		}

		private int _lastYear;

		/// <summary>
		/// Początkowy rok dla miary.
		/// </summary>
		public virtual int FromYear
		{
			// Zero lets every year up to the newest model year pass the lower bound.
			get { return 0; }
		}

		/// <summary>
		/// Instancja <see cref="LORVAVEXProcessor"/> używana w obliczeniach tej miary jakości.
		/// </summary>
		protected static LORVAVEXProcessor Processor = new LORVAVEXProcessor();
	}
}
