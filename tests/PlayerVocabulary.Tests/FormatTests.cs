using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NCommon;
using NSubtitles;
using NZip;
using Xunit;

namespace PlayerVocabulary.Tests
{
	class SubtitleRecorder : SubtitleOwnerIface
	{
		public List<string> Actions = new List<string>();
		public List<int> Times = new List<int>();
		public int Start = Environment.TickCount;

		public override void SubtitleActionCallback(SubtitleActionE action, string text)
		{
			lock (Actions)
			{
				Actions.Add(action + " " + text);
				Times.Add(Environment.TickCount - Start);
			}
		}
	}

	public class FormatTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "vocab-format-" + Guid.NewGuid().ToString("N"));

		public FormatTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Fact]
		public void SubRipLinesAppearAtTheirTimes()
		{
			string file = Path.Combine(folder, "lines.srt");
			File.WriteAllText(file, "1\r\n00:00:00,300 --> 00:00:00,600\r\nFirst line\r\n\r\n2\r\n00:00:00,900 --> 00:00:01,200\r\nSecond\r\nline\r\n");
			CSubtitles subtitles = new CSubtitles(file);
			SubtitleRecorder recorder = new SubtitleRecorder();
			subtitles.SetOwner(recorder);
			subtitles.Play();
			Thread.Sleep(1500);
			subtitles.Pause();
			Assert.Equal(new[] { "SubtitleBegin First line", "SubtitleEnd First line", "SubtitleBegin Second\r\nline", "SubtitleEnd Second\r\nline" }, recorder.Actions);
			int[] expected = { 300, 600, 900, 1200 };
			for (int i = 0; i < expected.Length; i++)
			{
				Assert.InRange(recorder.Times[i], expected[i] - 20, expected[i] + 150);
			}
		}

		[Fact]
		public void PlayAfterPauseOrSeekRunsOneChainOfLines()
		{
			string file = Path.Combine(folder, "lines.srt");
			File.WriteAllText(file, "1\r\n00:00:00,300 --> 00:00:00,600\r\nFirst line\r\n\r\n2\r\n00:00:00,900 --> 00:00:01,200\r\nSecond line\r\n");
			CSubtitles subtitles = new CSubtitles(file);
			SubtitleRecorder recorder = new SubtitleRecorder();
			subtitles.SetOwner(recorder);
			subtitles.Play();
			Thread.Sleep(100);
			subtitles.Pause();
			subtitles.Play();
			Thread.Sleep(1500);
			subtitles.Pause();
			Assert.Equal(new[] { "SubtitleBegin First line", "SubtitleEnd First line", "SubtitleBegin Second line", "SubtitleEnd Second line" }, recorder.Actions);

			recorder.Actions.Clear();
			subtitles.Seek(0);
			subtitles.Play();
			Thread.Sleep(100);
			subtitles.Seek(800);
			subtitles.Play();
			Thread.Sleep(800);
			subtitles.Pause();
			Assert.Equal(new[] { "SubtitleBegin Second line", "SubtitleEnd Second line" }, recorder.Actions);
		}

		[Fact]
		public void SubRipFilesNumberedFromZeroReadWholeAndWriteWithPaddedTimes()
		{
			string file = Path.Combine(folder, "zero.srt");
			File.WriteAllText(file, "0\r\n00:00:01,005 --> 00:00:02,050\r\nHello\r\n\r\n1\r\n00:01:02,500 --> 01:02:03,000\r\nGoodbye\r\n");
			CSubtitles subtitles = new CSubtitles(file);
			Assert.Equal(2, subtitles.Count);
			Assert.Equal("Goodbye", subtitles[1].Text);

			string copy = Path.Combine(folder, "copy.srt");
			subtitles.ExportToSubRipFile(copy);
			Assert.Equal("1\r\n00:00:01,005 --> 00:00:02,050\r\nHello\r\n\r\n2\r\n00:01:02,500 --> 01:02:03,000\r\nGoodbye\r\n\r\n",
				File.ReadAllText(copy).Replace(Environment.NewLine, "\r\n"));
		}

		[Fact]
		public void FolderZippedAndUnzippedComesBackTheSame()
		{
			string source = Path.Combine(folder, "lesson");
			Directory.CreateDirectory(Path.Combine(source, "media"));
			File.WriteAllText(Path.Combine(source, "lesson.mfx"), "<definitions />");
			File.WriteAllBytes(Path.Combine(source, "media", "a.wav"), Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray());
			string zip = Path.Combine(folder, "lesson.zip");
			TError answer = TError.iOpenResetBusy;
			ManualResetEvent done = new ManualResetEvent(false);
			new CZip(zip, source, new[] { source }, new ZipCallBack(delegate(TError e) { answer = e; done.Set(); })).AsyncZip();
			Assert.True(done.WaitOne(10000));
			Assert.Equal(TError.HI_SUCCESS, answer);

			string target = Path.Combine(folder, "out");
			string unzipped = null;
			done.Reset();
			new CZip(zip, target, null, new ZipCallBackWithFile(delegate(TError e, string f) { answer = e; unzipped = f; done.Set(); })).AsyncUnZip();
			Assert.True(done.WaitOne(10000));
			Assert.Equal(TError.HI_SUCCESS, answer);
			Assert.Equal(zip, unzipped);
			Assert.Equal("<definitions />", File.ReadAllText(Path.Combine(target, "lesson", "lesson.mfx")));
			Assert.Equal(File.ReadAllBytes(Path.Combine(source, "media", "a.wav")), File.ReadAllBytes(Path.Combine(target, "lesson", "media", "a.wav")));

			done.Reset();
			new CZip(Path.Combine(source, "lesson.mfx"), target, null, new ZipCallBack(delegate(TError e) { answer = e; done.Set(); })).AsyncUnZip();
			Assert.True(done.WaitOne(10000));
			Assert.NotEqual(TError.HI_SUCCESS, answer);
			done.Reset();
			answer = TError.HI_SUCCESS;
			new CZip(Path.Combine(folder, "none.zip"), source, new[] { Path.Combine(folder, "none") }, new ZipCallBack(delegate(TError e) { answer = e; done.Set(); })).AsyncZip();
			Assert.True(done.WaitOne(10000));
			Assert.NotEqual(TError.HI_SUCCESS, answer);
		}
	}
}
