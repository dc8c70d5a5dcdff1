/*
 * Declares Prism aggregator events: one with an empty ShowProjectMsg payload, another carrying
 * DataChangedMsg.
 */
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
    public class ShowProjectTreeEvent:CompositePresentationEvent<ShowProjectMsg>{}

    public class ShowProjectMsg{}

    public class DataChangedEvent : CompositePresentationEvent<DataChangedMsg> { }
}
