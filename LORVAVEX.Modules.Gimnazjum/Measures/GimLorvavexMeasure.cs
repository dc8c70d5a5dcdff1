using System;
using System.ComponentModel;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using System.Runtime.Serialization;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Common.Processor;
using LORVAVEX.Core.Models.Traits;
using static LORVAVEX.Core.Models.ModelGroups;

namespace LORVAVEX.Modules.Gimnazjum.Measures
{
	/// <summary>
	/// Abstrakcyjna klasa bazowa dla miar gimnazjum LORVAVEX. Zawiera logikę odpowiadającą za obliczanie miary na podstawie danych
	/// wywodzących się z kilku egzaminów/skali/zakresu lat.
	/// </summary>
	[DataContract]
	public abstract class GimLorvavexMeasure : GimGroupMeasure
	{
		/// <summary>
		/// Egzamin dla miary jakości
		/// </summary>
		public abstract Exam Exam
		{
			get;
		}

		/// <summary>
		/// Skala dla miary jakości
		/// </summary>
		[Localizable(false)]
		public abstract string Scale
		{
			get;
		}

		/// <summary>
		/// Zwraca miarę jakości dla podanej grupy uczniów
		/// </summary>
		/// <param name="group">Grupa uczniów</param>
		/// <param name="issueCallback">Callback, którym przekazywane są błędy w trakcie obliczania miary</param>
		/// <param name="context">Kontekst sterowania grupowaniem (opcjonalny). Obiekt typu <see cref="StudentGroupingControlModel"/>.</param>
		/// <returns>Obliczona miara</returns>
		public override object GetMeasure(IStudentGroup group, Action<Issue> issueCallback, object context)
		{
			// An empty group yields null, distinct from the "-" returned when the processor
			// produces no results.
			if (!group.Students.Any())
				return null;

			// Processor is static and shared by every measure, so the callback must be set right
			// before ProcessGroup for issues to reach this caller.
			Processor.IssueCallback = issueCallback;
			var results = Processor.ProcessGroup(group, Exam, Scale);
			if (results == null || results.Count == 0)
				return "-";

			// domyślnie: 90%
			StudentGroupingControlModel groupingContext = context as StudentGroupingControlModel;
			// Without a grouping context the 90% margin is always used.
			double confidence = groupingContext == null ? results.Ci90 : GetConfidenceFactor(group, results, groupingContext);

			// Example: LORVAVEX 1.234 and margin 2.56 give "1.2 ± 2.6"; F1 follows the current culture,
			// so the separator may be a comma.
			return string.Format("{0:F1} ± {1:F1}", results.LORVAVEX, confidence);
		}

		/// <summary>
		/// Picks the 95% margin only when the group covers whole sources at school-year level or
		/// above; every other case falls back to 90%.
		/// </summary>
		private double GetConfidenceFactor(IStudentGroup group, LORVAVEX.Common.Processor.ProcessingResult result, StudentGroupingControlModel context)
		{
			SimpleStudentGroup simpleGroup = group as SimpleStudentGroup;
			// Looks one level deeper (Source.Source) than the check below, which tests the source
			// itself.
			Func<SimpleStudentGroup, bool> isInSourceSchoolYear = g =>
			{
				if (g == null)
					return false;

				return g.Source.Source is SchoolYear ||
					g.Source.Source is School ||
					g.Source.Source is Project;
			};

			Func<SourceStudentGroup, bool> isSourceGroupSchoolYearOrMore = g =>
			{
				if (g == null)
					return false;

				return g.Source is SchoolYear ||
					g.Source is School ||
					g.Source is Project;
			};

			if (context.IsSeparate == false && context.Sources.Any(source => isSourceGroupSchoolYearOrMore(source as SourceStudentGroup)))
			{
				// Example: combined sources of 40 and 35 students with a group of 75 give the 95%
				// margin.
				if (simpleGroup != null && context.Sources.Sum(g => g.StudentCount) == simpleGroup.StudentCount)
					return result.Ci95;
			}

			// Also guards the Source.Source access inside isInSourceSchoolYear.
			if (simpleGroup == null || simpleGroup.Source == null)
				return result.Ci90;
			// Any grouping finer than none, school or school year always gets 90%.
			if (!(context.CurrentStudentGrouping is NoGrouping) && !(context.CurrentStudentGrouping is SchoolGrouping) && !(context.CurrentStudentGrouping is SchoolYearGrouping))
				return result.Ci90;
			if (isInSourceSchoolYear(simpleGroup))
				return result.Ci95;
			else
				return result.Ci90;
		}
	}
}
