using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Modules.Gimnazjum.Common.Exams;

namespace LORVAVEX.Modules.Gimnazjum.Measures
{
	/// <summary>
	/// Miara jakości pracy szkoły. Jakość pracy szkoły jest szacowana na dwa sposoby: obliczana samodzielnie
	/// na podstawie ogólnodostępnych wyników (LORVAVEX) i szacowana przez OKE na podstawie arkuszy zawierających egzemplarz
	/// GHp.
	/// </summary>
	// ReSharper disable InconsistentNaming
	[DataContract, Export(typeof(IGroupMeasure))]
	public class GimLorvavexGH_P : GimLorvavexMeasure
	{
		/// <summary>
		/// Nazwa miary jakości
		/// </summary>
		public override string Name
		{
			get { return Properties.Resources.GimLorvavexGH_P_Name_LORVAVEX_GH_P_100_15; }
		}

		/// <summary>
		/// Unikalny identyfikator miary jakości
		/// </summary>
		public override string ID
		{
			// Measures sharing the "gim.lorvavex.gh" prefix are told apart only by the suffix after it,
			// so the whole string has to stay distinct from the other exported measures.
			get { return "gim.lorvavex.gh.gh-p"; }
		}

		/// <summary>
		/// Egzamin dla tej miary jakości
		/// </summary>
		public override Exam Exam
		{
			// A new exam object is built on every read, so each GetMeasure call hands the
			// processor its own instance.
			get { return new GHPExam(); }
		}

		/// <summary>
		/// Skala dla tej miary jakości
		/// </summary>
		public override string Scale
		{
			get { return "100/15"; }
		}

		/// <summary>
		/// Rok, od którego dostępne są wyniki LORVAVEX dla tej miary
		/// </summary>
		public override int FromYear
		{
			// IsAvailableFor rejects years before 2012 and also years after the newest model year.
			get { return 2012; }
		}
	}
}
