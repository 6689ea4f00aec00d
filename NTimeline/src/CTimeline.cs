using System;
using System.Collections;
using System.Timers;
using NCommon;
using NSubtitles;

namespace NTimeline
{
	/// <summary>
	/// The lesson's timeline: the annotations on their tracks, indexed by their id, and the
	/// position moving over them. Every TimerInterval milliseconds it reads the owner's
	/// CurrentPosition and calls AnnotationCall with EStart and EEnd as items (and each line of a
	/// subtitle list) begin and end there, then sends EventTimelineInfo. Capture stream data is the
	/// student's recording: it counts a speak take and fills the student track's level graph.
	/// </summary>
	public class CTimeline : IDisposable
	{
		public annotationcalldelegate AnnotationCall;
		public eventcallbackdelegate EventCallback;
		public timelineinfoeventdelegate EventTimelineInfo;
		public getpropertyintdelegate GetPropertyInt;
		public setpropertyintdelegate SetPropertyInt;
		public getpropertystringdelegate GetPropertyString;
		public setpropertystringdelegate SetPropertyString;
		public getpropertyannotationdelegate GetPropertyAnnotation;
		public setpropertyannotationdelegate SetPropertyAnnotation;
		public setpropertyptgraphinfo SetPropertyPTGraphInfo;
		public setpropertystgraphinfo SetPropertySTGraphInfo;

		public TAnnotation[] iAnnotations;
		public TGraphData iPTGraphData;
		public TGraphData iSTGraphData;
		public float iPlayRate;
		public long iSpeakCount;
		public bool debugging;

		private ITimelineOwner iOwner;
		private Timer iTimer;
		private bool iMoving;
		// Per annotation: -2 not showing, -1 showing, >= 0 the subtitle line showing.
		private int[] iShowing;
		// Per annotation: stored at its id (the slots between stored ones are empty).
		private bool[] iStored;
		private ArrayList iPauseBookmarks;
		private ArrayList iTakes;
		private bool iMicRecording;
		private bool iVoipRecording;

		public CTimeline(ITimelineOwner aOwner)
		{
			iOwner = aOwner;
			iPlayRate = 1f;
			iTakes = new ArrayList();
			iPauseBookmarks = new ArrayList();
			Clear();
			iTimer = new Timer(350);
			iTimer.Elapsed += new ElapsedEventHandler(OnTimer);
		}

		public void Init()
		{
			lock (this)
			{
				Clear();
				iTakes.Clear();
				iPauseBookmarks.Clear();
				iSTGraphData = new TGraphData();
				iPTGraphData = new TGraphData();
			}
			long interval = Property(TProperty.PropertyInt_TimerInterval);
			iTimer.Interval = interval > 0 ? interval : 350;
			iTimer.Enabled = true;
		}

		public void SetAnnotation(short aIndex, TAnnotation aAnnotation)
		{
			lock (this)
			{
				Store(aIndex, aAnnotation);
			}
		}

		/// <summary>
		/// Puts the annotation at its id and announces it with ECreated, keeping what the owner
		/// sets in it (the form that shows it).
		/// </summary>
		public void AddAnnotation(TAnnotation aAnnotation)
		{
			lock (this)
			{
				Store(aAnnotation.iId, aAnnotation);
				if (AnnotationCall != null)
				{
					AnnotationCall(TAnnotationCallType.ECreated, ref iAnnotations[aAnnotation.iId]);
				}
			}
		}

		public TAnnotation GetAnnotation(short aIndex)
		{
			lock (this)
			{
				if (aIndex >= 0 && aIndex < iAnnotations.Length)
				{
					return iAnnotations[aIndex];
				}
			}
			TAnnotation annotation = CCommon.AnnotationConstruct();
			annotation.iId = -1;
			return annotation;
		}

		/// <summary>
		/// The stretch of annotation aIndex's media that its level graph covers.
		/// </summary>
		public TAnnotationGraphInfo GetGraphInfo(short aIndex)
		{
			TAnnotation annotation = GetAnnotation(aIndex);
			TAnnotationGraphInfo info = new TAnnotationGraphInfo();
			info.iSeekPos = annotation.iSeekPosition;
			info.iPeriod = annotation.iPeriod;
			return info;
		}

		/// <summary>
		/// Where the student's take aIndex lies on the timeline.
		/// </summary>
		public TAnnotationGraphInfo GetSTGraphInfo(short aIndex)
		{
			lock (this)
			{
				if (aIndex >= 0 && aIndex < iTakes.Count)
				{
					return (TAnnotationGraphInfo)iTakes[aIndex];
				}
			}
			return new TAnnotationGraphInfo();
		}

