using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NCommon;
using NDxShHelper;
using WIN32API.CORE.WinMM;
using Xunit;

namespace Player.Tests
{
	[Collection("Media")]
	public class NDxShHelperTests
	{
		readonly MediaFolder media;

		public NDxShHelperTests(MediaFolder aMedia)
		{
			media = aMedia;
		}

		[Fact]
		public void LevelsAndPausesOfATrackComeBackOnTheGraphThread()
		{
			string track = media.Tones("sentences.wav", 22050, 1, 500, 12000, 600, 0, 500, 12000);
			TAnnotationGraphInfo info = new TAnnotationGraphInfo();
			info.iSeekPos = 0;
			info.iPeriod = 1600;
			List<object[]> calls = new List<object[]>();
			CDxShHelper helper = new CDxShHelper(ref info, track, 7, delegate(TError e, short id, short[] data, double[] recaps, TAnnotationGraphInfo gi) { calls.Add(new object[] { e, id, data, recaps }); });
			Thread graph = new Thread(helper.ThreadGraph);
			graph.Start();
			Assert.True(graph.Join(10000));

			object[] call = Assert.Single(calls);
			Assert.Equal(TError.ENoError, call[0]);
			Assert.Equal((short)7, call[1]);
			short[] levels = (short[])call[2];
			Assert.Equal(160, levels.Length);
			Assert.True(levels[20] > 10000 && levels[80] == 0 && levels[140] > 10000);
			double[] recaps = (double[])call[3];
			Assert.InRange(recaps[0], 1090, 1110);
			Assert.Equal(0, recaps[1]);

			// A window past the track's end captures nothing: the graph thread still ends, with no levels.
			info.iSeekPos = 2000;
			info.iPeriod = 500;
			calls.Clear();
			helper = new CDxShHelper(ref info, track, 8, delegate(TError e, short id, short[] data, double[] recaps2, TAnnotationGraphInfo gi) { calls.Add(new object[] { e, id, data, recaps2 }); });
			graph = new Thread(helper.ThreadGraph) { IsBackground = true };
			graph.Start();
			Assert.True(graph.Join(10000));
			call = Assert.Single(calls);
			Assert.Equal(TError.ENoError, call[0]);
			Assert.Null(call[2]);

			// More than 1000 pauses in a segment are all found.
			int[] stretches = new int[4 * 1100];
			for (int i = 0; i < stretches.Length; i += 4)
			{
				stretches[i] = 20; stretches[i + 2] = 20; stretches[i + 3] = 12000;
			}
			track = media.Tones("pauses.wav", 8000, 1, stretches);
			info.iSeekPos = 0;
			info.iPeriod = 44000;
			calls.Clear();
			helper = new CDxShHelper(ref info, track, 9, delegate(TError e, short id, short[] data, double[] recaps3, TAnnotationGraphInfo gi) { calls.Add(new object[] { e, id, data, recaps3 }); });
			helper.SetSilenceinMs(5);
			helper.ThreadGraph();
			call = Assert.Single(calls);
			Assert.InRange(((double[])call[3]).Count(pause => pause > 0), 1090, 1100);
		}

		[Fact]
		public void AWindowIsCutToTheFormatAndFilesAreJoinedWithSilence()
		{
			string track = media.Tones("program.wav", 22050, 1, 2000, 8000);
			CDxShHelper helper = new CDxShHelper();
			helper.SetFormat(44100, 2, 16);
			Assert.StartsWith(Path.GetTempPath(), helper.CreatePaths(false));
			TAnnotation annotation = CCommon.AnnotationConstruct();
			annotation.iFilename = track;
			annotation.iSeekPosition = 500;
			annotation.iPeriod = 1000;
			TError error = TError.ENoError;
			string cut = helper.OutPutWav(ref annotation, ref error);
			Assert.Equal(TError.ENoError, error);
			using (WaveReader reader = new WaveReader(cut, false))
			{
				Assert.Equal(44100, reader.SampleRate);
				Assert.Equal(2, reader.Channels);
				Assert.Equal(1000, reader.Length * 1000 / reader.BytesPerSecond);
			}
			// A track already in the format is cut to the window too.
			helper.SetFormat(22050, 1, 16);
			string window = helper.OutPutWav(ref annotation, ref error);
			Assert.Equal(TError.ENoError, error);
			Assert.Equal(1000, MediaFolder.Milliseconds(window));
			helper.SetFormat(44100, 2, 16);

			string silence = helper.SilenceWavFile(250);
			string joined = Path.Combine(media.Folder, "joined.wav");
			long count = 0;
			Assert.Equal(TError.ENoError, helper.JoinFiles(cut, joined, false, ref count));
			Assert.Equal(TError.ENoError, helper.JoinFiles(silence, joined, true, ref count));
			// The silence counts whole bytes per millisecond (176 of 176.4).
			Assert.InRange(MediaFolder.Milliseconds(joined), 1248, 1250);
			helper.Dispose();
		}

		[Fact]
		public void AStreamWithoutItsStreamFilterIsRefusedWhenItOpens()
		{
			Assert.Throws<System.NotImplementedException>(() => new NDxsPlay.AudioStreamer(media.Tones("stream.wav", 22050, 1, 500, 8000)));
		}
	}
}
