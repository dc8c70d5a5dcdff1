/*
 * Prism event whose RemovedClassMsg payload carries the removed Class to subscribers.
 */
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
    public class ClassRemovedEvent : CompositePresentationEvent<RemovedClassMsg>
    {
    }

    public class RemovedClassMsg
    {
        public Class Class { get; set; }
    }
}
