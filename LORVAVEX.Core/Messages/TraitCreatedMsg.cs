/*
 * Carries a newly created static trait and its class to subscribers through a Prism composite
 * presentation event.
 */
using Microsoft.Practices.Prism.Events;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Core.Messages
{
    public class TraitCreatedMsg
    {
        public IStaticTrait Trait { get; set; }
        public Class Class { get; set; }
    }

    public class TraitCreatedEvent : CompositePresentationEvent<TraitCreatedMsg>
    {
    }
}
