/*
 * Wraps a set of native audio objects held as raw pointers, and reports what happens to them
 * through seven events. Each event uses the same layered pattern: a public event forwards to a
 * private event, whose add and remove are synchronized and change a backing delegate field. A
 * public raise_ method checks that field and then calls a private Raise method that invokes the
 * handlers. Volatile flags and the thread fields hold recording, playback and reading state shared
 * between the caller and worker threads. Dispose suppresses finalization before running the
 * finalizer's work directly.
 */
using System;
using Logger;
using System.Threading;
using System.Runtime.CompilerServices;

namespace AudioTester
{
    /// <summary>
    /// Wrapper around the native audio tester code
    /// </summary>
    public partial class Tester
    {		
        /// <summary>
        /// Backing delegate for OnAddDataToBuffer; the add, remove and raise paths below all read
        /// or replace this one field.
        /// </summary>
        private AddDataToBufferEventHandler addDataToBufferHandlers;
        /// <summary>
        /// MethodImplOptions.Synchronized on an instance accessor locks the Tester instance, so two
        /// threads subscribing at once cannot lose a handler in the read-combine-write of +=.
        /// </summary>
        private event AddDataToBufferEventHandler _OnAddDataToBuffer
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.addDataToBufferHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.addDataToBufferHandlers -= value; }
        }
        /// <summary>
        /// Forwards to the private event so every public subscription also passes through the
        /// synchronized accessors.
        /// </summary>
        public event AddDataToBufferEventHandler OnAddDataToBuffer
        {
            add { this._OnAddDataToBuffer += value; }
            remove { this._OnAddDataToBuffer -= value; }
        }
        /// <summary>
        /// Returns without doing anything when no handler is attached; the Raise method checks
        /// again on its own snapshot, because a handler may be removed between the two checks.
        /// </summary>
        public void raise_OnAddDataToBuffer(int bytesRead, double portionRead)
        {
            if (addDataToBufferHandlers != null)
            {
                RaiseAddDataToBuffer(bytesRead, portionRead);
            }
        }

        /// <summary>
        /// Same subscription and raise pattern as the buffer-add event, carrying bytes taken and
        /// bytes remaining.
        /// </summary>
        private RemoveDataFromBufferEventHandler removeDataFromBufferHandlers;
        private event RemoveDataFromBufferEventHandler _OnRemoveDataFromBuffer
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.removeDataFromBufferHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.removeDataFromBufferHandlers -= value; }
        }
        public event RemoveDataFromBufferEventHandler OnRemoveDataFromBuffer
        {
            add { this._OnRemoveDataFromBuffer += value; }
            remove { this._OnRemoveDataFromBuffer -= value; }
        }
        public void raise_OnRemoveDataFromBuffer(int bytesTaken, int bytesRemaining)
        {
            if (removeDataFromBufferHandlers != null)
            {
                RaiseRemoveDataFromBuffer(bytesTaken, bytesRemaining);
            }
        }

        /// <summary>
        /// The playback and recording start and stop events below repeat the pattern with no
        /// arguments.
        /// </summary>
        private PlaybackStartEventHandler playbackStartHandlers;
        private event PlaybackStartEventHandler _OnPlaybackStart
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.playbackStartHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.playbackStartHandlers -= value; }
        }
        public event PlaybackStartEventHandler OnPlaybackStart
        {
            add { this._OnPlaybackStart += value; }
            remove { this._OnPlaybackStart -= value; }
        }
        public void raise_OnPlaybackStart()
        {
            if (playbackStartHandlers != null)
            {
                RaisePlaybackStart();
            }
        }

        private PlaybackStopEventHandler playbackStopHandlers;
        private event PlaybackStopEventHandler _OnPlaybackStop
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.playbackStopHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.playbackStopHandlers -= value; }
        }
        public event PlaybackStopEventHandler OnPlaybackStop
        {
            add { this._OnPlaybackStop += value; }
            remove { this._OnPlaybackStop -= value; }
        }
        public void raise_OnPlaybackStop()
        {
            if (playbackStopHandlers != null)
            {
                RaisePlaybackStop();
            }
        }

        private RecordingStartEventHandler recordingStartHandlers;
        private event RecordingStartEventHandler _OnRecordingStart
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.recordingStartHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.recordingStartHandlers -= value; }
        }
        public event RecordingStartEventHandler OnRecordingStart
        {
            add { this._OnRecordingStart += value; }
            remove { this._OnRecordingStart -= value; }
        }
        public void raise_OnRecordingStart()
        {
            if (recordingStartHandlers != null)
            {
                RaiseRecordingStart();
            }
        }

        private RecordingStopEventHandler recordingStopHandlers;
        private event RecordingStopEventHandler _OnRecordingStop
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.recordingStopHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.recordingStopHandlers -= value; }
        }
        public event RecordingStopEventHandler OnRecordingStop
        {
            add { this._OnRecordingStop += value; }
            remove { this._OnRecordingStop -= value; }
        }
        public void raise_OnRecordingStop()
        {
            if (recordingStopHandlers != null)
            {
                RaiseRecordingStop();
            }
        }

        /// <summary>
        /// Audio-level event, same pattern, carrying a float decibel value.
        /// </summary>
        private RecordingAudioLevelHandler recordingAudioLevelHandlers;
        private event RecordingAudioLevelHandler _OnRecordingAudioLevel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.recordingAudioLevelHandlers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.recordingAudioLevelHandlers -= value; }
        }
        public event RecordingAudioLevelHandler OnRecordingAudioLevel
        {
            add { this._OnRecordingAudioLevel += value; }
            remove { this._OnRecordingAudioLevel -= value; }
        }
        public void raise_OnRecordingAudioLevel(float decibels)
        {
            if (recordingAudioLevelHandlers != null)
            {
                RaiseRecordingAudioLevel(decibels);
            }
        }

        #region PrivFlds
        private const int PreloadMilliseconds = 20;
        private const int BufferBytes = 32000;

        // must be "volatile bool" for thread related multi threading
        private volatile bool isRecording = false;
        private volatile bool isPlaying = false;

        //** for speex
        private volatile bool useSpeex;
        #endregion

        /// <summary>
        /// The flag is volatile, so a worker thread that reads it sees the new value without any
        /// lock.
        /// </summary>
        public void SetUseSpeex(bool use)
        {
            this.useSpeex = use;
        }

        #region PrivMets
        private void Idle() { }
        #endregion

        #region PrivMets
        
        // second StartRecord method
        public void StartRecord(string device)
        {
            // Shorthand that passes null and false for the other two arguments of the
            // three-argument StartRecord.
            StartRecord(device, null, false);
        }
        #endregion

        /// <summary>
        /// Returns as soon as the thread starts; the Thread object stays a local and is not stored
        /// in readThread, so a caller has no handle to join or check it.
        /// </summary>
        public void ReadWaveInThread(string file)
        {
            Thread thread = null;
            thread = new Thread(new ParameterizedThreadStart(ReadWaveThreadProc));
            thread.Start(file);
        }

        #region private methods
        // used for read wave in threads
        private void ReadWaveThreadProc(object fileName) {
            // The "as" cast turns a non-string argument into null, and that null is then passed on
            // to ReadWave.
            ReadWave(fileName as string);
        }

        // encode and decode a block of audio
        private unsafe void EncodeAndDecode(sbyte* pInData, uint cbInSize, sbyte* pOutData, uint cbOutSize, uint* cbOutConsumed, int* bIsSilence)
        {
            // With no processor the method does nothing, and the input and output buffers are left
            // as they were.
            if (processor != null)
            {
                // Encodes cbInSize bytes from pInData into pOutData, and writes the consumed count
                // and silence flag through the two pointers.
                Module1.SpeexEncode(processor, pInData, cbInSize, pOutData, cbOutSize, cbOutConsumed, bIsSilence);
                // Decodes pOutData back into pInData, so the caller's input buffer ends up holding
                // the round-tripped audio; this call reuses the same consumed-count and silence
                // pointers and overwrites what the encode wrote there.
                Module1.SpeexDecode(processor, pOutData, cbOutSize, pInData, cbInSize, cbOutConsumed, bIsSilence);
            }
        }
        #endregion

        #region PrivRaisers
        /// <summary>
        /// Copies the field to a local first, so a handler removed on another thread after the null
        /// check cannot make the call throw; the handlers that were in the snapshot still run.
        /// </summary>
        private void RaiseAddDataToBuffer(int bytesRead, double portionRead)
        {
            AddDataToBufferEventHandler handlers = addDataToBufferHandlers;
            if (handlers != null)
            {
                handlers(bytesRead, portionRead);
            }
        }
        private void RaiseRemoveDataFromBuffer(int bytesTaken, int bytesRemaining)
        {
            RemoveDataFromBufferEventHandler handlers = removeDataFromBufferHandlers;
            if (handlers != null)
            {
                handlers(bytesTaken, bytesRemaining);
            }
        }
        private void RaisePlaybackStart()
        {
            PlaybackStartEventHandler handlers = playbackStartHandlers;
            if (handlers != null)
            {
                handlers();
            }
        }
        private void RaisePlaybackStop()
        {
            PlaybackStopEventHandler handlers = playbackStopHandlers;
            if (handlers != null)
            {
                handlers();
            }
        }
        private void RaiseRecordingStart()
        {
            RecordingStartEventHandler handlers = recordingStartHandlers;
            if (handlers != null)
            {
                handlers();
            }
        }
        private void RaiseRecordingStop()
        {
            RecordingStopEventHandler handlers = recordingStopHandlers;
            if (handlers != null)
            {
                handlers();
            }
        }
        private void RaiseRecordingAudioLevel(float decibels)
        {
            RecordingAudioLevelHandler handlers = recordingAudioLevelHandlers;
            if (handlers != null)
            {
                handlers(decibels);
            }
        }
        #endregion

        /// <summary>
        /// Calling SuppressFinalize before Finalize means the cleanup runs once, on the caller's
        /// thread, and the GC does not run it a second time later.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Finalize();
        }

        /// <summary>
        /// Raw pointers to native objects; the garbage collector neither tracks nor frees what they
        /// point to.
        /// </summary>
        private unsafe TesterNative.NativeContext* context;
        private unsafe TesterNative.NativeStream* stream;
        private unsafe TesterNative.NativeReader* reader;
        private unsafe TesterNative.NativeWriter* writer;
        private unsafe TesterNative.NativeSession* session;
        private unsafe TesterNative.NativeProcessor* processor;
        /// <summary>
        /// Volatile like the recording and playback flags, so reads on one thread see writes made
        /// on another.
        /// </summary>
        private volatile bool isReading;
        private int position;
        private string recordDevice;
        private string playbackDevice;
        private string waveFile;
        /// <summary>
        /// Handles for the worker threads; ReadWaveInThread starts its own thread and does not
        /// assign any of these.
        /// </summary>
        private Thread recordThread;
        private Thread playbackThread;
        private Thread readThread;
        private Thread writeThread;
        /// <summary>
        /// Callback fields, separate from the handler fields that the raise methods above invoke.
        /// </summary>
        private AddDataToBufferEventHandler addDataToBufferCallback;
        private RemoveDataFromBufferEventHandler removeDataFromBufferCallback;
        private PlaybackStartEventHandler playbackStartCallback;
        private PlaybackStopEventHandler playbackStopCallback;
        private RecordingStartEventHandler recordingStartCallback;
        private RecordingStopEventHandler recordingStopCallback;
        private RecordingAudioLevelHandler recordingAudioLevelCallback;
    }
}