		public void EnablePauseBookmark(long start, long end)
		{
			lock (this)
			{
				iPauseBookmarks.Add(new long[] { start, end });
			}
		}

		public void DisablePauseBookmarks()
		{
			lock (this)
			{
				iPauseBookmarks.Clear();
			}
		}

		/// <summary>
		/// Ends what is showing and stops the recordings that are running.
		/// </summary>
		public void DoFeatureStop()
		{
			lock (this)
			{
				for (int index = 0; index < iAnnotations.Length; index++)
				{
					if (iShowing[index] != -2)
					{
						End(index);
					}
				}
			}
			bool recording = iMicRecording || iVoipRecording;
			if (iMicRecording && iOwner != null)
			{
				iOwner.StopMicRecord();
			}
			if (iVoipRecording && iOwner != null)
			{
				iOwner.StopVoipRecord();
			}
			iMicRecording = false;
			iVoipRecording = false;
			if (recording && EventCallback != null)
			{
				EventCallback(TEventCallback.EventCallback_StopRecording);
			}
		}

		/// <summary>
		/// The student's takes are saved: the next capture starts a new take graph.
		/// </summary>
		public void DoFeatureSaved()
		{
			lock (this)
			{
				iTakes.Clear();
			}
		}

		/// <summary>
		/// Ends what is showing and empties the timeline.
		/// </summary>
		public void DoFeatureClear()
		{
			DoFeatureStop();
			lock (this)
			{
				Clear();
				iTakes.Clear();
				iSTGraphData = new TGraphData();
				iPTGraphData = new TGraphData();
			}
		}

		public unsafe void OnAudioCaptureStreamData(sbyte* aData, uint aBytes, int aSampleRate)
		{
			lock (this)
			{
				if (!iMicRecording)
				{
					iMicRecording = true;
					iSpeakCount++;
					TAnnotationGraphInfo take = new TAnnotationGraphInfo();
					take.iSeekPos = Property(TProperty.PropertyInt_CurrentPosition);
					iTakes.Add(take);
					iSTGraphData = new TGraphData();
					iSTGraphData.iStartPos = take.iSeekPos;
					iSTGraphData.iData = new short[0];
				}
				TAnnotationGraphInfo info = (TAnnotationGraphInfo)iTakes[iTakes.Count - 1];
				info.iPeriod += Milliseconds(aBytes, aSampleRate);
				iTakes[iTakes.Count - 1] = info;
				short[] levels = new short[iSTGraphData.iData.Length + 1];
				iSTGraphData.iData.CopyTo(levels, 0);
				levels[levels.Length - 1] = Peak((short*)aData, aBytes / 2);
				iSTGraphData.iData = levels;
				iSTGraphData.iPeriod = info.iPeriod;
				if (SetPropertySTGraphInfo != null)
				{
					SetPropertySTGraphInfo(TProperty.PropertyST_ShortGraph, info);
				}
			}
		}

		public unsafe void OnAudioPlaybackStreamData(sbyte* aData, uint aBytes, int aSampleRate)
		{
			iVoipRecording = true;
		}

		public void Dispose()
		{
			iTimer.Enabled = false;
			iTimer.Dispose();
		}

		private void OnTimer(object aSender, ElapsedEventArgs aArgs)
		{
			if (iMoving || GetPropertyInt == null)
			{
				return;
			}
			iMoving = true;
			try
			{
				Move(GetPropertyInt(TProperty.PropertyInt_CurrentPosition));
			}
			finally
			{
				iMoving = false;
			}
		}

		private void Move(long aPosition)
		{
			TimelineInfo info = new TimelineInfo();
			bool pause = false;
			lock (this)
			{
				bool enabled = Property(TProperty.PropertyInt_AnnotationsEnabled) != 0;
				for (int index = 0; index < iAnnotations.Length; index++)
				{
					int line = enabled && iStored[index] ? Showing(iAnnotations[index], aPosition) : -2;
					if (line != iShowing[index])
					{
						if (iShowing[index] != -2)
						{
							End(index);
						}
						if (line != -2)
						{
							pause |= iAnnotations[index].iType == TAnnotationType.TGuiAnnotation && Pauses(iAnnotations[index].iStartPos);
							Start(index, line);
						}
					}
					info.iLength = Math.Max(info.iLength, iAnnotations[index].iStartPos + Math.Max(iAnnotations[index].iPeriod, 0));
				}
				info.iPosition = aPosition;
			}
			if (pause)
			{
				DoFeatureStop();
			}
			if (EventTimelineInfo != null)
			{
				EventTimelineInfo(info);
			}
		}

