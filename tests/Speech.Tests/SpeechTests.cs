using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NCommon;
using NTimeline;
using Pridelio.Speech;
using TTSSettings;
using WIN32API.CORE.WinMM;
using Xunit;

namespace Speech.Tests
{
	// One class: speech plays on the sound stand-in's speakers, one folder per test run.
	public class SpeechTests
	{
		static readonly string folder = Path.Combine(Path.GetTempPath(), "SpeechTests-" + Guid.NewGuid().ToString("N"));

		static SpeechTests()
		{
			Directory.CreateDirectory(folder);
			Environment.SetEnvironmentVariable("SOUNDDEVICES_DIR", folder);
		}

		static string Speakers
		{
			get { return Path.Combine(folder, "Speakers.wav"); }
		}

		static double Seconds(string wav)
		{
			using (WaveReader reader = new WaveReader(wav, false))
				return (double)reader.Length / reader.BytesPerSecond;
		}

		static TextToSpeech English()
		{
			TextToSpeech speech = new TextToSpeech();
			speech.Voice = new DefaultVoiceProvider().GetAvailableVoices().First(v => v.Language == "409");
			return speech;
		}

		[Fact]
		public void VoicesAreListedAndTextIsSpokenOnTheSpeakers()
		{
			Voice[] voices = new DefaultVoiceProvider().GetAvailableVoices();
			Voice english = voices.First(v => v.Language == "409");
			Assert.Equal("English (America)", english.Name);
			Assert.Contains(voices, v => v.Language == "B");
			Assert.All(voices, v => Assert.False(string.IsNullOrEmpty(v.SentenceSplitReqexp)));

			File.Delete(Speakers);
			English().PlayText("Hello there.");
			Assert.InRange(Seconds(Speakers), 0.5, 3);
		}

		[Fact]
		public void SentencesBecomeOneWaveFileEachWithTheirTiming()
		{
			Sentence[] sentences = English().GetAsSeparateSentences("Good morning. How are you today?");
			try
			{
				Assert.Equal(new[] { "Good morning.", "How are you today?" }, sentences.Select(s => s.Text));
				Assert.Equal(TimeSpan.Zero, sentences[0].StartTime);
				Assert.Equal(sentences[0].Duration, sentences[1].StartTime);
				foreach (Sentence sentence in sentences)
				{
					Assert.InRange(Seconds(sentence.FileName) * 1000 - sentence.Duration.TotalMilliseconds, 0, 1);
					using (WaveReader reader = new WaveReader(sentence.FileName, false))
						Assert.Equal(new[] { 44100, 2 }, new[] { reader.SampleRate, reader.Channels });
				}
				Assert.True(sentences[1].Duration > sentences[0].Duration);
			}
			finally
			{
				foreach (Sentence sentence in sentences)
					File.Delete(sentence.FileName);
			}
		}

		[Fact]
		public void PlayTextAsyncReportsEachSentenceAndCanBeAborted()
		{
			int[] seen = new int[3];
			TextToSpeech.SpeechCompletedEventArgs done = null;
			ManualResetEvent completed = new ManualResetEvent(false);
			English().PlayTextAsync("One. Two.", delegate(TextToSpeech.SpeechProgressEventArgs args)
			{
				seen[args.CurrentSentence]++;
				Assert.Equal(2, args.TotalSentences);
			}, delegate(TextToSpeech.SpeechCompletedEventArgs args) { done = args; completed.Set(); });
			Assert.True(completed.WaitOne(20000));
			Assert.Equal(new[] { 1, 1, 1 }, seen);
			Assert.False(done.Aborted);

			completed.Reset();
			English().PlayTextAsync("One. Two.", delegate(TextToSpeech.SpeechProgressEventArgs args) { args.Abort = args.CurrentSentence == 1; },
				delegate(TextToSpeech.SpeechCompletedEventArgs args) { done = args; completed.Set(); });
			Assert.True(completed.WaitOne(20000));
			Assert.True(done.Aborted);
			Assert.Null(done.Sentences);
		}

		[Fact]
		public void SpeechWithoutAUsableVoiceEndsWithoutSentences()
		{
			TextToSpeech unknown = English();
			unknown.Voice.Id = "none";
			foreach (TextToSpeech speech in new[] { new TextToSpeech(), unknown })
			{
				Task<Sentence[]> sentences = Task.Run(() => speech.GetAsSeparateSentences("Hello there."));
				Assert.True(sentences.Wait(20000));
				Assert.Null(sentences.Result);
			}
		}

