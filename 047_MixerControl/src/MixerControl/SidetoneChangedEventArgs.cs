/*
 * Carries sidetone state to SidetoneChanged handlers: support flag, volume and mute flag, as
 * public fields filled by the constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace MixerControl
{
	public class SidetoneChangedEventArgs : EventArgs
	{
		public SidetoneChangedEventArgs([MarshalAs(UnmanagedType.U1)] bool isSidetoneSupported, float volume, [MarshalAs(UnmanagedType.U1)] bool isMuted)
		{
			this.IsSidetoneSupported = isSidetoneSupported;
			this.Volume = volume;
			this.IsMuted = isMuted;
		}

		public bool IsSidetoneSupported;

		public float Volume;

		public bool IsMuted;
	}
}
