/*
 * Exception that keeps the student and trait ID it was constructed with, next to the message
 * passed to the base exception.
 */
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Core.Models
{
	public class TraitNotFoundException : LORVAVEXException
	{
		public TraitNotFoundException(string message, Student student, string traitId)
			: base(message)
		{
			Student = student;
			TraitId = traitId;
		}

		public Student Student { get; set; }

		public string TraitId { get; set; }
	}
}
