/*
 * Declares Prism composite events that announce a project was created or opened, each carrying the
 * affected project in its message.
 */
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
    public class ProjectCreatedEvent : CompositePresentationEvent<ProjectCreatedMsg> { }

    public class ProjectCreatedMsg
    {
        public Models.Project Project { get; set; }
    }

    public class ProjectOpenedEvent : CompositePresentationEvent<ProjectOpenedMsg> { }

    public class ProjectOpenedMsg
    {
        public Models.Project Project { get; set; }
    }
}
