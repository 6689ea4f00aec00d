/*
 * Gives CTimeline an ITimelineOwner whose microphone and VoIP recording calls do nothing.
 */
using NTimeline;
using NCommon;

namespace TimelineStubs
{
	class NullTimelineOwner : ITimelineOwner
	{
		void ITimelineOwner.StartMicRecord()
		{
		}
		void ITimelineOwner.StopMicRecord()
		{
		}
	
		void ITimelineOwner.StartVoipRecord()
		{
		}
		void ITimelineOwner.StopVoipRecord()
		{
		}

    }
}
