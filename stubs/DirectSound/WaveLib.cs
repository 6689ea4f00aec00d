// Stand-in for WaveLib's WaveStream, the WAV file reader that the stream player takes a file's format from; the
// file is read by the sound device stand-in's WaveReader.
using System;
using WIN32API.CORE.WinMM;

namespace WaveLib
{
	public struct WaveFormat
	{
		public short wFormatTag;
		public short nChannels;
		public int nSamplesPerSec;
		public int nAvgBytesPerSec;
		public short nBlockAlign;
		public short wBitsPerSample;
	}

	public class WaveStream : IDisposable
	{
		public WaveFormat Format;
		private WaveReader reader;

		public WaveStream(string path)
		{
			reader = new WaveReader(path, false);
			Format.wFormatTag = 1;
			Format.nChannels = reader.Channels;
			Format.nSamplesPerSec = reader.SampleRate;
			Format.wBitsPerSample = reader.BitsPerSample;
			Format.nBlockAlign = (short)(reader.Channels * reader.BitsPerSample / 8);
			Format.nAvgBytesPerSec = reader.BytesPerSecond;
		}

		public void Close()
		{
			if (reader != null)
			{
				reader.Dispose();
				reader = null;
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
