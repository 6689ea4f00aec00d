/*
 * Names the role whose volume changed and its new volume, for VolumeChanged handlers.
 */
using System;

namespace MixerControl
{
	public class VolumeChangedEventArgs : EventArgs
	{
		public VolumeChangedEventArgs(StudyAudioDevice device, float volume)
		{
			this.Device = device;
			this.Volume = volume;
		}

		public StudyAudioDevice Device;

		public float Volume;
	}
}
