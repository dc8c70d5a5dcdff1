using System.Runtime.Serialization;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Core.Models;
using System.ComponentModel.Composition;
using LORVAVEX.Modules.Gimnazjum.Common.Exams;

namespace LORVAVEX.Modules.Gimnazjum.Measures
{
	/// <summary>
	/// Miara jakości pracy szkoły. Jakość pracy szkoły jest szacowana na dwa sposoby: obliczana samodzielnie
	/// na podstawie ogólnodostępnych wyników (LORVAVEX) i szacowana przez OKE na podstawie arkuszy zawierających egzemplarz
	/// matematyki.
	/// </summary>
	[Export(typeof(IGroupMeasure)), DataContract]
	public class GimLorvavexGMP : GimLorvavexMeasure
	{
		/// <summary>
		/// Nazwa miary jakości
		/// </summary>
		public override string Name
		{
			get { return Properties.Resources.GimLorvavexGMP_Name_LORVAVEX_GMP; }
		}

		/// <summary>
		/// Unikalny identyfikator miary jakości
		/// </summary>
		public override string ID
		{
			get { return "gim.lorvavex.gmp"; }
		}

		/// <summary>
		/// Egzamin dla miary jakości
		/// </summary>
		public override Exam Exam
		{
			// Same exam as GimLorvavexGMP10015; the two measures differ only in the Scale value sent to
			// the processor.
			get { return new GMExam(); }
		}

		/// <summary>
		/// Skala dla miary jakości
		/// </summary>
		public override string Scale
		{
			// Null is handed to ProcessGroup unchanged as the scale. FromYear is not overridden,
			// so the base value 0 lets every year up to the newest model year pass.
			get { return null; }
		}
	}
}
