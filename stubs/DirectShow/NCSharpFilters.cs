// Stand-in for NCSharpFilters, the maker's native DirectShow filters and codec wrapper: the graph data filter
// ("PRIDELIO GraphDataPridelio") that keeps a level per hundredth of a second of the audio passing it, the WMA codec
// (there is no Windows Media encoder here: it keeps the PCM, in a WAV layout, under the WMA file's name) and the WAV
// file reader, which reads through the sound device stand-in's WaveReader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using NDxNet;
using WIN32API.CORE.WinMM;

namespace NCSharpFilters
{
	[Guid("9A4A5E5B-6D0B-4C3F-9C55-5B6E7F1D2A10")]
	public interface IGraphData
	{
		int Initialize();
		/// <summary>The number of levels gathered.</summary>
		int GetSize(ref long aSize);
		int ReadData(ref short[] aData, long aCount);
		/// <summary>The levels in memory that the filter owns.</summary>
		int GetData(ref IntPtr aData);
	}

	internal class GraphData : Filter, IGraphData
	{
		private readonly List<short> levels = new List<short>();
		private int peak;
		private int samples;
		private IntPtr memory;

		public GraphData() : base("PRIDELIO GraphDataPridelio", true, true)
		{
		}

		public int Initialize()
		{
			lock (levels)
			{
				levels.Clear();
				peak = 0;
				samples = 0;
			}
			return 0;
		}

		internal override void Receive(byte[] aData, int aCount, double aTime)
		{
			Pcm format = Input.Format;
			int perLevel = Math.Max(1, format.Rate / 100);
			lock (levels)
			{
				for (int frame = 0; frame < aCount / format.BlockAlign; frame++)
				{
					for (int channel = 0; channel < format.Channels; channel++)
					{
						peak = Math.Max(peak, Math.Abs(format.Sample(aData, frame, channel)));
					}
					if (++samples == perLevel)
					{
						levels.Add((short)Math.Min(peak, short.MaxValue));
						peak = 0;
						samples = 0;
					}
				}
			}
			Send(aData, aCount, aTime);
		}

		public int GetSize(ref long aSize)
		{
			lock (levels)
			{
				aSize = levels.Count;
			}
			return 0;
		}

		public int ReadData(ref short[] aData, long aCount)
		{
			lock (levels)
			{
				levels.CopyTo(0, aData, 0, (int)Math.Min(aCount, levels.Count));
			}
			return 0;
		}

		public int GetData(ref IntPtr aData)
		{
			lock (levels)
			{
				if (memory != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(memory);
				}
				memory = Marshal.AllocHGlobal(Math.Max(1, levels.Count * 2));
				Marshal.Copy(levels.ToArray(), 0, memory, levels.Count);
				aData = memory;
			}
			return 0;
		}
	}

	public static class TransformCodec
	{
		/// <summary>0 once outfile holds infile's audio, else the error.</summary>
		public static int ConvertToWma(int aProfile, char[] aInFile, char[] aOutFile)
		{
			string infile = new string(aInFile);
			try
			{
				using (WaveReader reader = new WaveReader(infile, false))
				{
				}
				File.Copy(infile, new string(aOutFile), true);
				return 0;
			}
			catch (Exception e)
			{
				if (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
				{
					return 1;
				}
				throw;
			}
		}

		/// <summary>Writes the profiles the codec offers, one a line, to aFilename.</summary>
		public static void ListWMAProfiles(char[] aFilename)
		{
			File.WriteAllLines(new string(aFilename), new string[] { "0\tPCM audio (no Windows Media encoder on this machine)" });
		}
	}

	/// <summary>A WAV file's 16-bit samples.</summary>
	public class WaveFile : IDisposable
	{
		private readonly string path;
		public WaveData m_Data;

		public WaveFile(string aPath)
		{
			path = aPath;
		}

		public void Read()
		{
			using (WaveReader reader = new WaveReader(path, false))
			{
				byte[] bytes = new byte[reader.Length];
				int read = 0;
				while (read < bytes.Length)
				{
					int count = reader.Read(bytes, read, bytes.Length - read);
					if (count <= 0)
					{
						break;
					}
					read += count;
				}
				short[] samples = new short[read / 2];
				Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * 2);
				m_Data = new WaveData(samples);
			}
		}

		public void Dispose()
		{
			m_Data = null;
		}
	}

	public class WaveData
	{
		private readonly short[] samples;

		public WaveData(short[] aSamples)
		{
			samples = aSamples;
		}

		public int NumSamples
		{
			get { return samples.Length; }
		}

		public short this[int aIndex]
		{
			get { return samples[aIndex]; }
		}
	}
}
