/*
 * Declares a Prism event whose message payload carries no data.
 */
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
	public class ShowAnalysisEvent : CompositePresentationEvent<ShowAnalysisOpeningMsg>
	{}

	public class ShowAnalysisOpeningMsg
	{
	}
}
