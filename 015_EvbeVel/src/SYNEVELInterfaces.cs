using System;
using System.Runtime.InteropServices;


namespace EvbeVel
{
	/// <summary>
	/// IExternalAudioReceiver interface.
	/// </summary>
	public interface IExternalAudioReceiver
	{
		[DispId(1)] void OnBeginAudioCaptureStream(int samplerate);
		[DispId(2)] void OnEndAudioCaptureStream();
		[DispId(3)] void OnBeginAudioPlaybackStream( int a_lSamplingRate );
		[DispId(4)] void OnEndAudioPlaybackStream();
		[DispId(5)] unsafe void OnAudioPlaybackStreamData( sbyte *a_pData, UInt32 ulBytes );
        [DispId(6)] unsafe void OnAudioCaptureStreamData(sbyte* a_pData, UInt32 ulBytes);
	}
	/// <summary>
	/// <para>IExternalAudioSource interface. This interface describes the functions that can be called
    /// to send audio data to an external audio processing device, such as a streaming encoder.</para>
    /// 
    /// <para>It is also possible to load an external audio src module into the audio util object. In this way it
    /// is possible to enhance the functionality of the audio util. This is done for example in the case of a streaming encoder.</para>
	/// </summary>
	[CLSCompliant(false)]
	public interface IExternalAudioSource
	{
        /// <summary>
        /// Add a new external audio receiver. This is the way to let the audio util know
        /// that it should send data to this entity too, like a streaming encoder or some other module.
        /// </summary>
        /// <param name="receiver"></param>
        void setExternalAudioReceiver(IExternalAudioReceiver receiver);

        /// <summary>
        /// Remove an external audio receiver.
        /// </summary>
        /// <param name="receiver"></param>
        void removeExternalAudioReceiver(IExternalAudioReceiver receiver);

        /// <summary>
		/// Stop the previously started external audio capture stream.
		/// </summary>
		void StopExternalCaptureStream();

		/// <summary>
		/// Start the external audio capture stream that is specified through the extenral util method calls.
		/// </summary>
		void StartExternalCaptureStream();

		/// <summary>
		/// Stop the previously started external audio output stream.
		/// </summary>
		void StopExternalPlaybackStream();

		/// <summary>
		/// Start the external audio output stream that is specified through the extenral util method calls.
		/// </summary>
		void StartExternalPlaybackStream();

		/// <summary>
		/// Get the active audio playback device Id String.
		/// </summary>
		string GetActivePlaybackDevice();
	}
}
