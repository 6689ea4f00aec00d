/*
 * Base class whose virtual device-event callback does nothing until overridden.
 */
using MixerStorage;

namespace MixerControl
{
	public class IAudioDeviceEventInterface
	{
		public unsafe virtual void OnAudioDeviceEvent(char* pwstrDeviceId, AudioDeviceEventType eventType)
		{
		}
	}
}
