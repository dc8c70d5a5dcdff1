/*
 * Prism event whose empty payload signals only that full screen opened.
 */
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
    public class FullScreenOpenedEvent : CompositePresentationEvent<FullScreenOpenedMsg>
    {
    }

    public class FullScreenOpenedMsg
    {
    }
}
