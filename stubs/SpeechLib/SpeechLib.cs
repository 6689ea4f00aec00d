// Stand-in for the speech engine's COM server (SpeechLib): only the members that 056 Pridelio.Speech calls.
// The voices are Debian's espeak-ng voices whose language has a culture here (Id: the espeak-ng voice file,
// "Language" attribute: the culture's LCID in hex, description: the voice's name). Speak runs espeak-ng and puts the
// samples into the voice's output stream (a WAV file in the stream's format, or memory); without an output stream
// they play on the default playback device of stubs/SoundDevices.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using WIN32API.CORE.WinMM;

namespace SpeechLib
{
    public enum SpeechVoiceSpeakFlags
    {
        SVSFDefault = 0
    }

    public enum SpeechStreamFileMode
    {
        SSFMCreateForWrite = 3
    }

    public enum SpeechAudioFormatType
    {
        SAFT22kHz16BitMono = 22,
        SAFT44kHz16BitStereo = 35
    }

    public class SpAudioFormat
    {
        public SpeechAudioFormatType Type = SpeechAudioFormatType.SAFT22kHz16BitMono;

        internal int SampleRate
        {
            get { return Type == SpeechAudioFormatType.SAFT44kHz16BitStereo ? 44100 : 22050; }
        }

        internal short Channels
        {
            get { return (short)(Type == SpeechAudioFormatType.SAFT44kHz16BitStereo ? 2 : 1); }
        }
    }

    /// <summary>Where a voice speaks to: 16-bit PCM in the stream's format.</summary>
    public abstract class SpeechBaseStream
    {
        public SpAudioFormat Format = new SpAudioFormat();

        internal abstract void Write(byte[] samples);
    }

    public interface ISpeechFileStream
    {
        void Close();
    }

    public class SpFileStreamClass : SpeechBaseStream, ISpeechFileStream
    {
        private WaveWriter writer;

        public void Open(string FileName, SpeechStreamFileMode FileMode, bool DoEvents)
        {
            writer = new WaveWriter(FileName, Format.SampleRate, Format.Channels, 16, false);
        }

        internal override void Write(byte[] samples)
        {
            writer.Write(samples, 0, samples.Length);
        }

        public void Close()
        {
            writer.Dispose();
        }
    }

    public class SpMemoryStreamClass : SpeechBaseStream
    {
        private readonly MemoryStream data = new MemoryStream();

        internal override void Write(byte[] samples)
        {
            data.Write(samples, 0, samples.Length);
        }
    }

    public class SpObjectToken
    {
        internal string language;
        internal string description;

        public string Id { get; internal set; }

        public string GetAttribute(string AttributeName)
        {
            return AttributeName == "Language" ? language : "";
        }

        public string GetDescription(int Locale)
        {
            return description;
        }
    }

    public interface ISpeechObjectTokens
    {
        int Count { get; }

        SpObjectToken Item(int Index);
    }

    class SpObjectTokens : List<SpObjectToken>, ISpeechObjectTokens
    {
        public SpObjectToken Item(int Index)
        {
            return this[Index];
        }
    }

    public class SpVoice
    {
        private static SpObjectTokens voices;

        public SpObjectToken Voice;
        /// <summary>-10 (slowest) to 10 (fastest), 0 normal.</summary>
        public int Rate;
        public SpeechBaseStream AudioOutputStream;

        public SpVoice()
        {
            ISpeechObjectTokens tokens = GetVoices("", "");
            Voice = tokens.Count > 0 ? tokens.Item(0) : null;
        }

        /// <summary>Every voice (the attribute filters are not used by the callers).</summary>
        public ISpeechObjectTokens GetVoices(string RequiredAttributes, string OptionalAttributes)
        {
            lock (typeof(SpVoice))
            {
                if (voices == null)
                {
                    voices = new SpObjectTokens();
                    // Pty Language Age/Gender VoiceName File [Other languages]
                    string[] lines = Run("--voices", null).Split('\n');
                    for (int i = 1; i < lines.Length; i++)
                    {
                        string[] fields = lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (fields.Length < 5)
                            continue;
                        int lcid;
                        try
                        {
                            lcid = new CultureInfo(fields[1]).LCID;
                        }
                        catch (ArgumentException)
                        {
                            continue;
                        }
                        SpObjectToken token = new SpObjectToken();
                        token.Id = fields[4];
                        token.language = lcid.ToString("X");
                        token.description = fields[3].Replace('_', ' ');
                        voices.Add(token);
                    }
                }
                return voices;
            }
        }

        /// <summary>Speaks the text and returns once it is spoken.</summary>
        public int Speak(string Text, SpeechVoiceSpeakFlags Flags)
        {
            string file = Path.GetTempFileName();
            byte[] samples;
            int sampleRate;
            try
            {
                int wordsPerMinute = (int)(175 * Math.Pow(3, Rate / 10.0));
                Run("-v " + Voice.Id + " -s " + wordsPerMinute + " --stdin -w \"" + file + "\"", Text);
                if (new FileInfo(file).Length <= 44)
                    return 0;
                using (WaveReader reader = new WaveReader(file, false))
                {
                    samples = new byte[reader.Length];
                    reader.Read(samples, 0, samples.Length);
                    sampleRate = reader.SampleRate;
                }
            }
            finally
            {
                File.Delete(file);
            }

            if (AudioOutputStream != null)
            {
                AudioOutputStream.Write(Convert(samples, sampleRate, AudioOutputStream.Format.SampleRate, AudioOutputStream.Format.Channels));
                return 0;
            }

            SoundDevice speakers = SoundDevices.List().Find(d => !d.IsCapture && d.IsDefault);
            using (WaveWriter device = SoundDevices.OpenPlayback(speakers.Name, sampleRate, 1, 16))
            {
                for (int offset = 0; offset < samples.Length; offset += device.BytesPerSecond / 10)
                    device.Write(samples, offset, Math.Min(device.BytesPerSecond / 10, samples.Length - offset));
            }
            return 0;
        }

        /// <summary>16-bit mono samples to another rate (linear between neighbours) and channel count.</summary>
        static byte[] Convert(byte[] samples, int fromRate, int toRate, int channels)
        {
            int count = samples.Length / 2;
            long outCount = (long)count * toRate / fromRate;
            byte[] result = new byte[outCount * channels * 2];
            for (long i = 0; i < outCount; i++)
            {
                double position = (double)i * fromRate / toRate;
                int j = (int)position;
                short a = BitConverter.ToInt16(samples, j * 2);
                short b = j + 1 < count ? BitConverter.ToInt16(samples, j * 2 + 2) : a;
                short value = (short)(a + (b - a) * (position - j));
                for (int c = 0; c < channels; c++)
                {
                    result[(i * channels + c) * 2] = (byte)value;
                    result[(i * channels + c) * 2 + 1] = (byte)(value >> 8);
                }
            }
            return result;
        }

        /// <summary>Runs espeak-ng with the arguments, the input (UTF-8) on its stdin; returns what it printed.</summary>
        static string Run(string arguments, string input)
        {
            ProcessStartInfo info = new ProcessStartInfo("espeak-ng", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardInput = input != null;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                if (input != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(input);
                    process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                    process.StandardInput.Close();
                }
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
