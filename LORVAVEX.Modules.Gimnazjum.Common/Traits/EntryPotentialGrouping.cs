/*
 * Splits a group of students into low, medium and high potential by their "gim.score.gmp@100/15"
 * trait, with cut points at 88.75 and 111.25. Students without that trait go into an extra fourth
 * group. Group is a lazy iterator, so each filter runs only as the caller enumerates, and the
 * fourth group appears only when it has members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Modules.Gimnazjum.Common.Properties;

namespace LORVAVEX.Modules.Gimnazjum.Common.Traits
{
	public class EntryPotentialGrouping : IStudentGrouping
	{
		/// <summary>
		/// A value of exactly 88.75 or 111.25 falls into the medium group, since both bounds are
		/// inclusive there.
		/// </summary>
		private const double LowBoundary = 88.75;
		private const double HighBoundary = 111.25;

		public string Name
		{
			get { return Resources.EntryPotentialGrouping_Name_Potencjał; }
		}

		/// <summary>
		/// Both traits are fetched from the registry again on every read of this property.
		/// </summary>
		public IEnumerable<ITrait> RequiredTraits
		{
			get
			{
				return new ITrait[]
				{
					ServiceLocator.Current.GetInstance<ITraitRegistry>()["gim.score.gmp@raw"],
					ServiceLocator.Current.GetInstance<ITraitRegistry>()["mat.score.mma-p@raw"],
				};
			}
		}

		public IEnumerable<SchoolType> AllowedSchoolTypes
		{
			get
			{
				return new[] { SchoolType.Liceum, SchoolType.Technikum };
			}
		}

		public IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions)
		{
			// Students whose trait is present but for whom NumericTrait gives null are treated as
			// 0 and end up here; for example 80 lands here, while 88.75 does not.
			yield return new SimpleStudentGroup
				{
					Description = string.Format(Resources.EntryPotentialGrouping_Group__0____Potencjał_niski, students.Label),
					Label = shortDescriptions ? Resources.EntryPotentialGrouping_Group_Niski : Resources.EntryPotentialGrouping_Group_Potencjał_niski,
					GuidName = Resources.EntryPotentialGrouping_Group_Potencjał_niski,
					Students = students.Students.Where(student => student["gim.score.gmp@100/15"] != null)
													.Where(student => (TraitUtils.NumericTrait(student, "gim.score.gmp@100/15") ?? 0) < LowBoundary)
													.ToList(),
					Source = students as SourceStudentGroup
				};

			// Label switches between short and full resource text, while GuidName uses the full
			// text in all three scored groups.
			yield return new SimpleStudentGroup
			{
				Description = string.Format(Resources.EntryPotentialGrouping_Group__0____Potencjał_średni, students.Label),
				Label = shortDescriptions ? Resources.EntryPotentialGrouping_Group_Średni : Resources.EntryPotentialGrouping_Group_Potencjał_średni,
				GuidName = Resources.EntryPotentialGrouping_Group_Potencjał_średni,
				Students = students.Students.Where(student => student["gim.score.gmp@100/15"] != null)
											.Where(student => (TraitUtils.NumericTrait(student, "gim.score.gmp@100/15") ?? 0) >= LowBoundary)
											.Where(student => (TraitUtils.NumericTrait(student, "gim.score.gmp@100/15") ?? 0) <= HighBoundary)
											.ToList(),
				Source = students as SourceStudentGroup
			};

			// Strictly above 111.25, so 111.26 lands here.
			yield return new SimpleStudentGroup
			{
				Description = string.Format(Resources.EntryPotentialGrouping_Group__0____Potencjał_wysoki, students.Label),
				Label = shortDescriptions ? Resources.EntryPotentialGrouping_Group_Wysoki : Resources.EntryPotentialGrouping_Group_Potencjał_wysoki,
				GuidName = Resources.EntryPotentialGrouping_Group_Potencjał_wysoki,
				Students = students.Students.Where(student => student["gim.score.gmp@100/15"] != null)
													.Where(student => (TraitUtils.NumericTrait(student, "gim.score.gmp@100/15") ?? 0) > HighBoundary)
													.ToList(),
				Source = students as SourceStudentGroup
			};

			// Students with a null trait are excluded by the first filter of each scored group, so
			// they appear only here; this group alone also sets StudentCount.
			var other = students.Students.Where(student => student["gim.score.gmp@100/15"] == null).ToList();
			if (other.Any())
			{
				// Source is null whenever the input group is not a SourceStudentGroup.
				yield return new SimpleStudentGroup
				{
					Description = string.Format(Resources.EntryPotentialGrouping_Group__0____Pozostałe, students.Label),
					Label = Resources.EntryPotentialGrouping_Group_Pozostałe,
					GuidName = Resources.EntryPotentialGrouping_Group_Pozostałe,
					Students = other,
					StudentCount = other.Count,
					Source = students as SourceStudentGroup
				};
			}
		}
	}
}
