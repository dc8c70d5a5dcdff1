/*
 * A Prism aggregator event whose payload names the project that was saved.
 */
using Microsoft.Practices.Prism.Events;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Messages
{
    public class ProjectSavedEvent : CompositePresentationEvent<ProjectSavedMsg>
    {
    }

    public class ProjectSavedMsg
    {
        public Project Project { get; set; }
    }
}
