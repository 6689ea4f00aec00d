/*
 * CAudioInterface's managed members over the native engine (stubs/AudioEngine stands in for it): the engine is loaded
 * with the object, recording hands the samples to an external receiver, and the settings of the streams to each
 * address go to the engine.
 */
using EvbeVel;

namespace MixerNative
{
	public partial struct MixerHandle
	{
		/// <summary>The engine's native player; only pointed at.</summary>
		public struct PlayerHandle
		{
		}
	}
}

public unsafe partial class CAudioInterface
{
	private IAudioOwner iOwner;

	public CAudioInterface(IAudioOwner aOwner)
	{
		this.iOwner = aOwner;
		this.LoadEngine();
	}

	public int UnloadEngine()
	{
		var audioEngine = this.engine;
		if (audioEngine != null)
		{
			NativeMethods.DestroyEngine(audioEngine);
			NativeMethods.Free(audioEngine);
			this.engine = null;
		}
		return 0;
	}

	protected new void Finalize()
	{
		this.UnloadEngine();
	}

	/// <summary>
	/// Records the device (a capture device when a_bIsInput, else a playback device's loopback; the default capture
	/// device when none is named) and hands the samples to a_Receiver: mode 2 as its capture stream, 1 as its
	/// playback stream.
	/// </summary>
	public void StartRecord(uint a_ulRecordMode, string a_strDevice, bool a_bIsInput, IExternalAudioReceiver a_Receiver)
	{
		var audioEngine = this.engine;
		if (audioEngine != null && a_Receiver != null)
		{
			NativeMethods.StartRecord(audioEngine, (int)a_ulRecordMode, a_strDevice, a_bIsInput, a_Receiver);
		}
	}

	/// <summary>Starts the audio stream to the address (003's StartAudio); StopAudio ends it.</summary>
	public int StartAudio(string a_strDestAddress)
	{
		return this.Set(a_strDestAddress, "Started", true);
	}

	public int StopAudio(string a_strDestAddress)
	{
		return this.Set(a_strDestAddress, "Started", null);
	}

	public void SetInputDevice(string a_strDestAddress, string a_strDevice, bool a_bIsOutput)
	{
		this.Set(a_strDestAddress, "InputDevice/" + a_strDevice, a_bIsOutput);
	}

	public void RemoveInputDevice(string a_strDestAddress, string a_strDevice, bool a_bIsOutput)
	{
		this.Set(a_strDestAddress, "InputDevice/" + a_strDevice, null);
	}

	public int SetMicMute(string a_strDestAddress, bool a_bMute)
	{
		return this.Set(a_strDestAddress, "MicMute", a_bMute);
	}

	public int SetSpeakerMute(string a_strDestAddress, bool a_bMute)
	{
		return this.Set(a_strDestAddress, "SpeakerMute", a_bMute);
	}

	public int SetAudioPort(string a_strDestAddress, ushort a_usPort)
	{
		return this.Set(a_strDestAddress, "Port", a_usPort);
	}

	public int SetCodec(string a_strDestAddress, uint a_ulCodec)
	{
		return this.Set(a_strDestAddress, "Codec", a_ulCodec);
	}

	public int SetPacketMs(string a_strDestAddress, uint a_ulPacketMs)
	{
		return this.Set(a_strDestAddress, "PacketMs", a_ulPacketMs);
	}

	public int SetVAD(string a_strDestAddress, int a_iVAD)
	{
		return this.Set(a_strDestAddress, "VAD", a_iVAD);
	}

	public int SetVADThreshold(string a_strDestAddress, short a_sThreshold)
	{
		return this.Set(a_strDestAddress, "VADThreshold", a_sThreshold);
	}

	public int SetSendOldMs(string a_strDestAddress, uint a_ulMs)
	{
		return this.Set(a_strDestAddress, "SendOldMs", a_ulMs);
	}

	public int SetSilenceActivationTime(string a_strDestAddress, uint a_ulMs)
	{
		return this.Set(a_strDestAddress, "SilenceActivationTime", a_ulMs);
	}

	public int SetRepetitionBufferSize(string a_strDestAddress, uint a_ulSize)
	{
		return this.Set(a_strDestAddress, "RepetitionBufferSize", a_ulSize);
	}

	public int SetUseDenoiser(string a_strDestAddress, bool a_bUse)
	{
		return this.Set(a_strDestAddress, "UseDenoiser", a_bUse);
	}

	public void DEBUG_SetDebugFile(string a_strFile)
	{
		this.Set("", "DebugFile", a_strFile);
	}

	private int Set(string a_strDestAddress, string a_strName, object a_Value)
	{
		var audioEngine = this.engine;
		if (audioEngine == null)
		{
			return (int)SYNEVEL_AUDIO_ERROR.AUDIOERR_INVALID_STATE;
		}
		return NativeMethods.SetStreamSetting(audioEngine, a_strDestAddress, a_strName, a_Value);
	}
}
