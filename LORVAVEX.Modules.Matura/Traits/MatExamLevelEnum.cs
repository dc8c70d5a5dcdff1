/*
 * Lists matura exam levels, each value carrying a Polish display label through
 * DescriptionAttribute.
 */
using System.ComponentModel;

namespace LORVAVEX.Modules.Matura.Traits
{
	/// <summary>
	/// Poziom podstawowy lub rozszerzony
	/// </summary>
	public enum MatExamLevelEnum
	{
		[Description("Poziom podstawowy")]
		Basic,

		[Description("Poziom podstawowy i rozszerzony")]
		Expanded,

		/// <summary>
		/// Used when the exam level cannot be determined.
		/// </summary>
		[Description("Nie można określić")]
		NotSpecified
	}
}
