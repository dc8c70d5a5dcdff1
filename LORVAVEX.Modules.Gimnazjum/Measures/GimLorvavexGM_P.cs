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
	/// GMp.
	/// </summary>
	// ReSharper disable InconsistentNaming
	[Export(typeof(IGroupMeasure)), DataContract]
	public class GimLorvavexGM_P : GimLorvavexMeasure
	{
		/// <summary>
		/// Nazwa miary jakości
		/// </summary>
		public override string Name
		{
			get { return Properties.Resources.GimLorvavexGM_P_Name_LORVAVEX_GM_P_100_15; }
		}

		/// <summary>
		/// Identyfikator miary jakości
		/// </summary>
		public override string ID
		{
			// Grouped under the "gim.lorvavex.gmp" prefix, which is also the complete ID of GimLorvavexGMP,
			// so the suffix alone separates them.
			get { return "gim.lorvavex.gmp.gm-p"; }
		}

		/// <summary>
		/// Egzamin dla tej miary jakości
		/// </summary>
		public override Exam Exam
		{
			// Each read returns a new exam instance, which GetMeasure passes to ProcessGroup
			// alongside Scale.
			get { return new GMPExam(); }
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
			// Years before 2012 fail the lower bound in IsAvailableFor, so the measure is hidden
			// for them.
			get { return 2012; }
		}
	}
}
