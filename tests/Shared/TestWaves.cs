using System;
using WIN32API.CORE.WinMM;

/// <summary>Sound samples, and WAV files as the sound device stand-in reads and writes them.</summary>
public static class TestWaves
{
	/// <summary>count 16-bit samples of a saw wave that differs with seed.</summary>
	public static byte[] Samples(int count, int seed)
	{
		var data = new byte[count * 2];
		for (int i = 0; i < count; i++)
		{
			BitConverter.GetBytes((short)((i * seed) % 20000 - 10000)).CopyTo(data, i * 2);
		}
		return data;
	}

	/// <summary>Writes the samples as an 8 kHz mono 16-bit WAV file.</summary>
	public static void WriteWave(string path, byte[] data)
	{
		using (var wave = new WaveWriter(path, 8000, 1, 16, false))
		{
			wave.Write(data, 0, data.Length);
		}
	}

	public static byte[] ReadWave(string path)
	{
		using (var wave = new WaveReader(path, false))
		{
			var data = new byte[wave.Length];
			wave.Read(data, 0, data.Length);
			return data;
		}
	}
}
