// Stand-in for the machine's sound devices: the PCM WAV files that its playback devices write and its capture
// devices read (see SoundDevices.cs). With realTime, each write or read takes as long as the samples last.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace WIN32API.CORE.WinMM
{
    public class WaveWriter : IDisposable
    {
        private readonly BinaryWriter writer;
        private readonly bool realTime;
        public readonly int SampleRate;
        public readonly short Channels;
        public readonly short BitsPerSample;

        public WaveWriter(string path, int sampleRate, short channels, short bitsPerSample, bool realTime)
        {
            this.SampleRate = sampleRate;
            this.Channels = channels;
            this.BitsPerSample = bitsPerSample;
            this.realTime = realTime;
            this.writer = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
            this.writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            this.writer.Write(36);
            this.writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            this.writer.Write(16);
            this.writer.Write((short)1);
            this.writer.Write(channels);
            this.writer.Write(sampleRate);
            this.writer.Write(this.BytesPerSecond);
            this.writer.Write((short)(channels * bitsPerSample / 8));
            this.writer.Write(bitsPerSample);
            this.writer.Write(Encoding.ASCII.GetBytes("data"));
            this.writer.Write(0);
        }

        public int BytesPerSecond
        {
            get { return this.SampleRate * this.Channels * this.BitsPerSample / 8; }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            this.writer.Write(buffer, offset, count);
            if (this.realTime)
            {
                Thread.Sleep((int)(1000L * count / this.BytesPerSecond));
            }
        }

        public void Dispose()
        {
            long length = this.writer.BaseStream.Length;
            this.writer.Seek(4, SeekOrigin.Begin);
            this.writer.Write((int)(length - 8));
            this.writer.Seek(40, SeekOrigin.Begin);
            this.writer.Write((int)(length - 44));
            this.writer.Close();
        }
    }

    public class WaveReader : IDisposable
    {
        private readonly BinaryReader reader;
        private readonly bool realTime;
        private long remaining;
        public int SampleRate;
        public short Channels;
        public short BitsPerSample;
        /// <summary>Bytes of samples in the file.</summary>
        public long Length;

        public WaveReader(string path, bool realTime)
        {
            this.realTime = realTime;
            this.reader = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            Stream stream = this.reader.BaseStream;
            if (Encoding.ASCII.GetString(this.reader.ReadBytes(4)) != "RIFF")
            {
                this.reader.Close();
                throw new InvalidDataException(path + " is not a WAV file");
            }
            stream.Position = 12;
            while (stream.Position + 8 <= stream.Length)
            {
                string id = Encoding.ASCII.GetString(this.reader.ReadBytes(4));
                long size = this.reader.ReadUInt32();
                long next = stream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    this.reader.ReadInt16();
                    this.Channels = this.reader.ReadInt16();
                    this.SampleRate = this.reader.ReadInt32();
                    stream.Position += 6;
                    this.BitsPerSample = this.reader.ReadInt16();
                }
                else if (id == "data")
                {
                    // A file still being written says 0: its samples run to the end.
                    this.Length = size == 0 || stream.Position + size > stream.Length ? stream.Length - stream.Position : size;
                    this.remaining = this.Length;
                    return;
                }
                stream.Position = next;
            }
            this.reader.Close();
            throw new InvalidDataException(path + " has no samples");
        }

        public int BytesPerSecond
        {
            get { return this.SampleRate * this.Channels * this.BitsPerSample / 8; }
        }

        /// <summary>Reads up to count bytes of samples; 0 at the end.</summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            int read = this.reader.Read(buffer, offset, (int)Math.Min(count, this.remaining));
            this.remaining -= read;
            if (this.realTime && read > 0)
            {
                Thread.Sleep((int)(1000L * read / this.BytesPerSecond));
            }
            return read;
        }

        public void Dispose()
        {
            this.reader.Close();
        }
    }
}
