using System.Collections.Generic;
using System.Threading;
using NCommon;
using NTimeline;
using Xunit;

// The timers these tests watch run on the thread pool: one test at a time keeps them on time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlayerVocabulary.Tests
{
	public class TimelineTests
	{
		long position;
		readonly List<string> calls = new List<string>();
		readonly PackageHost owner = new PackageHost();

		CTimeline Timeline()
		{
			CTimeline timeline = new CTimeline(owner);
			timeline.GetPropertyInt += delegate(TProperty p)
			{
				if (p == TProperty.PropertyInt_CurrentPosition) return Interlocked.Read(ref position);
				if (p == TProperty.PropertyInt_TimerInterval) return 20;
				return p == TProperty.PropertyInt_AnnotationsEnabled ? 1 : 0;
			};
			timeline.AnnotationCall += delegate(TAnnotationCallType t, ref TAnnotation a)
			{
				lock (calls) calls.Add(t + " " + a.iId + " " + a.iData);
			};
			timeline.EventCallback += delegate(TEventCallback c) { lock (calls) calls.Add(c.ToString()); };
			timeline.Init();
			return timeline;
		}

		void MoveTo(long aPosition)
		{
			Interlocked.Exchange(ref position, aPosition);
			Thread.Sleep(150);
		}

		[Fact]
		public void AnnotationsStartAndEndAsThePositionMoves()
		{
			CTimeline timeline = Timeline();
			TAnnotation image = CCommon.AnnotationConstruct();
			image.iId = 1;
			image.iType = TAnnotationType.EAnnotationTypeImage;
			image.iStartPos = 1000;
			image.iPeriod = 500;
			image.iData = "picture";
			TAnnotation subtitle = CCommon.AnnotationConstruct();
			subtitle.iId = 2;
			subtitle.iType = TAnnotationType.EAnnotationTypeSubtitle;
			subtitle.iSubtitles.Add(1200, 1300, "Hi");
			subtitle.iSubtitles.Add(1300, 2000, "there");
			timeline.AddAnnotation(image);
			timeline.AddAnnotation(subtitle);
			MoveTo(500);
			MoveTo(1250);
			MoveTo(1600);
			MoveTo(2500);
			timeline.Dispose();
			Assert.Equal(new[] { "ECreated 1 picture", "ECreated 2 ", "EStart 1 picture", "EStart 2 Hi", "EEnd 1 picture", "EEnd 2 Hi", "EStart 2 there", "EEnd 2 there" }, calls);
			Assert.Equal(subtitle.iId, timeline.GetAnnotation(2).iId);
			Assert.Equal(-1, timeline.GetAnnotation(3).iId);
		}

		[Fact]
		public unsafe void CaptureIsASpeakTakeThatStopEnds()
		{
			CTimeline timeline = Timeline();
			MoveTo(4000);
			// 44100 Hz stereo 16-bit: 176400 bytes a second, so two blocks of 8820 bytes are 50 ms each.
			short[] samples = new short[8820];
			samples[1] = -3000;
			samples[8819] = 200;
			fixed (short* data = samples)
			{
				timeline.OnAudioCaptureStreamData((sbyte*)data, 8820, 44100);
				timeline.OnAudioCaptureStreamData((sbyte*)(data + 4410), 8820, 44100);
			}
			timeline.DoFeatureStop();
			timeline.Dispose();
			Assert.Equal(1, timeline.iSpeakCount);
			Assert.Equal(new short[] { 3000, 200 }, timeline.iSTGraphData.iData);
			Assert.Equal(4000, timeline.GetSTGraphInfo(0).iSeekPos);
			Assert.Equal(100, timeline.GetSTGraphInfo(0).iPeriod);
			Assert.Equal(new[] { "StopMic" }, owner.Calls);
			Assert.Equal(new[] { "EventCallback_StopRecording" }, calls);
		}
	}
}
