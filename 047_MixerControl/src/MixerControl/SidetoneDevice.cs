/*
 * Boxed sidetone mute and volume; ResetSidetone skips any field left null.
 */
using System;
namespace MixerControl
{
	public class SidetoneDevice
	{
		public ValueType IsMuted = false;
		public ValueType Volume = 0f;
	}
}
