/*
 * Prism event signalling that full screen has closed; its message carries no data.
 */
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
	public class FullScreenClosedEvent : CompositePresentationEvent<FullScreenClosedMsg> {}

	public class FullScreenClosedMsg
	{

	}
}
