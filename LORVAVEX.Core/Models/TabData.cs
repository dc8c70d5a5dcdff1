using System;

namespace LORVAVEX.Core.Models {

	/// <summary>
	/// A class representing data associated with an active tab in the tab control. Contains the full type name of the associated tab, and the unique tab guid (which corresponds with the tab of origin).
	/// </summary>
	public class TabData {
		/// <summary>
		/// Stored as a string, so the type must be resolved by name.
		/// </summary>
		public string FullTypeName { get; set; }
		public Guid Guid { get; set; }
	}
}
