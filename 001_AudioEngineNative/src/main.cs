/*
 * Wraps a natively allocated audio engine in a managed class, and adds plain data classes for
 * debug snapshots of jitter and playback buffers. CAudioInterface creates the engine lazily in
 * LoadEngine from its owner pointer and keeps it in a private field. Each setter and debug method
 * reads that field once and passes its arguments to NativeMethods only when the field is non-null.
 * Calls made before an engine exists are ignored or return AUDIOERR_INVALID_STATE. Small handle
 * structs pass release and attach calls to the same native layer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;
using EvbeVel;

namespace AudioEngineNative
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[MiscellaneousBits(64)]
	[NativeCppClass]
	[DebugInfoInPDB]
	internal struct AudioEngineHandle
	{
		[SpecialName]
		public unsafe static void Attach(AudioEngineHandle* p, AudioEngineHandle* t)
		{
			NativeMethods.AttachHandle(p, t);
		}

		[SpecialName]
		public unsafe static void Release(AudioEngineHandle* p)
		{
			NativeMethods.ReleaseHandle(p);
		}
	}
}

public class D_JitterBufferItemCLR
{
	public int timestamp;
}

public class D_JitterBufferStatusCLR
{
	public float timestamp;
	public float lastExternalEventTime;
	public float nextExternalEventTime;
}

public class D_PlaybackBufferItemCLR
{
	public int timestamp;
	public int ms;
	public int consumed;
	public int bytes;
}

public class D_PlaybackBufferStatusCLR
{
	public float timestamp;
}

public class JitterBufferSnapshot
{
	public int id;
	public D_JitterBufferStatusCLR status;
	public List<D_JitterBufferItemCLR> items;
}

public class PlaybackBufferSnapshot
{
	public int id;
	public D_PlaybackBufferStatusCLR status;
	public List<D_PlaybackBufferItemCLR> items;
}

/// <summary>
/// Groups one list of jitter-buffer snapshots and one of playback-buffer snapshots, each carrying
/// an id, a status and its items.
/// </summary>
public class DebugStream
{
	public List<JitterBufferSnapshot> jitter;
	public List<PlaybackBufferSnapshot> playback;
}

public unsafe partial class CAudioInterface
{
	protected unsafe NativeHandles.OwnerHandle* owner;
	protected unsafe MixerNative.MixerHandle.PlayerHandle* player;
	/// <summary>
	/// Null until LoadEngine stores a constructed engine; each method copies it to a local before
	/// testing it.
	/// </summary>
	private unsafe EngineCore.AudioEngine* engine;

	/// <summary>
	/// Allocates 352 bytes natively and constructs the engine in place, passing the owner pointer
	/// as the engine context. A second call does nothing once the field is set, so it never
	/// allocates twice.
	/// </summary>
	public unsafe int LoadEngine()
	{
	    if (this.engine == null)
	    {
	        EngineCore.AudioEngine* memory = (EngineCore.AudioEngine*)NativeMethods.Allocate(352u);
	        EngineCore.AudioEngine* created = null;
	        bool constructed = false;
	        try
	        {
	            if (memory != null)
	            {
	                created = NativeMethods.ConstructEngine(memory, (NativeHandles.EngineContext*)owner);
	            }
	            constructed = true;
	        }
	        finally
	        {
	            // constructed is false here only when ConstructEngine throws; the raw block is
	            // freed and the exception keeps propagating.
	            if (!constructed)
	            {
	                NativeMethods.Free((void*)memory);
	            }
	        }
	        // If Allocate returned null, created stays null and the field stays null, yet 0 is
	        // still returned. Later setters then report AUDIOERR_INVALID_STATE.
	        this.engine = created;
	    }
	    return 0;
	}

	public unsafe void StopRecord(uint a_ulRecordMode)
	{
	    // Void methods give no signal when no engine is loaded; the call simply has no effect.
	    var audioEngine = this.engine;
	    if (audioEngine != null)
	    {
	        NativeMethods.StopRecord(audioEngine, (int)a_ulRecordMode);
	    }
	}

	public unsafe void DEBUG_RouteRecordToPlayback([MarshalAs(UnmanagedType.U1)] bool enable)
	{
	    var audioEngine = this.engine;
	    if (audioEngine != null)
	    {
	        NativeMethods.RouteRecordToPlayback(audioEngine, enable);
	    }
	}

	public unsafe void DEBUG_SetDelaySimulation(int delay, int jitter, float ploss)
	{
	    var audioEngine = this.engine;
	    if (audioEngine != null)
	    {
	        NativeMethods.SetDelaySimulation(audioEngine, delay, jitter, ploss);
	    }
	}

	public unsafe void DEBUG_SetPlayOwnNetworkData([MarshalAs(UnmanagedType.U1)] bool enable)
	{
	    var audioEngine = this.engine;
	    if (audioEngine != null)
	    {
	        NativeMethods.SetPlayOwnNetworkData(audioEngine, enable);
	    }
	}

	public unsafe int SetOutputGain(double a_pdGain)
	{
	    var audioEngine = this.engine;
	    if (audioEngine == null)
	    {
	        return (int)SYNEVEL_AUDIO_ERROR.AUDIOERR_INVALID_STATE;
	    }
	    // The double is narrowed to float, so precision beyond about seven significant digits is
	    // lost.
	    NativeMethods.SetOutputGain(audioEngine, (float)a_pdGain);
	    return 0;
	}

	public unsafe int SetVUInterval(uint a_ulVUInterval)
	{
	    var audioEngine = this.engine;
	    if (audioEngine == null)
	    {
	        return (int)SYNEVEL_AUDIO_ERROR.AUDIOERR_INVALID_STATE;
	    }
	    // In the default unchecked context, values above int.MaxValue wrap to negative, for
	    // example 4294967295u becomes -1.
	    NativeMethods.SetVUInterval(audioEngine, (int)a_ulVUInterval);
	    return 0;
	}

	public unsafe int SetJitterBufferLength(uint a_ulJitterBufferLengthMsec)
	{
	    var audioEngine = this.engine;
	    if (audioEngine == null)
	    {
	        return (int)SYNEVEL_AUDIO_ERROR.AUDIOERR_INVALID_STATE;
	    }
	    NativeMethods.SetJitterBufferLength(audioEngine, (int)a_ulJitterBufferLengthMsec);
	    return 0;
	}

	public unsafe int SetEchoCancellationLevel(int level)
	{
	    var audioEngine = this.engine;
	    if (audioEngine == null)
	    {
	        return (int)SYNEVEL_AUDIO_ERROR.AUDIOERR_INVALID_STATE;
	    }
	    NativeMethods.SetEchoCancellationLevel(audioEngine, level);
	    return 0;
	}

	public void Dispose()
	{
	    GC.SuppressFinalize(this);
	    Finalize();
	}
}

namespace NativeHandles
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(65)]
	internal struct EngineHandleWrapper
	{
		[SpecialName]
		public unsafe static void Release(EngineHandleWrapper* p)
		{
			// Reinterprets the 8-byte wrapper pointer as the 4-byte AudioEngineHandle, so the
			// wrapper's leading bytes must match that handle's layout.
			NativeMethods.ReleaseHandle((AudioEngineNative.AudioEngineHandle*)p);
		}
	}
}

namespace MixerNative
{
	[MiscellaneousBits(64)]
	[NativeCppClass]
	[DebugInfoInPDB]
	public partial struct MixerHandle
	{
		[SpecialName]
		public unsafe static void Join(MixerHandle* p, MixerHandle* t)
		{
		}
	}

	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	[NativeCppClass]
	internal struct BufferHandle
	{
		[SpecialName]
		public unsafe static void Bind(BufferHandle* p, BufferHandle* t)
		{
		}
	}
}

namespace StreamNative
{
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct StreamHandle
	{
		[SpecialName]
		public unsafe static void Link(StreamHandle* p, StreamHandle* t)
		{
		}
	}
}
