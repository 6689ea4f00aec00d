namespace MixerControl
{
	public enum StudyAudioDevice
	{
        Playback,
		Microphone,
        LineIn,
		Loopback
	}
}
