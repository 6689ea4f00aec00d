// Stand-in for Managed DirectX DirectSound (Microsoft.DirectX.DirectSound): only the members the player parts call.
// A device is a playback device of the sound device stand-in (stubs/SoundDevices); a secondary buffer is a ring of
// PCM that plays, looping, to that device's WAV at the pace a device plays, and signals its notification positions.
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using WIN32API.CORE.WinMM;

namespace Microsoft.DirectX.DirectSound
{
	public enum WaveFormatTag : short { Pcm = 1 }
	public enum CooperativeLevel { Normal = 1, Priority = 2, WritePrimary = 3 }
	[Flags] public enum BufferPlayFlags { Default = 0, Looping = 1 }
	[Flags] public enum LockFlag { None = 0, FromWriteCursor = 1, EntireBuffer = 2 }

	public struct WaveFormat
	{
		public WaveFormatTag FormatTag;
		public short Channels;
		public int SamplesPerSecond;
		public int AverageBytesPerSecond;
		public short BlockAlign;
		public short BitsPerSample;
	}

	public struct BufferPositionNotify
	{
		public int Offset;
		public IntPtr EventNotifyHandle;
	}

	public class DeviceInformation
	{
		public Guid DriverGuid;
		public string Description;
	}

	/// <summary>The playback devices of the sound device stand-in, the default one first.</summary>
	public class DevicesCollection : IEnumerable
	{
		private readonly ArrayList devices = new ArrayList();

		public DevicesCollection()
		{
			foreach (SoundDevice device in SoundDevices.List())
			{
				if (!device.IsCapture)
				{
					DeviceInformation information = new DeviceInformation();
					information.DriverGuid = DriverGuid(device.Name);
					information.Description = device.Name;
					devices.Add(information);
				}
			}
		}

		public int Count
		{
			get { return devices.Count; }
		}

		public DeviceInformation this[int index]
		{
			get { return (DeviceInformation)devices[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return devices.GetEnumerator();
		}

		internal static Guid DriverGuid(string name)
		{
			using (MD5 md5 = MD5.Create())
			{
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
			}
		}
	}

	public class Device : IDisposable
	{
		internal string Name;

		public Device(Guid driverGuid)
		{
			foreach (DeviceInformation information in new DevicesCollection())
			{
				if (information.DriverGuid == driverGuid)
				{
					Name = information.Description;
				}
			}
			if (Name == null)
			{
				throw new ArgumentException("No sound device " + driverGuid);
			}
		}

		public void SetCooperativeLevel(Control owner, CooperativeLevel level)
		{
		}

		public void Dispose()
		{
		}
	}

	public class BufferDescription : IDisposable
	{
		public WaveFormat Format;
		public int BufferBytes;
		public bool ControlVolume;
		public bool GlobalFocus;
		public bool ControlPositionNotify;

		public BufferDescription(WaveFormat format)
		{
			Format = format;
		}

		public void Dispose()
		{
		}
	}

	public class SecondaryBuffer : IDisposable
	{
		/// <summary>Hundredths of a decibel, 0 (full) down to -10000 (silent).</summary>
		public int Volume;
		private readonly byte[] ring;
		private readonly WaveFormat format;
		private readonly string deviceName;
		private Thread player;
		private volatile bool playing;
		internal BufferPositionNotify[] Notifications = new BufferPositionNotify[0];

		public SecondaryBuffer(BufferDescription description, Device device)
		{
			ring = new byte[description.BufferBytes];
			format = description.Format;
			deviceName = device.Name;
		}

		public void Write(int offset, byte[] data, LockFlag flags)
		{
			lock (ring)
			{
				for (int index = 0; index < data.Length; index++)
				{
					ring[(offset + index) % ring.Length] = data[index];
				}
			}
		}

		public void Play(int priority, BufferPlayFlags flags)
		{
			if (playing)
			{
				return;
			}
			playing = true;
			player = new Thread(delegate() { PlayRing((flags & BufferPlayFlags.Looping) != 0); });
			player.IsBackground = true;
			player.Start();
		}

		public void Stop()
		{
			playing = false;
			if (player != null && player != Thread.CurrentThread)
			{
				player.Join();
			}
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>Plays the ring from its start in steps of a notification (or a tenth of a second) and signals the
		/// notifications that the play cursor passes.</summary>
		private void PlayRing(bool looping)
		{
			int step = Math.Max(format.BlockAlign, format.AverageBytesPerSecond / 10);
			foreach (BufferPositionNotify notify in Notifications)
			{
				if (notify.Offset > 0)
				{
					step = Math.Min(step, notify.Offset + 1);
				}
			}
			double gain = Math.Pow(10, Volume / 2000.0);
			using (WaveWriter output = SoundDevices.OpenPlayback(deviceName, format.SamplesPerSecond, format.Channels, format.BitsPerSample))
			{
				int cursor = 0;
				byte[] block = new byte[step];
				while (playing && ring.Length > 0)
				{
					int count = Math.Min(step, ring.Length - cursor);
					lock (ring)
					{
						Array.Copy(ring, cursor, block, 0, count);
					}
					if (format.BitsPerSample == 16 && gain < 1)
					{
						for (int index = 0; index + 1 < count; index += 2)
						{
							short sample = (short)(BitConverter.ToInt16(block, index) * gain);
							block[index] = (byte)sample;
							block[index + 1] = (byte)(sample >> 8);
						}
					}
					output.Write(block, 0, count);
					foreach (BufferPositionNotify notify in Notifications)
					{
						if (notify.Offset >= cursor && notify.Offset < cursor + count)
						{
							EventWaitHandle signal = new EventWaitHandle(false, EventResetMode.AutoReset);
							signal.SafeWaitHandle = new SafeWaitHandle(notify.EventNotifyHandle, false);
							signal.Set();
						}
					}
					cursor += count;
					if (cursor >= ring.Length)
					{
						if (!looping)
						{
							break;
						}
						cursor = 0;
					}
				}
			}
			playing = false;
		}
	}

	public class Notify : IDisposable
	{
		private readonly SecondaryBuffer buffer;

		public Notify(SecondaryBuffer buffer)
		{
			this.buffer = buffer;
		}

		public void SetNotificationPositions(BufferPositionNotify[] positions, int count)
		{
			buffer.Notifications = new BufferPositionNotify[count];
			Array.Copy(positions, buffer.Notifications, count);
		}

		public void Dispose()
		{
		}
	}
}
