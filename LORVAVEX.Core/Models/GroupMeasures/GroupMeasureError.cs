/*
 * Holds an error message and, optionally, the student it concerns; both are set in the constructor
 * and fixed afterwards. The nested AbsentTrait subclass adds the ID of a trait that has no value
 * and always passes the shared Description text to the base as its message.
 */
using System;
using System.Xml.Serialization;
using LORVAVEX.Core.Models.Serialization;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Properties;

namespace LORVAVEX.Core.Models.GroupMeasures
{
	#region old stuff (DEPRECATED)

	[Obsolete("Use Issues and issue callbacks instead")]
	public class GroupMeasureError
	{
		/// <summary>
		/// Student defaults to null, so an error need not concern a particular student.
		/// </summary>
		public GroupMeasureError(string error, Student student = null)
		{
			Error = error;
			Student = student;
		}

		//Inspected by serialization utils
		public string Error
		{
			get;
			private set;
		}

		public Student Student
		{
			get;
			private set;
		}

		#region Inner classes

		public class AbsentTrait : GroupMeasureError
		{
			#region constructors
			public AbsentTrait(string id, Student student = null)
				: base(Description, student)
			{
				TraitID = id;
			}
			#endregion

			public string TraitID { get; private set; }

			#region Constants
			/// <summary>
			/// Static readonly, so it is read from the resources once and set before any
			/// AbsentTrait constructor passes it to the base.
			/// </summary>
			public static readonly string Description = Resources.NoValueForTrait;
			#endregion
		}
		#endregion
	}

	#endregion
}
