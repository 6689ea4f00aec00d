/*
 * Direction of an audio device: capturing, playing, or both.
 */
namespace MixerControl
{
	public enum DeviceType
	{
        Capture,
		Playback,
		CaptureAndPlayback
	}
}
