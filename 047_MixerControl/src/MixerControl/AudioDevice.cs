/*
 * Describes one system audio device by name, line, direction, default flag and hardware id.
 * Identity rests on FullName alone, which Equals, GetHashCode and ToString all use.
 */
using System;
using System.Runtime.InteropServices;

namespace MixerControl
{
	public class AudioDevice
	{
		public string FullName;
		public string DeviceName;
		public string LineName;
		public DeviceType Type;
		public bool IsDefault;
		public string HardwareId;
		
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object obj)
		{
			bool result;
			if (obj == null)
			{
				result = false;
			}
			else
			{
				AudioDevice other = obj as AudioDevice;
				// Two devices with the same FullName are equal whatever their other fields hold,
				// and two with a null FullName are also equal, with matching hash 0.
				result = other != null && string.Equals(this.FullName, other.FullName);
            }
			return result;
		}

		public override int GetHashCode()
		{
			int result;
			if (this.FullName == null)
			{
				result = 0;
			}
			else
			{
				result = this.FullName.GetHashCode();
			}
			return result;
		}

		public override string ToString()
		{
			string result;
			if (this.FullName == null)
			{
				result = "";
			}
			else
			{
				result = this.FullName;
			}
			return result;
		}
	}
}