		/// <summary>
		/// -2 when the annotation is not showing at aPosition, -1 when it is, or the index of the
		/// subtitle line showing. A period of 0 or less runs to the end of the lesson.
		/// </summary>
		private int Showing(TAnnotation aAnnotation, long aPosition)
		{
			if (aAnnotation.iType == TAnnotationType.EAnnotationTypeSubtitle && aAnnotation.iSubtitles != null)
			{
				for (int line = 0; line < aAnnotation.iSubtitles.Count; line++)
				{
					Subtitle subtitle = aAnnotation.iSubtitles[line];
					if (subtitle.Begin.Time <= aPosition && aPosition < subtitle.End.Time)
					{
						return line;
					}
				}
				return -2;
			}
			if (aPosition < aAnnotation.iStartPos)
			{
				return -2;
			}
			if (aAnnotation.iPeriod > 0 && aPosition >= aAnnotation.iStartPos + aAnnotation.iPeriod)
			{
				return -2;
			}
			return -1;
		}

		private bool Pauses(long aStart)
		{
			for (int index = 0; index < iPauseBookmarks.Count; index++)
			{
				long[] range = (long[])iPauseBookmarks[index];
				if (range[0] <= aStart && aStart <= range[1])
				{
					return true;
				}
			}
			return false;
		}

		private void Start(int aIndex, int aLine)
		{
			iShowing[aIndex] = aLine;
			if (aLine >= 0)
			{
				TAnnotation line = iAnnotations[aIndex];
				line.iData = line.iSubtitles[aLine].Text;
				Call(TAnnotationCallType.EStart, ref line);
				return;
			}
			Call(TAnnotationCallType.EStart, ref iAnnotations[aIndex]);
		}

		private void End(int aIndex)
		{
			int line = iShowing[aIndex];
			iShowing[aIndex] = -2;
			if (line >= 0 && line < iAnnotations[aIndex].iSubtitles.Count)
			{
				TAnnotation ended = iAnnotations[aIndex];
				ended.iData = ended.iSubtitles[line].Text;
				Call(TAnnotationCallType.EEnd, ref ended);
				return;
			}
			Call(TAnnotationCallType.EEnd, ref iAnnotations[aIndex]);
		}

		private void Call(TAnnotationCallType aCallType, ref TAnnotation aAnnotation)
		{
			if (AnnotationCall != null)
			{
				AnnotationCall(aCallType, ref aAnnotation);
			}
		}

		private void Store(short aIndex, TAnnotation aAnnotation)
		{
			if (aIndex >= iAnnotations.Length)
			{
				TAnnotation[] annotations = new TAnnotation[aIndex + 1];
				int[] showing = new int[aIndex + 1];
				iAnnotations.CopyTo(annotations, 0);
				for (int index = 0; index < showing.Length; index++)
				{
					showing[index] = index < iShowing.Length ? iShowing[index] : -2;
				}
				iAnnotations = annotations;
				iShowing = showing;
				Array.Resize(ref iStored, aIndex + 1);
			}
			iAnnotations[aIndex] = aAnnotation;
			iStored[aIndex] = true;
			if (SetPropertyInt != null)
			{
				SetPropertyInt(TProperty.TPropIntCountOfAnnotation, iAnnotations.Length);
			}
		}

		private void Clear()
		{
			iAnnotations = new TAnnotation[0];
			iShowing = new int[0];
			iStored = new bool[0];
			if (SetPropertyInt != null)
			{
				SetPropertyInt(TProperty.TPropIntCountOfAnnotation, 0);
			}
		}

		private long Property(TProperty aProperty)
		{
			return GetPropertyInt != null ? GetPropertyInt(aProperty) : 0;
		}

		private long Milliseconds(uint aBytes, int aSampleRate)
		{
			long channels = Property(TProperty.PropertyInt_Channels);
			long bits = Property(TProperty.PropertyInt_BitsPerSample);
			long bytesPerSecond = aSampleRate * (channels > 0 ? channels : 2) * (bits > 0 ? bits : 16) / 8;
			return bytesPerSecond > 0 ? aBytes * 1000L / bytesPerSecond : 0;
		}

		private static unsafe short Peak(short* aSamples, uint aCount)
		{
			int peak = 0;
			for (uint index = 0; index < aCount; index++)
			{
				peak = Math.Max(peak, Math.Abs((int)aSamples[index]));
			}
			return (short)Math.Min(peak, short.MaxValue);
		}
	}
}
