/*
 * Prism event whose payload carries the removed School, so that subscribers can react to the
 * removal.
 */
using Microsoft.Practices.Prism.Events;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Messages {
	public class SchoolRemovedEvent : CompositePresentationEvent<RemovedSchoolMsg> {
		
	}

	public class RemovedSchoolMsg {
		public School  School { get; set; }
	}
}
