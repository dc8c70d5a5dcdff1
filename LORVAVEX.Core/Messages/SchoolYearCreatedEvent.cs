using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
    /// <summary>
    /// A single subscriber / publisher event
    /// </summary>
    public class SchoolYearCreatedEvent : CompositePresentationEvent<SchoolYearCreatedMsg>
	{
	}

    /// <summary>
    /// A message carrying the newly created school year
    /// </summary>
    public class SchoolYearCreatedMsg
    {
        /// <summary>
        /// Subscribers receive the school year object that was just created.
        /// </summary>
        public Models.SchoolYear SchoolYear { get; set; }
    }
}
