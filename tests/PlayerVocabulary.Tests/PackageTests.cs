using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NCommon;
using NSubtitles;
using NTimeline;
using NXmlParser;
using Xunit;

namespace PlayerVocabulary.Tests
{
	/// <summary>
	/// A host for CXmlParser as MffBuilder and the player drive it: the annotations to write, the
	/// file name property, and the calls it answers.
	/// </summary>
	class PackageHost : ITimelineOwner
	{
		public List<TAnnotation> Annotations = new List<TAnnotation>();
		public string File;
		public long Index;
		public long ErrorCode = -1;
		public List<string> Calls = new List<string>();
		public List<KeyValuePair<TError, TEventCall>> Answers = new List<KeyValuePair<TError, TEventCall>>();
		public List<TEventCall> ReCalls = new List<TEventCall>();
		public ManualResetEvent Done = new ManualResetEvent(false);

		public CXmlParser Parser(CTimeline aTimeline)
		{
			CXmlParser parser = new CXmlParser(new XmlParserCallBack(Callback), aTimeline);
			parser.GetPropertyInt += delegate(TProperty p) { return p == TProperty.TPropIntCountOfAnnotation ? Annotations.Count : 0; };
			parser.SetPropertyInt += delegate(TProperty p, long v)
			{
				if (p == TProperty.TPropIntExportAnnotationIndex) Index = v;
				if (p == TProperty.TPropIntErrorCode) { ErrorCode = v; Done.Set(); }
			};
			parser.GetPropertyString += delegate(TProperty p) { return p == TProperty.TPropStringFileName ? File : ""; };
			parser.SetPropertyString += delegate(TProperty p, string v) { };
			parser.EventCallback += delegate(TEventCallback c) { };
			parser.GetPropertyAnnotation += delegate(TProperty p, TAnnotationPropertyType t) { return p == TProperty.TPropAnnotationIndex ? Annotations[(int)Index] : new TAnnotation(); };
			parser.ReEventCall += delegate(TEventCall c)
			{
				ReCalls.Add(c);
				if (c == TEventCall.TReqRestart) Done.Set();
				return TError.TNone;
			};
			return parser;
		}

		void Callback(TError aError, TEventCall aEventCall)
		{
			Answers.Add(new KeyValuePair<TError, TEventCall>(aError, aEventCall));
		}

		public void StartMicRecord() { Calls.Add("StartMic"); }
		public void StopMicRecord() { Calls.Add("StopMic"); }
		public void StartVoipRecord() { Calls.Add("StartVoip"); }
		public void StopVoipRecord() { Calls.Add("StopVoip"); }
	}

	public class PackageTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "vocab-package-" + Guid.NewGuid().ToString("N"));

		public PackageTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Fact]
		public void LessonPackageWithTwoAnnotationsIsWrittenAndReadBack()
		{
			string sound = Path.Combine(folder, "sentence1.wav");
			System.IO.File.WriteAllBytes(sound, new byte[] { 82, 73, 70, 70, 1, 2, 3, 4 });
			TAnnotation audio = CCommon.AnnotationConstruct();
			audio.iId = 0;
			audio.iType = TAnnotationType.TAudioAnnotation;
			audio.iAVQTrackType = TAVQTrackType.TAudioTrack;
			audio.iEffect = TAnnotationEffect.autocontinue;
			audio.iStartPos = 1500;
			audio.iPeriod = 3723004;
			audio.iFilename = sound;
			TAnnotation subtitle = CCommon.AnnotationConstruct();
			subtitle.iId = 1;
			subtitle.iType = TAnnotationType.TSubtitle;
			subtitle.iEffect = TAnnotationEffect.cont;
			subtitle.iSubtitles.Add(0, 1200, "Hello");
			subtitle.iSubtitles.Add(1500, 2750, "Good bye");

			// Written as MffBuilder asks for it, read as the player asks for it.
			PackageHost writer = new PackageHost();
			writer.File = Path.Combine(folder, "lesson.mff");
			writer.Annotations.Add(audio);
			writer.Annotations.Add(subtitle);
			CXmlParser parser = writer.Parser(null);
			parser.SetEventCall(TEventCall.TReqAborting);
			parser.EventCall();
			Assert.True(writer.Done.WaitOne(10000));
			Assert.Equal(new KeyValuePair<TError, TEventCall>(TError.ENoError, TEventCall.EventCall_Save), Assert.Single(writer.Answers));
			Assert.Equal(TEventCall.call_smccplugin_finished, Assert.Single(writer.ReCalls));

			PackageHost reader = new PackageHost();
			reader.File = writer.File;
			CTimeline timeline = new CTimeline(reader);
			parser = reader.Parser(timeline);
			parser.SetEventCall(TEventCall.EventCall_Load);
			parser.EventCall();
			Assert.True(reader.Done.WaitOne(10000));
			Assert.Equal(new KeyValuePair<TError, TEventCall>(TError.ENoError, TEventCall.EventCall_Load), reader.Answers[0]);

			Assert.Equal(2, timeline.iAnnotations.Length);
			TAnnotation readAudio = timeline.iAnnotations[0];
			Assert.Equal(TAnnotationType.TAudioAnnotation, readAudio.iType);
			Assert.Equal(TAVQTrackType.TAudioTrack, readAudio.iAVQTrackType);
			Assert.Equal(TAnnotationEffect.autocontinue, readAudio.iEffect);
			Assert.Equal(1500, readAudio.iStartPos);
			Assert.Equal(3723004, readAudio.iPeriod);
			Assert.Equal("sentence1.wav", Path.GetFileName(readAudio.iFilename));
			Assert.NotEqual(sound, readAudio.iFilename);
			Assert.Equal(System.IO.File.ReadAllBytes(sound), System.IO.File.ReadAllBytes(readAudio.iFilename));
			TAnnotation readSubtitle = timeline.iAnnotations[1];
			Assert.Equal(TAnnotationType.AT_SUBTITLE, readSubtitle.iType);
			Assert.Equal(TAnnotationEffect.cont, readSubtitle.iEffect);
			Assert.Equal(2, readSubtitle.iSubtitles.Count);
			Assert.Equal("Good bye", readSubtitle.iSubtitles[1].Text);
			Assert.Equal(1500, readSubtitle.iSubtitles[1].Begin.Time);
			Assert.Equal(2750, readSubtitle.iSubtitles[1].End.Time);

			// The next load (here: an abort) removes the package folder the last load unpacked.
			parser.SetEventCall(TEventCall.call_smccplugin_abortprocess);
			parser.EventCall();
			Assert.False(System.IO.File.Exists(readAudio.iFilename));
		}

		[Fact]
		public void UnreadablePackagesAreReportedToTheHost()
		{
			string noDescriptor = Path.Combine(folder, "plain.mff");
			NZip.CZip.Zip(noDescriptor, "", new[] { typeof(PackageTests).Assembly.Location });
			foreach (string file in new[] { Path.Combine(folder, "missing.mff"), noDescriptor })
			{
				PackageHost host = new PackageHost();
				host.File = file;
				CTimeline timeline = new CTimeline(host);
				CXmlParser parser = host.Parser(timeline);
				parser.SetEventCall(TEventCall.EventCall_Load);
				parser.EventCall();
				Assert.True(host.Done.WaitOne(10000));
				Assert.Equal((long)TError.EUnsupportedFileFormat, host.ErrorCode);
				Assert.Equal(new KeyValuePair<TError, TEventCall>(TError.EUnsupportedFileFormat, TEventCall.EventCall_Load), host.Answers[0]);
				Assert.Empty(timeline.iAnnotations);
			}
		}
	}
}
