using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NCommon;
using NPlayerApi;
using WIN32API.CORE.WinMM;
using Xunit;

namespace Player.Tests
{
	/// <summary>The host's audio source as 003 makes it of its audio engine (001): capture goes to the receiver.</summary>
	class EngineSource : EvbeVel.IExternalAudioSource
	{
		readonly CAudioInterface audio = new CAudioInterface(null);
		EvbeVel.IExternalAudioReceiver receiver;

		public void setExternalAudioReceiver(EvbeVel.IExternalAudioReceiver aReceiver) { receiver = aReceiver; }
		public void removeExternalAudioReceiver(EvbeVel.IExternalAudioReceiver aReceiver) { }
		public void StartExternalCaptureStream() { audio.StartRecord(2, "", true, receiver); }
		public void StopExternalCaptureStream() { audio.StopRecord(2); }
		public void StartExternalPlaybackStream() { audio.StartRecord(1, "Speakers", false, receiver); }
		public void StopExternalPlaybackStream() { audio.StopRecord(1); }
		public string GetActivePlaybackDevice() { return "Speakers"; }
	}

	[Collection("Media")]
	public class NPlayerApiTests : IDisposable
	{
		readonly MediaFolder media;
		readonly CPlayerApi player = new CPlayerApi();
		readonly List<string> calls = new List<string>();
		readonly List<TEventCallback> events = new List<TEventCallback>();

		public NPlayerApiTests(MediaFolder aMedia)
		{
			media = aMedia;
			player.AnnotationCallback += delegate(TAnnotationCallType type, ref TAnnotation a)
			{
				lock (calls) calls.Add(type + " " + a.iId + (type == TAnnotationCallType.EStart && a.iType == TAnnotationType.TSubtitle ? " " + a.iData : ""));
			};
			player.EventCallback += delegate(TEventCallback e) { lock (events) events.Add(e); };
		}

		public void Dispose()
		{
			player.EventCall(TEventCall.EventCall_Close);
			player.Dispose();
		}

		bool Called(string aCall)
		{
			lock (calls) return calls.Contains(aCall);
		}

		TError Open(string aFile)
		{
			player.SetPropertyString(TProperty.PropertyString_Filepath, aFile);
			TError error = player.EventCall(TEventCall.EventCall_Load);
			MediaFolder.Until(() => player.iOpened || error != TError.ENoError);
			return error;
		}

		[Fact]
		public void ALessonIsSavedOpenedAndPlayedWithItsAnnotationsAndSound()
		{
			string speakers = Path.Combine(SoundDevices.Folder, "Speakers.wav");
			Assert.Equal(TError.ENoError, Open(media.Tones("program.wav", 22050, 1, 1000, 9000)));
			TAnnotation subtitle = CCommon.AnnotationConstruct();
			subtitle.iId = 1;
			subtitle.iType = TAnnotationType.TSubtitle;
			subtitle.iSubtitles.Add(300, 700, "Hello");
			player.SetPropertyAnnotation(TProperty.PropertyString_CurrentAnnotationString, subtitle, TAnnotationPropertyType.PropertyAnnotation_String);
			string lesson = Path.Combine(media.Folder, "lesson.mff");
			player.SetPropertyString(TProperty.PropertyString_Filepath, lesson);
			player.EventCall(TEventCall.EventCall_Save);
			MediaFolder.Until(() => File.Exists(lesson) && !player.saving);

			player.EventCall(TEventCall.EventCall_Close);
			lock (calls) calls.Clear();
			Assert.Equal(TError.ENoError, Open(lesson));
			MediaFolder.Until(() => Called("ECreated 0") && Called("ECreated 1"));
			MediaFolder.Until(() => player.GraphData().iData != null);
			Assert.Equal(100, player.GraphData().iData.Length);

			player.EventCall(TEventCall.EventCall_Play);
			MediaFolder.Until(() => player.GetPropertyInt(TProperty.PropertyInt_CurrentPosition) >= 1000 && Called("EEnd 0"));
			Assert.True(Called("EStart 0") && Called("EStart 1 Hello") && Called("EEnd 1"));
			// The program track plays, as 16-bit stereo, from where the timeline started it (it looks every 350 ms).
			using (WaveReader played = new WaveReader(speakers, false))
			{
				Assert.Equal(22050, played.SampleRate);
				Assert.Equal(2, played.Channels);
				Assert.InRange(played.Length, 22050 * 4 / 2, 22050 * 4);
			}
		}
	
