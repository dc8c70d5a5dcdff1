using System.ComponentModel;

namespace LORVAVEX.Modules.Matura.Traits
{
	/// <summary>
	/// Implicitly numbered 0 to 2 in declaration order; reordering changes each member's value.
	/// </summary>
	public enum CourseDurationEnum
	{
		/// <summary>
		/// Normal education duration - 3 years (Okres nauki w szkole normalna, trzyletnim)
		/// </summary>
		[Description("3 lata")]
		NormalLO,

		/// <summary>
		/// Okres nauki wydłużony o klasę (przygotowawczą)
		/// </summary>
		[Description("4 lata")]
		ExtendedLONormalT,

		[Description("5 lat")]
		ExtendedT
	}
}
