// Stand-in for the native audio engine behind 001's CAudioInterface (the C++ engine its NativeMethods reach): an engine
// is a block of native memory with its settings kept beside it. Recording reads a device of the sound device stand-in
// (stubs/SoundDevices) at the pace a device records and hands the samples, as 16-bit stereo, to the external receiver:
// mode 2 is the capture stream (a capture device), mode 1 the playback stream (a playback device's loopback). The
// engine's network audio (codecs, jitter buffers, voice activity, echo cancelling) is not rebuilt: its settings are kept.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using EvbeVel;
using WIN32API.CORE.WinMM;

namespace EngineCore
{
	public struct AudioEngine
	{
	}
}

namespace NativeHandles
{
	public struct OwnerHandle
	{
	}

	public struct EngineContext
	{
	}
}

public static unsafe class NativeMethods
{
	private static readonly Hashtable engines = Hashtable.Synchronized(new Hashtable());

	private class Engine
	{
		public readonly Hashtable Settings = Hashtable.Synchronized(new Hashtable());
		public readonly Thread[] Recorders = new Thread[3];
		public readonly bool[] Recording = new bool[3];
	}

	public static void* Allocate(uint size)
	{
		return (void*)Marshal.AllocHGlobal((int)size);
	}

	public static void Free(void* memory)
	{
		Marshal.FreeHGlobal((IntPtr)memory);
	}

	public static EngineCore.AudioEngine* ConstructEngine(EngineCore.AudioEngine* memory, NativeHandles.EngineContext* owner)
	{
		engines[(IntPtr)memory] = new Engine();
		return memory;
	}

	public static void DestroyEngine(EngineCore.AudioEngine* engine)
	{
		StopRecord(engine, 1);
		StopRecord(engine, 2);
		engines.Remove((IntPtr)engine);
	}

	public static void AttachHandle(void* handle, void* target)
	{
	}

	public static void ReleaseHandle(void* handle)
	{
	}

	/// <summary>Records the device (the default capture device when none is named) to the receiver until StopRecord.</summary>
	public static void StartRecord(EngineCore.AudioEngine* engine, int mode, string device, bool isInput, IExternalAudioReceiver receiver)
	{
		Engine state = Of(engine);
		StopRecord(engine, mode);
		if (string.IsNullOrEmpty(device))
		{
			device = SoundDevices.List().Find(d => d.IsCapture == (mode == 2) && d.IsDefault).Name;
		}
		WaveReader input = SoundDevices.OpenCapture(device);
		state.Recording[mode] = true;
		state.Recorders[mode] = new Thread(delegate() { Record(state, mode, input, receiver); });
		state.Recorders[mode].IsBackground = true;
		state.Recorders[mode].Start();
	}

	public static void StopRecord(EngineCore.AudioEngine* engine, int mode)
	{
		Engine state = Of(engine);
		if (mode < 0 || mode >= state.Recorders.Length || state.Recorders[mode] == null)
		{
			return;
		}
		state.Recording[mode] = false;
		if (state.Recorders[mode] != Thread.CurrentThread)
		{
			state.Recorders[mode].Join();
		}
		state.Recorders[mode] = null;
	}

	public static void RouteRecordToPlayback(EngineCore.AudioEngine* engine, bool enable)
	{
		Of(engine).Settings["RouteRecordToPlayback"] = enable;
	}

	public static void SetDelaySimulation(EngineCore.AudioEngine* engine, int delay, int jitter, float ploss)
	{
		Of(engine).Settings["DelaySimulation"] = new object[] { delay, jitter, ploss };
	}

	public static void SetPlayOwnNetworkData(EngineCore.AudioEngine* engine, bool enable)
	{
		Of(engine).Settings["PlayOwnNetworkData"] = enable;
	}

	public static void SetOutputGain(EngineCore.AudioEngine* engine, float gain)
	{
		Of(engine).Settings["OutputGain"] = gain;
	}

	public static void SetVUInterval(EngineCore.AudioEngine* engine, int interval)
	{
		Of(engine).Settings["VUInterval"] = interval;
	}

	public static void SetJitterBufferLength(EngineCore.AudioEngine* engine, int length)
	{
		Of(engine).Settings["JitterBufferLength"] = length;
	}

	public static void SetEchoCancellationLevel(EngineCore.AudioEngine* engine, int level)
	{
		Of(engine).Settings["EchoCancellationLevel"] = level;
	}

	/// <summary>A setting of the stream to an address (mute, port, codec, packet size, voice activity, ...).</summary>
	public static int SetStreamSetting(EngineCore.AudioEngine* engine, string address, string name, object value)
	{
		Of(engine).Settings[address + "/" + name] = value;
		return 0;
	}

	public static object GetStreamSetting(EngineCore.AudioEngine* engine, string address, string name)
	{
		return Of(engine).Settings[address + "/" + name];
	}

	private static Engine Of(EngineCore.AudioEngine* engine)
	{
		Engine state = (Engine)engines[(IntPtr)engine];
		if (state == null)
		{
			throw new ObjectDisposedException("AudioEngine");
		}
		return state;
	}

	private static void Record(Engine state, int mode, WaveReader input, IExternalAudioReceiver receiver)
	{
		using (input)
		{
			if (mode == 2)
			{
				receiver.OnBeginAudioCaptureStream(input.SampleRate);
			}
			else
			{
				receiver.OnBeginAudioPlaybackStream(input.SampleRate);
			}
			int frame = input.Channels * input.BitsPerSample / 8;
			byte[] block = new byte[Math.Max(frame, input.BytesPerSecond / 20 / frame * frame)];
			while (state.Recording[mode])
			{
				int read = input.Read(block, 0, block.Length);
				if (read <= 0)
				{
					break;
				}
				byte[] stereo = new byte[read / frame * 4];
				for (int index = 0; index < read / frame; index++)
				{
					for (int channel = 0; channel < 2; channel++)
					{
						int offset = index * frame + Math.Min(channel, input.Channels - 1) * input.BitsPerSample / 8;
						short sample = input.BitsPerSample == 8 ? (short)((block[offset] - 128) << 8) : BitConverter.ToInt16(block, offset);
						stereo[index * 4 + channel * 2] = (byte)sample;
						stereo[index * 4 + channel * 2 + 1] = (byte)(sample >> 8);
					}
				}
				fixed (byte* data = stereo)
				{
					if (mode == 2)
					{
						receiver.OnAudioCaptureStreamData((sbyte*)data, (uint)stereo.Length);
					}
					else
					{
						receiver.OnAudioPlaybackStreamData((sbyte*)data, (uint)stereo.Length);
					}
				}
			}
			if (mode == 2)
			{
				receiver.OnEndAudioCaptureStream();
			}
			else
			{
				receiver.OnEndAudioPlaybackStream();
			}
		}
	}
}
