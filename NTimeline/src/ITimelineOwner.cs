namespace NTimeline
{
	/// <summary>
	/// The player that owns a timeline: it starts and stops the recordings that the timeline
	/// receives as stream data.
	/// </summary>
	public interface ITimelineOwner
	{
		void StartMicRecord();
		void StopMicRecord();
		void StartVoipRecord();
		void StopVoipRecord();
	}
}
