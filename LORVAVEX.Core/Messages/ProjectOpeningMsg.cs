/*
 * Prism event and its empty payload, published to announce that a project is opening.
 */
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages {
	public class ProjectOpeningEvent : CompositePresentationEvent<ProjectOpeningMsg> {
	}
	
	public class ProjectOpeningMsg {
	}
}