		[Fact]
		public void TheStudentIsRecordedBesideTheProgramAndTheRecordingIsSaved()
		{
			Directory.CreateDirectory(SoundDevices.Folder);
			File.Copy(media.Tones("voice.wav", 22050, 1, 3000, 6000), Path.Combine(SoundDevices.Folder, "Microphone.wav"), true);
			player.iReceiver = new EngineSource();
			string program = media.Tones("recorded.wav", 22050, 1, 1500, 9000);
			Assert.Equal(TError.ENoError, Open(program));

			player.EventCall(TEventCall.EventCall_Record);
			MediaFolder.Until(() => player.GetPropertyInt(TProperty.PropertyInt_CurrentPosition) >= 800);
			player.EventCall(TEventCall.EventCall_Stop);
			TGraphData levels = player.STGraphData();
			Assert.True(levels.iData.Length > 5 && levels.iData[2] > 5000);
			Assert.InRange(levels.iPeriod, 600, 1200);

			player.EventCall(TEventCall.EventCall_SaveRecording);
			MediaFolder.Until(() => !player.saving);
			Assert.Equal(Path.Combine(media.Folder, "recorded_student.wav"), player.iRecordedVoip);
			using (WaveReader saved = new WaveReader(player.iRecordedVoip, false))
			{
				Assert.Equal(44100, saved.SampleRate);
				Assert.Equal(2, saved.Channels);
				Assert.InRange(saved.Length * 1000 / saved.BytesPerSecond, 600, 1300);
			}
		}
	
		[Fact]
		public void FilesThePlayerCantOpenOrTheUserMayNotOpenAreRefused()
		{
			string text = Path.Combine(media.Folder, "notes.txt");
			File.WriteAllText(text, "no media");
			Assert.Equal(TError.EUnsupportedFileFormat, Open(text));
			Assert.False(player.iOpened);
			Assert.Equal((long)TError.EUnsupportedFileFormat, player.GetPropertyInt(TProperty.PropertyInt_LastError));
			Assert.Contains(TEventCallback.EventCallback_DirectXError, events);

			// A lesson for the users "anna" and "ben" opens for ben, not for carl.
			Assert.Equal(TError.ENoError, Open(media.Tones("private.wav", 22050, 1, 300, 9000)));
			player.SetPropertyString(TProperty.PropertyString_FileUserIds, "anna||ben");
			string lesson = Path.Combine(media.Folder, "private.mff");
			player.SetPropertyString(TProperty.PropertyString_Filepath, lesson);
			player.EventCall(TEventCall.EventCall_Save);
			MediaFolder.Until(() => File.Exists(lesson) && !player.saving);
			player.SetPropertyString(TProperty.PropertyString_userid, "ben");
			Assert.Equal(TError.ENoError, Open(lesson));
			player.SetPropertyString(TProperty.PropertyString_userid, "carl");
			lock (events) events.Clear();
			player.SetPropertyString(TProperty.PropertyString_Filepath, lesson);
			player.EventCall(TEventCall.EventCall_Load);
			MediaFolder.Until(() => events.Contains(TEventCallback.EventCallback_FileClosed));
			Assert.False(player.iOpened);
			Assert.Equal(0, player.GetPropertyInt(TProperty.TPropIntCountOfAnnotation));
		}
	}
}
