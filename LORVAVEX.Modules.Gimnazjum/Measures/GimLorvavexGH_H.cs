using LORVAVEX.Core.Models.GroupMeasures;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models;
using LORVAVEX.Modules.Gimnazjum.Common.Exams;

namespace LORVAVEX.Modules.Gimnazjum.Measures
{
	/// <summary>
	/// Szczególny rodzaj miary jakości pracy szkoły. Dotyczy pracy szkoły w skali historycznej. Jakość pracy szkoły jest
	/// szacowana na dwa sposoby: obliczana samodzielnie na podstawie ogólnodostępnych wyników (LORVAVEX) i szacowana przez OKE
	/// na podstawie arkuszy zawierających egzemplarz GHh.
	/// </summary>
	// ReSharper disable InconsistentNaming
	[Export(typeof(IGroupMeasure)), DataContract]
	public class GimLorvavexGH_H : GimLorvavexMeasure
	{
		/// <summary>
		/// Nazwa miary jakości
		/// </summary>
		public override string Name
		{
			get { return Properties.Resources.GimLorvavexGH_H_Name_LORVAVEX_GH_H_100_15; }
		}

		/// <summary>
		/// Unikalny identyfikator miary jakości.
		/// </summary>
		public override string ID
		{
			// Differs from the GHp measure only in the last segment, so both must keep their
			// suffixes distinct for the IDs to stay unique.
			get { return "gim.lorvavex.gh.gh-h"; }
		}

		/// <summary>
		/// Egzamin dla tej miary jakości
		/// </summary>
		public override Exam Exam
		{
			// A fresh exam object is created on each read and passed straight to the processor
			// together with Scale.
			get { return new GHHExam(); }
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
			// With IsAvailableFor, any year below 2012 reports the measure as unavailable,
			// whatever models exist for it.
			get { return 2012; }
		}
	}
}
