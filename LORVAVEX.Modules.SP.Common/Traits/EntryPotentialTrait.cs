/*
 * Sorts students into low, medium and high entry potential by their scaled exam score
 * "sp.score@100/15", with the same two boundaries in a per-student trait and in a grouping that
 * splits a student group. Scores below 88.75 are low, scores above 111.25 are high, and the closed
 * range between them is medium. The trait's values are PotentialEnum members, and the grouping
 * adds a remainder group for students with no score.
 */
using System;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Modules.SP.Common.Exams;
using LORVAVEX.Modules.SP.Common.Properties;
using Microsoft.Practices.ServiceLocation;
using System.Runtime.Serialization;
using System.ComponentModel;
using LORVAVEX.Modules.SP.Common.Traits;

namespace LORVAVEX.Modules.SP.Common.Traits
{
	public class EntryPotentialTrait : IDynamicTrait
	{
		private const double LowBoundary = 88.75;
		private const double HighBoundary = 111.25;
		
		public string Name
		{
			get { return Resources.EntryPotentialTrait_Name_Potencjał_wejściowy__SP_; }
		}

		public string ID
		{
			get { return "gim.entry_potential"; }
		}

		public bool UseInDescriptiveStatistics
		{
			get { return false; }
		}

		public Type ValueType
		{
			get { return typeof (PotentialEnum); }
		}
		
		/// <summary>
		/// A missing score also yields Medium, so only HasValueFor tells a real Medium apart from
		/// no score; a score exactly on a boundary, such as 88.75 or 111.25, is Medium.
		/// </summary>
		public object GetValue(Student student)
		{
			var score10015 =
				student.NumericTrait("sp.score@100/15");
			if (score10015 < LowBoundary && score10015 != null)
				return PotentialEnum.Low;
			
			score10015 = student.NumericTrait("sp.score@100/15");
			if (score10015 > HighBoundary && score10015 != null)
				return PotentialEnum.High;
			
			return PotentialEnum.Medium;
		}

		/// <summary>
		/// Requires a score and a school that is either unknown or a Gimnazjum, so students of
		/// other school types get no value even when they have a score.
		/// </summary>
		public bool HasValueFor(Student student)
		{
			return student["sp.score@100/15"] != null && (student.School == null || student.School.Type == SchoolType.Gimnazjum);
		}
	}

	public class EntryPotentialGrouping : IStudentGrouping
	{
		private const double LowBoundary = 88.75;
		private const double HighBoundary = 111.25;

		public string Name
		{
			get { return Resources.EntryPotentialGrouping_Name_Potencjał; }
		}

		public System.Collections.Generic.IEnumerable<ITrait> RequiredTraits
		{
			get
			{
				return new ITrait[] { ServiceLocator.Current.GetInstance<ITraitRegistry>()["sp.score@raw"]};
			}
		}

		public System.Collections.Generic.IEnumerable<SchoolType> AllowedSchoolTypes
		{
			get
			{
                return new[] { SchoolType.Gimnazjum };
			}
		}

		/// <summary>
		/// Runs lazily as an iterator and yields the low, medium and high groups in that order,
		/// each even when empty. The remainder group follows only when at least one student lacks a
		/// score. Source is null whenever the input is not a SourceStudentGroup.
		/// </summary>
		public System.Collections.Generic.IEnumerable<IStudentGroup> Group(IStudentGroup students, bool shortDescriptions)
		{

			var low = new SimpleStudentGroup();
			low.Description = string.Format(Resources.EntryPotentialGrouping_Group__0____Potencjał_niski, students.Label);
			low.Label = shortDescriptions ? Resources.EntryPotentialGrouping_Group_Niski : Resources.EntryPotentialGrouping_Group_Potencjał_niski;
			low.GuidName = Resources.EntryPotentialGrouping_Group_Potencjał_niski;

			// If the trait is present but NumericTrait gives null, the ?? 0 fallback puts the
			// student in the low group.
			low.Students =
			students.Students.Where(student => student["sp.score@100/15"] != null &&

                                                (student.NumericTrait("sp.score@100/15") ?? 0) < LowBoundary ).ToList();


			low.Source = students as SourceStudentGroup;
			yield return low;

			var medium = new SimpleStudentGroup();
			medium.Description = string.Format(Resources.EntryPotentialGrouping_Group__0____Potencjał_średni, students.Label);
			medium.Label = shortDescriptions ? Resources.EntryPotentialGrouping_Group_Średni : Resources.EntryPotentialGrouping_Group_Potencjał_średni;
			medium.GuidName = Resources.EntryPotentialGrouping_Group_Potencjał_średni;
			// Both boundaries are inclusive here, as in GetValue, so the three groups do not
			// overlap.
			medium.Students =
			students.Students.Where(student => student["sp.score@100/15"] != null &&
												(student.NumericTrait("sp.score@100/15") ?? 0) >= LowBoundary && 
                                                (student.NumericTrait("sp.score@100/15") ?? 0) <= HighBoundary).ToList();

			medium.Source = students as SourceStudentGroup;

			yield return medium;

			var high = new SimpleStudentGroup();
			high.Description = string.Format(Resources.EntryPotentialGrouping_Group__0____Potencjał_wysoki, students.Label);
			high.Label = shortDescriptions ? Resources.EntryPotentialGrouping_Group_Wysoki : Resources.EntryPotentialGrouping_Group_Potencjał_wysoki;
			high.GuidName = Resources.EntryPotentialGrouping_Group_Potencjał_wysoki;
			high.Students = students.Students.Where(student => student["sp.score@100/15"] != null &&

                                                (student.NumericTrait("sp.score@100/15") ?? 0) > HighBoundary).ToList();

			high.Source = students as SourceStudentGroup;
			
			yield return high;            

			var other = students.Students.Where(student => student["sp.score@100/15"] == null).ToList();
            
			if (other.Any())
			{
				var group = new SimpleStudentGroup();
                
				group.Description = string.Format(Resources.EntryPotentialGrouping_Group__0____Pozostałe, students.Label);
				group.Label = Resources.EntryPotentialGrouping_Group_Pozostałe;
				group.GuidName = Resources.EntryPotentialGrouping_Group_Pozostałe;
				group.Students = other;
				// Only this group sets StudentCount explicitly.
				group.StudentCount = other.Count;
				group.Source = students as SourceStudentGroup;
                
				yield return group;
			}
		}
	}

	/// <summary>
	/// The data contract namespace and the member names define the serialized form of stored
	/// values, so changing either changes what is written and read back; the Description attributes
	/// supply display text.
	/// </summary>
	[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/LORVAVEX.Modules.Gimnazjum.Traits")]
	public enum PotentialEnum
	{
		[Description("Niskie")]
		[EnumMember]
		Low,
		[Description("Średnie")]
		[EnumMember]
		Medium,
		[Description("Wysokie")]
		[EnumMember]
		High
	}
}
