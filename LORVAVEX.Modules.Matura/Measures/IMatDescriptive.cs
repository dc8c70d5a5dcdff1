namespace LORVAVEX.Modules.Matura.Measures
{

	/// <summary>
	/// Entity can allows system to match information via filtering byy school
	/// </summary>
	public interface IMatDescriptive
	{
		LORVAVEX.Core.Models.SchoolType SchoolType { get; }
		/// <summary>
		/// Starting year, matched together with SchoolType when filtering.
		/// </summary>
		int FromYear { get; }
	}

} // NAMESPACE
