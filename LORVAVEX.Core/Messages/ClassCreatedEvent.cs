/*
 * Prism event whose message payload hands a newly created Class to its subscribers.
 */
using Microsoft.Practices.Prism.Events;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Messages
{
	public class ClassCreatedEvent : CompositePresentationEvent<ClassCreatedMsg> {}

	public class ClassCreatedMsg
	{
		public Class Class { get; set; }
	}
}
