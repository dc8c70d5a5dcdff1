using LORVAVEX.Core.Models.GroupMeasures;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models;
using LORVAVEX.Modules.Gimnazjum.Common.Exams;

namespace LORVAVEX.Modules.Gimnazjum.Measures
{
	/// <summary>
	/// Miara jakości pracy szkoły. Jakość pracy szkoły jest szacowana na dwa sposoby: obliczana samodzielnie
	/// na podstawie ogólnodostępnych wyników (LORVAVEX) i szacowana przez OKE na podstawie arkuszy zawierających egzemplarz
	/// GMm.
	/// </summary>
	// ReSharper disable InconsistentNaming
	[Export(typeof(IGroupMeasure)), DataContract]
	public class GimLorvavexGM_M : GimLorvavexMeasure
	{
		/// <summary>
		/// Nazwa miary jakości
		/// </summary>
		public override string Name
		{
			get { return Properties.Resources.GimLorvavexGM_M_Name_LORVAVEX_GM_M_100_15; }
		}

		/// <summary>
		/// Unikalny identyfikator miary jakości
		/// </summary>
		public override string ID
		{
			// Shares the "gim.lorvavex.gmp" prefix with GimLorvavexGMP and the GMp measure, so only the
			// final segment keeps it unique.
			get { return "gim.lorvavex.gmp.gm-m"; }
		}

		/// <summary>
		/// Egzamin dla tej miary jakości
		/// </summary>
		public override Exam Exam
		{
			// A new exam object per read; it goes to ProcessGroup together with the "100/15"
			// scale.
			get { return new GMMExam(); }
		}

		/// <summary>
		/// Skala dla tej miary jakości
		/// </summary>
		public override string Scale
		{
			get { return "100/15"; }
		}

		/// <summary>
		/// Rok, od którego dostępne są dane LORVAVEX dla tej miary
		/// </summary>
		public override int FromYear
		{
			// IsAvailableFor treats every year before 2012 as unavailable for this measure.
			get { return 2012; }
		}
	}
}
