namespace MixerControl
{
	public enum StudyAudioDevice
	{
        Playback,
		Microphone,
        LineIn,
		Loopback,
		// The same roles under the names the SoundDeviceManager's views and the multimedia client use.
		PLAYBACKMASTER = Playback,
		RECORDINGMASTER = Microphone,
		LINEIN = LineIn,
		LOOPBACK = Loopback,
		Speech = Playback,
		VoiceChat = Microphone,
		GeneralAudio = LineIn,
		GeneralAudio2 = Loopback,
		Capture = Microphone,
		PlaybackLoopback = Loopback
	}
}
