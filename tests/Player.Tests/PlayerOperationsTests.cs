using System;
using System.Collections.Generic;
using System.IO;
using EvbeVel;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;
using NCommon;
using NPlayerApi;
using WIN32API.CORE.WinMM;
using Xunit;

namespace Player.Tests
{
	/// <summary>The player as the client start joins it: IXVIRO's player operations on 003's player utility.</summary>
	[Collection("Media")]
	public class PlayerOperationsTests
	{
		readonly MediaFolder media;
		readonly List<string> calls = new List<string>();
		readonly List<TEventCallback> events = new List<TEventCallback>();

		public PlayerOperationsTests(MediaFolder aMedia)
		{
			media = aMedia;
		}

		bool Called(string aCall)
		{
			lock (calls) return calls.Contains(aCall);
		}

		/// <summary>A lesson package: a program track in two parts with a subtitle, saved by a player of its own.</summary>
		string Lesson(string aName)
		{
			string lesson = Path.Combine(media.Folder, aName + ".mff");
			CPlayerApi maker = new CPlayerApi();
			maker.SetPropertyString(TProperty.PropertyString_Filepath, media.Tones(aName + ".wav", 22050, 1, 1500, 9000));
			maker.EventCall(TEventCall.EventCall_Load);
			MediaFolder.Until(() => maker.iOpened);
			TAnnotation subtitle = CCommon.AnnotationConstruct();
			subtitle.iId = 1;
			subtitle.iType = TAnnotationType.TSubtitle;
			subtitle.iSubtitles.Add(300, 700, "Hello");
			maker.SetPropertyAnnotation(TProperty.PropertyString_CurrentAnnotationString, subtitle, TAnnotationPropertyType.PropertyAnnotation_String);
			TAnnotation second = CCommon.AnnotationConstruct();
			second.iId = 2;
			second.iType = TAnnotationType.TAudioAnnotation;
			second.iAVQTrackType = TAVQTrackType.TAudioTrack;
			second.iFilename = media.Tones(aName + "2.wav", 22050, 1, 1000, 9000);
			second.iStartPos = 1500;
			second.iPeriod = 1000;
			maker.SetPropertyAnnotation(TProperty.PropertyString_CurrentAnnotationString, second, TAnnotationPropertyType.PropertyAnnotation_String);
			maker.SetPropertyString(TProperty.PropertyString_Filepath, lesson);
			maker.EventCall(TEventCall.EventCall_Save);
			MediaFolder.Until(() => File.Exists(lesson) && !maker.saving);
			maker.EventCall(TEventCall.EventCall_Close);
			maker.Dispose();
			return lesson;
		}

		StateManager Manager()
		{
			SYNEVELUtilityInfoBag topology = new SYNEVELUtilityInfoBag();
			topology.CMMAdd(new SYNEVELUtilityInfo((int)Utility.Study));
			topology.CMMAdd(new SYNEVELUtilityInfo((int)etUtilType.SYNEVEL_UTIL_AUDIO));
			topology.CMMAdd(new SYNEVELUtilityInfo((int)etUtilType.SYNEVEL_UTIL_PLAYER));
			StateManager manager = new StateManager();
			manager.Initialize(topology, false);
			return Heard(manager);
		}

		/// <summary>Notes the annotation calls and events of a_Manager's player.</summary>
		StateManager Heard(StateManager a_Manager)
		{
			a_Manager.MultimediaClient.m_ePlayerAnnotationCallback += delegate(TAnnotationCallType type, ref TAnnotation a)
			{
				lock (calls) calls.Add(type + " " + a.iId);
				return 0;
			};
			a_Manager.MultimediaClient.m_ePlayerEventCallback += delegate(TEventCallback e)
			{
				lock (events) events.Add(e);
				return 0;
			};
			return a_Manager;
		}

		[Fact]
		public void ALessonOpensPlaysItsAnnotationsAndTheStudentsRecordingIsSaved()
		{
			Directory.CreateDirectory(SoundDevices.Folder);
			File.Copy(media.Tones("voice.wav", 22050, 1, 3000, 6000), Path.Combine(SoundDevices.Folder, "Microphone.wav"), true);
			string lesson = Lesson("played");
			StateManager manager = Manager();
			IPlayerOperations player = manager.PlayerOperations;
			TError error = TError.ENoError;
			TGraphData levels = new TGraphData();

			// The client's word "player <lesson>": its form opens the lesson, plays it with the student recorded and saves the recording.
			using (StudyClient.PlayerForm form = new StudyClient.PlayerForm(player, manager.MultimediaClient, lesson))
			{
				form.Show();
				// The player's data updates: the lesson opened, its level graph, the end of its play, the recording saved.
				MediaFolder.Until(() => { lock (events) return events.FindAll(e => e == TEventCallback.EventCallback_DataUpdate).Count >= 4; });
			}
			Assert.True(Called("EStart 1") && Called("EEnd 1") && Called("EEnd 2"));
			player.GetStudentTrackGraphData(ref levels);
			Assert.True(levels.iData.Length > 5 && levels.iData[2] > 5000);
			string recording = null;
			player.GetPropertyString(TProperty.PropertyString_Filepath, ref recording);
			recording = Path.Combine(Path.GetDirectoryName(recording), "played_student.wav");
			Assert.InRange(MediaFolder.Milliseconds(recording), 2300, 2900);
			player.EventCall(TEventCall.EventCall_Close, ref error);
		}

		[Fact]
		public void TheTutorOpensAndPlaysALessonOnTheStudentsPlayer()
		{
			string lesson = Lesson("remote");
			using (TestClassroom c = new TestClassroom(29300, etUtilType.SYNEVEL_UTIL_AUDIO, etUtilType.SYNEVEL_UTIL_PLAYER))
			{
				StateManager tutor = c.Tutor, student = Heard(c.Student);
				IUser studentUser = c.StudentUser;
				IClassRoom room = c.TutorRoom;

				PropertyBag properties = new PropertyBag();
				properties.SetProperty(TProperty.PropertyString_Filepath.ToString(), lesson);
				Assert.True(tutor.PlayerOperations.SetProperties(room, studentUser, properties));
				Assert.True(tutor.PlayerOperations.EventCall(room, studentUser, TEventCall.EventCall_Load));
				TGraphData levels = new TGraphData();
				MediaFolder.Until(() => { student.PlayerOperations.GetGraphData(ref levels); return Called("ECreated 1") && levels.iData != null; });
				tutor.PlayerOperations.EventCall(room, studentUser, TEventCall.EventCall_Play);
				MediaFolder.Until(() => Called("EStart 1"));
				long position = 0;
				student.PlayerOperations.GetPropertyInt(TProperty.PropertyInt_CurrentPosition, ref position);
				Assert.True(position > 0);
				student.PlayerOperations.EventCall(room, studentUser, TEventCall.EventCall_Close);
			}
		}
	}
}
