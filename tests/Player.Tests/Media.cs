using System;
using System.IO;
using WIN32API.CORE.WinMM;
using Xunit;

namespace Player.Tests
{
	/// <summary>
	/// A sound device folder of the tests' own, and WAV files of tones and silences to play.
	/// </summary>
	public class MediaFolder : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "player-tests-" + Guid.NewGuid().ToString("N"));

		public MediaFolder()
		{
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("SOUNDDEVICES_DIR", Path.Combine(Folder, "devices"));
		}

		/// <summary>A 16-bit file of stretches (milliseconds, amplitude): a 440 Hz tone, or silence at 0.</summary>
		public string Tones(string aName, int aRate, short aChannels, params int[] aStretches)
		{
			string path = Path.Combine(Folder, aName);
			using (WaveWriter writer = new WaveWriter(path, aRate, aChannels, 16, false))
			{
				for (int stretch = 0; stretch < aStretches.Length; stretch += 2)
				{
					int frames = aRate * aStretches[stretch] / 1000;
					byte[] data = new byte[frames * aChannels * 2];
					for (int frame = 0; frame < frames; frame++)
					{
						short sample = (short)(aStretches[stretch + 1] * Math.Sin(2 * Math.PI * 440 * frame / aRate));
						for (int channel = 0; channel < aChannels; channel++)
						{
							data[(frame * aChannels + channel) * 2] = (byte)sample;
							data[(frame * aChannels + channel) * 2 + 1] = (byte)(sample >> 8);
						}
					}
					writer.Write(data, 0, data.Length);
				}
			}
			return path;
		}

		/// <summary>Pumps the window messages (the player's queue runs on them) until aDone, or fails.</summary>
		public static void Until(Func<bool> aDone)
		{
			DateTime end = DateTime.Now.AddSeconds(15);
			while (!aDone())
			{
				Assert.True(DateTime.Now < end, "timed out");
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		public static long Milliseconds(string aPath)
		{
			using (WaveReader reader = new WaveReader(aPath, false))
			{
				return reader.Length * 1000 / reader.BytesPerSecond;
			}
		}

		public void Dispose()
		{
			try
			{
				Directory.Delete(Folder, true);
			}
			catch (IOException)
			{
			}
		}
	}

	[CollectionDefinition("Media")]
	public class MediaCollection : ICollectionFixture<MediaFolder>
	{
	}
}
