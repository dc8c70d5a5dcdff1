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
	/// matematyki. W tym przypadku LORVAVEX jest w skali 100/15.
	/// </summary>
	[Export(typeof(IGroupMeasure)), DataContract]
	public class GimLorvavexGMP10015 : GimLorvavexMeasure
	{
		/// <summary>
		/// Nazwa miary jakości
		/// </summary>
		public override string Name
		{
			get { return Properties.Resources.GimLorvavexGMP10015_Name_LORVAVEX_GMP_100_15; }
		}

		/// <summary>
		/// Unikalny identyfikator miary jakości
		/// </summary>
		public override string ID
		{
			get { return "gim.lorvavex.gmp.10015"; }
		}

		/// <summary>
		/// Egzamin dla miary jakości
		/// </summary>
		public override Exam Exam
		{
			// Same exam as GimLorvavexGMP; results differ only through the "100/15" scale passed to
			// ProcessGroup.
			get { return new GMExam(); }
		}

		/// <summary>
		/// Skala dla miary jakości
		/// </summary>
		public override string Scale
		{
			// FromYear is not overridden, so availability is bounded only by the newest model
			// year.
			get { return "100/15"; }
		}
	}
}
