using System;
using System.IO;
using System.Threading;
using Logger;
using WIN32API.CORE.WinMM;

namespace AudioTester
{
    // The managed half of the tester: one PCM buffer, filled from a WAV file or a capture device, played to a
    // playback device, through the sound device stand-in (stubs/SoundDevices).
    public partial class Tester
    {
        private readonly MemoryStream buffer = new MemoryStream(BufferBytes);
        private int sampleRate = 16000;
        private short channels = 1;
        private short bitsPerSample = 16;

        private int ChunkBytes
        {
            get { return Math.Max(sampleRate * channels * bitsPerSample / 8 * PreloadMilliseconds / 1000, 2); }
        }

        /// <summary>Loads a WAV file into the buffer.</summary>
        public void ReadWave(string file)
        {
            isReading = true;
            try
            {
                using (var wave = new WaveReader(file, false))
                {
                    ClearBuffer();
                    SetFormat(wave);
                    byte[] chunk = new byte[BufferBytes];
                    int read;
                    long total = 0;
                    while ((read = wave.Read(chunk, 0, chunk.Length)) > 0)
                    {
                        Append(chunk, read);
                        total += read;
                        raise_OnAddDataToBuffer(read, (double)total / wave.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("AudioTester", "Tester::ReadWave " + file + ": " + ex.Message);
            }
            finally
            {
                isReading = false;
            }
        }

        /// <summary>Records from a device into the buffer (after what it holds when append), and at the stop into
        /// waveFile when one is given.</summary>
        public void StartRecord(string device, string waveFile, bool append)
        {
            if (isRecording)
            {
                return;
            }
            if (!append)
            {
                ClearBuffer();
            }
            recordDevice = device;
            this.waveFile = waveFile;
            isRecording = true;
            recordThread = new Thread(RecordThreadProc);
            recordThread.IsBackground = true;
            recordThread.Start();
        }

        public void StopRecord()
        {
            isRecording = false;
            Join(recordThread);
        }

        public void StartPlayback(string device)
        {
            if (isPlaying)
            {
                return;
            }
            playbackDevice = device;
            position = 0;
            isPlaying = true;
            playbackThread = new Thread(PlaybackThreadProc);
            playbackThread.IsBackground = true;
            playbackThread.Start();
        }

        public void StopPlayback()
        {
            isPlaying = false;
            Join(playbackThread);
        }

        public void ClearBuffer()
        {
            lock (buffer)
            {
                buffer.SetLength(0);
                position = 0;
            }
        }

        protected void Finalize()
        {
            StopRecord();
            StopPlayback();
        }

        private void RecordThreadProc()
        {
            string file = waveFile;
            try
            {
                using (WaveReader input = SoundDevices.OpenCapture(recordDevice))
                {
                    SetFormat(input);
                    raise_OnRecordingStart();
                    byte[] chunk = new byte[ChunkBytes];
                    int read;
                    while (isRecording && (read = input.Read(chunk, 0, chunk.Length)) > 0)
                    {
                        Append(chunk, read);
                        raise_OnAddDataToBuffer(read, 0);
                        raise_OnRecordingAudioLevel(Decibels(chunk, read));
                    }
                }
                if (file != null)
                {
                    lock (buffer)
                    {
                        using (var output = new WaveWriter(file, sampleRate, channels, bitsPerSample, false))
                        {
                            output.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("AudioTester", "Tester: recording from " + recordDevice + " failed: " + ex.Message);
            }
            finally
            {
                isRecording = false;
                raise_OnRecordingStop();
            }
        }

        // Plays the buffer from its start; while it is still being filled, waits for more.
        private void PlaybackThreadProc()
        {
            try
            {
                using (WaveWriter output = SoundDevices.OpenPlayback(playbackDevice, sampleRate, channels, bitsPerSample))
                {
                    raise_OnPlaybackStart();
                    byte[] chunk = new byte[ChunkBytes];
                    while (isPlaying)
                    {
                        int count;
                        int remaining;
                        lock (buffer)
                        {
                            buffer.Position = position;
                            count = buffer.Read(chunk, 0, chunk.Length);
                            position += count;
                            remaining = (int)buffer.Length - position;
                        }
                        if (count == 0)
                        {
                            if (isRecording || isReading)
                            {
                                Thread.Sleep(PreloadMilliseconds);
                                continue;
                            }
                            break;
                        }
                        output.Write(chunk, 0, count);
                        raise_OnRemoveDataFromBuffer(count, remaining);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("AudioTester", "Tester: playback to " + playbackDevice + " failed: " + ex.Message);
            }
            finally
            {
                isPlaying = false;
                raise_OnPlaybackStop();
            }
        }

        private void SetFormat(WaveReader wave)
        {
            sampleRate = wave.SampleRate;
            channels = wave.Channels;
            bitsPerSample = wave.BitsPerSample;
        }

        private void Append(byte[] data, int count)
        {
            lock (buffer)
            {
                buffer.Position = buffer.Length;
                buffer.Write(data, 0, count);
            }
        }

        // Peak level of 16-bit samples in dB below full scale.
        private float Decibels(byte[] data, int count)
        {
            int peak = 1;
            for (int i = 0; bitsPerSample == 16 && i + 1 < count; i += 2)
            {
                peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(data, i)));
            }
            return (float)(20.0 * Math.Log10(peak / 32768.0));
        }

        private static void Join(Thread thread)
        {
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }
    }
}
