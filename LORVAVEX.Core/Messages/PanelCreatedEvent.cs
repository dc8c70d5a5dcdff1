using System;
using Microsoft.Practices.Prism.Events;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Core.Messages
{
    /// <summary>
    /// Single publish / subscribe event that means a new panel should be created
    /// </summary>
    public class PanelCreatedEvent : CompositePresentationEvent<PanelCreatedMsg>{}

    /// <summary>
    /// info about a panelgroup that needs to be created
    /// </summary>
    public class PanelCreatedMsg
    {
        /// <summary>
        /// The group that the new panel belongs to, alongside the panel itself.
        /// </summary>
        public PanelModelGroup Group { get; set; }
        public PanelModel Panel { get; set; }
    }
}
