using LORVAVEX.Core.Models.GroupMeasures;
using System.Runtime.Serialization;
using System.ComponentModel.Composition;
using LORVAVEX.Core.Models;
using LORVAVEX.Modules.Gimnazjum.Common.Exams;

namespace LORVAVEX.Modules.Gimnazjum.Measures
{
	/// <summary>
	/// Miara jakości pracy szkoły. Jakość pracy szkoły jest szacowana na dwa sposoby: obliczana samodzielnie
	/// na podstawie ogólnodostępnych wyników (LORVAVEX) i szacowana przez OKE na podstawie arkuszy zawierających egzemplarz
	/// historii. W tym przypadku LORVAVEX jest w skali 100/15.
	/// </summary>
	[Export(typeof(IGroupMeasure)), DataContract]
	public class GimLorvavexGH10015 : GimLorvavexMeasure
	{
		/// <summary>
		/// Nazwa miary jakości
		/// </summary>
		public override string Name
		{
			get { return Properties.Resources.GimLorvavexGH10015_Name_LORVAVEX_GH_100_15; }
		}

		/// <summary>
		/// Unikalny identyfikator miary jakości
		/// </summary>
		public override string ID
		{
			get { return "gim.lorvavex.gh.10015"; }
		}

		/// <summary>
		/// Egzamin dla miary jakości
		/// </summary>
		public override Exam Exam
		{
			// Same exam as GimLorvavexGH, so the "100/15" scale is the only input that separates this
			// measure's results.
			get { return new GHExam(); }
		}

		/// <summary>
		/// Skala dla miary jakości
		/// </summary>
		public override string Scale
		{
			// FromYear stays at the base value 0, so no lower year bound applies to this measure.
			get { return "100/15"; }
		}
	}
}
