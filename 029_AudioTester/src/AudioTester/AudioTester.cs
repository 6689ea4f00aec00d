/*
 * Declares the callback signatures Tester uses for its buffer, playback, recording and audio-level
 * events, with the buffer byte counts and level passed as arguments.
 */
namespace AudioTester
{
	public delegate void AddDataToBufferEventHandler(int bytesRead, double portionRead);

	public delegate void PlaybackStartEventHandler();

	public delegate void PlaybackStopEventHandler();

	public delegate void RecordingAudioLevelHandler(float decibels);

	public delegate void RecordingStartEventHandler();

	public delegate void RecordingStopEventHandler();

	public delegate void RemoveDataFromBufferEventHandler(int bytesTaken, int bytesRemaining);
}
