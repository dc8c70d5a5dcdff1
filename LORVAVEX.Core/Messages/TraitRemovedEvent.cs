using System;
using Microsoft.Practices.Prism.Events;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Core.Messages
{
    /// <summary>
    /// Single publish / subscribe event that means 
    /// a trait has been removed.
    /// </summary>
    public class TraitRemovedEvent : CompositePresentationEvent<TraitRemovedMsg>{}

    /// <summary>
    /// info about a trait that has been removed
    /// </summary>
    public class TraitRemovedMsg
    {
        /// <summary>
        /// The trait that was removed, with the Class it was removed from.
        /// </summary>
        public ITrait Trait { get; set; }
        public Class Class { get; set; }
    }
}
