using System.Runtime.Serialization;
using LORVAVEX.Core.Models.GroupMeasures;
using System.ComponentModel.Composition;
using LORVAVEX.Core.Models;
using LORVAVEX.Modules.Gimnazjum.Common.Exams;

namespace LORVAVEX.Modules.Gimnazjum.Measures
{
	/// <summary>
	/// Miara jakości pracy szkoły. Jakość pracy szkoły jest szacowana na dwa sposoby: obliczana samodzielnie
	/// na podstawie ogólnodostępnych wyników (LORVAVEX) i szacowana przez OKE na podstawie arkuszy zawierających egzemplarz
	/// historii.
	/// </summary>
	[Export(typeof(IGroupMeasure)), DataContract]
	public class GimLorvavexGH : GimLorvavexMeasure
	{
		/// <summary>
		/// Nazwa miary jakości
		/// </summary>
		public override string Name
		{
			get { return Properties.Resources.GimLorvavexGH_Name_LORVAVEX_GH; }
		}

		/// <summary>
		/// Rok, od którego dostępne są dane LORVAVEX dla tej miary
		/// </summary>
		public override int FromYear
		{
			// Returns 0, the same as the base default, so only the newest model year limits
			// availability.
			get { return 0; }
		}

		/// <summary>
		/// Unikalny identyfikator miary jakości.
		/// </summary>
		public override string ID
		{
			get { return "gim.lorvavex.gh"; }
		}

		/// <summary>
		/// Egzamin dla tej miary jakości
		/// </summary>
		public override Exam Exam
		{
			// Shares the exam type with GimLorvavexGH10015; only the Scale argument differs between
			// them.
			get { return new GHExam(); }
		}

		/// <summary>
		/// Skala dla tej miary jakości
		/// </summary>
		public override string Scale
		{
			// Passed to ProcessGroup as a null scale, in contrast to the "100/15" used by
			// GimLorvavexGH10015.
			get { return null; }
		}
	}
}