		[Fact]
		public void LessonIsBuiltFromTwoSentences()
		{
			Sentence[] sentences = English().GetAsSeparateSentences("Good morning. How are you today?");
			byte[] second = File.ReadAllBytes(sentences[1].FileName);
			string lesson = Path.Combine(folder, "lesson.mff");
			MffBuilder builder = new MffBuilder(lesson, sentences);
			MffBuilder.MffCompletedEventArgs result = null;
			ManualResetEvent completed = new ManualResetEvent(false);
			builder.Completed += delegate(MffBuilder sender, MffBuilder.MffCompletedEventArgs args) { result = args; completed.Set(); };
			builder.BuildAsync();
			Assert.Throws<InvalidOperationException>(() => builder.BuildAsync());
			Assert.True(completed.WaitOne(20000));
			Assert.False(result.Aborted);
			Assert.Equal(lesson, result.Filename);

			// Read back as the player reads a lesson.
			CTimeline timeline = TestLessons.ReadLesson(lesson);
			TAnnotation[] audio = timeline.iAnnotations.Where(a => a.iType == TAnnotationType.TAudioAnnotation).ToArray();
			Assert.Equal(sentences.Select(s => (long)s.StartTime.TotalMilliseconds), audio.Select(a => a.iStartPos));
			Assert.Equal(second, File.ReadAllBytes(audio[1].iFilename));
			Assert.Equal(2, timeline.iAnnotations.Count(a => a.iType == TAnnotationType.TGuiAnnotation));
			Assert.Equal(2, timeline.iAnnotations.Single(a => a.iType == TAnnotationType.TSubtitle).iSubtitles.Count);
		}

		[Fact]
		public void LessonBuildAbortedFromProgressEndsWithoutFileAndMayStartAgain()
		{
			string lesson = Path.Combine(folder, "aborted.mff");
			MffBuilder builder = new MffBuilder(lesson, new[] { new Sentence { Text = "Hello.", FileName = Path.Combine(folder, "none.wav") } });
			builder.EncodeAsWma = false;
			int aborted = 0;
			builder.Progress += delegate(MffBuilder sender, MffBuilder.MffProgressEventArgs args) { args.Abort = true; };
			builder.Completed += delegate(MffBuilder sender, MffBuilder.MffCompletedEventArgs args) { aborted += args.Aborted ? 1 : 0; };
			builder.Build();
			builder.Build();
			Assert.Equal(2, aborted);
			Assert.False(File.Exists(lesson));
		}

		[Fact]
		public void SettingsDialogListsVoicesPreviewsAndHandsOnTheSettings()
		{
			TTSSetting settings = new TTSSetting();
			settings.Text = "Hello there.";
			settings.Voice = "gmw/en-US";
			frmTTSSettings form = new frmTTSSettings(ref settings, true, folder);
			TTSSetting changed = null;
			string requested = null;
			form.eSettingsChanged += delegate(ref TTSSetting s) { changed = s; };
			form.eSpeechGenerationRequest += delegate(string text) { requested = text; };
			form.Show();
			Application.DoEvents();
			ComboBox voices = (ComboBox)form.Controls["cboVoices"];
			Assert.Equal(new DefaultVoiceProvider().GetAvailableVoices().Length, voices.Items.Count);
			Assert.Equal("gmw/en-US", voices.SelectedValue);

			File.Delete(Speakers);
			Button play = (Button)form.Controls["btnPlay"];
			play.PerformClick();
			Assert.False(form.Controls["btnNext"].Enabled);
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!form.Controls["btnNext"].Enabled && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(form.Controls["btnNext"].Enabled);
			Assert.InRange(Seconds(Speakers), 0.5, 3);

			((Button)form.Controls["btnNext"]).PerformClick();
			Assert.Equal("Hello there.", requested);
			Assert.Equal("gmw/en-US", changed.Voice);
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void SettingsDialogOpensWithoutSettings()
		{
			frmTTSSettings form = new frmTTSSettings();
			form.Show();
			Application.DoEvents();
			Assert.NotEqual(0, ((ComboBox)form.Controls["cboVoices"]).Items.Count);
			form.Close();
		}
	}
}
