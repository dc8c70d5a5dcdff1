using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
    /// <summary>
    /// This event is fired when a panel is refreshed with a new student set
    /// </summary>
    public class PanelRefreshedEvent : CompositePresentationEvent<PanelRefreshedEventMsg>
	{
	}

    /// <summary>
    /// Msg empty since the event itself is sufficient
    /// </summary>
    public class PanelRefreshedEventMsg
    {

    }
}
