/*
 * The player API's other half: construction, the event calls of the host and of the parts (load, save and close a
 * lesson, open its graph, play, pause, stop, record, speak, repeat, recap, save the student's recording, DVD control),
 * the annotation calls that start and stop an annotation's media and reach the host, the annotation properties, the
 * play clock that moves the position over the timeline, and the student's takes written to WAV as they come.
 */
namespace NPlayerApi
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Threading;
	using System.Timers;
	using System.Windows.Forms;
	using NCommon;
	using NDirectX;
	using NDxCdController;
	using NDxShHelper;
	using NDxsPlay;
	using NXmlParser;
	using Microsoft.DirectX.DirectSound;

	public partial class CPlayerApi
	{
		/// <summary>The media of the annotations that are showing, by annotation id.</summary>
		private Hashtable iMedia = Hashtable.Synchronized(new Hashtable());
		private System.Timers.Timer playtimer;
		private Stopwatch playclock = new Stopwatch();
		private long playfrom;
		private long playposition;
		private bool playing;
		private bool repeating;
		private bool recording;
		/// <summary>The pauses of the program track (timeline positions), found with its level graph.</summary>
		private ArrayList iRecapPositions = new ArrayList();
		private NTimeline.CTimeline parsertimeline;

		public CPlayerApi() : this(null, null)
		{
		}

		/// <summary>
		/// aReceiver is the audio source that records the student (the host's audio engine); aGuiForm the form for the
		/// player's windows. Call on the host's window thread: the player's queue runs on its messages.
		/// </summary>
		public CPlayerApi(EvbeVel.IExternalAudioSource aReceiver, Form aGuiForm)
		{
			int count = 0;
			foreach (int value in Enum.GetValues(typeof(TProperty)))
			{
				count = Math.Max(count, value + 1);
			}
			this.iReceiver = aReceiver;
			this.iGuiForm = aGuiForm;
			this.iIntProperties = new long[count];
			this.iStringProperties = new string[count];
			this.iFloatProperties = new float[count];
			this.iAnnotationProperties = new TAnnotation[count];
			this.iAnnotationBuffer = new TAnnotation[count];
			this.iPTGraphInfo = new TAnnotationGraphInfo[count];
			this.iSTGraphInfo = new TAnnotationGraphInfo[count];
			this.iArrayProperties = new TIntArray[count];
			this.iLists = new ArrayList[count];
			this.iQueue = new Queue();
			this.RippedFiles = new ArrayList();
			this.DownloadedMediaFiles = new ArrayList();
			this.iDriveList = new ArrayList();
			this.dummyform = new DummyForm();
			IntPtr handle = this.dummyform.Handle;
			this.dummyform.iOpenDelegate = new eventcalldelegate(this.EventCall);
			this.EventSavedTimer = new System.Timers.Timer(60000);
			this.EventSavedTimer.AutoReset = false;
			this.EventSavedTimer.Elapsed += delegate { this.EventCall(TEventCall.EventCall_Save); };
			this.playtimer = new System.Timers.Timer(50);
			this.playtimer.Elapsed += new ElapsedEventHandler(this.OnPlayTimer);
			this.iCDDevice = new CDDevice();
			this.iDriveList = this.iCDDevice.Drives;
			this.PropertyInit();
			this.ReInit();
		}

		public TError EventCall(TEventCall aEventCall)
		{
			lastcall = aEventCall;
			eventcount++;
			if (this.resetting)
			{
				return TError.iOpenResetBusy;
			}
			switch (aEventCall)
			{
				case TEventCall.EventCall_Load:
					return this.Load();
				case TEventCall.EventCall_Save:
					this.saving = true;
					this.Parser().SetEventCall(TEventCall.EventCall_Save);
					this.iXmlParser.EventCall();
					return TError.ENoError;
				case TEventCall.EventCall_Close:
					this.Stop();
					if (this.iTimeline != null)
					{
						this.iTimeline.DoFeatureClear();
					}
					this.iOpened = false;
					this.closing = false;
					DummyEventCallback(TEventCallback.EventCallback_FileClosed);
					return TError.ENoError;
				case TEventCall.eOpen:
					return this.Open();
				case TEventCall.call_smccplugin_finished:
					this.activity = false;
					return TError.ENoError;
				case TEventCall.EventCall_Play:
					this.repeating = false;
					this.Play();
					return TError.ENoError;
				case TEventCall.EventCall_Pause:
					this.Pause();
					return TError.ENoError;
				case TEventCall.EventCall_Stop:
					this.Stop();
					return TError.ENoError;
				case TEventCall.EventCall_Record:
					this.recording = true;
					this.StartMicRecord();
					this.Play();
					return TError.ENoError;
				case TEventCall.EventCall_Speak:
					this.Pause();
					this.recording = true;
					this.StartMicRecord();
					return TError.ENoError;
				case TEventCall.EventCall_Repeat:
					SetPropertyInt(TProperty.PropertyInt_CurrentPosition, GetPropertyInt(TProperty.PropertyInt_StartTime));
					this.repeating = true;
					this.Play();
					return TError.ENoError;
				case TEventCall.EventCall_Recap:
					SetPropertyInt(TProperty.PropertyInt_CurrentPosition, this.Recap(GetPropertyInt(TProperty.PropertyInt_CurrentPosition)));
					this.Play();
					return TError.ENoError;
				case TEventCall.EventCall_SaveRecording:
					return this.SaveRecording();
				case TEventCall.eDvdStartPlayer:
					this.iDirectX.StartDvdPlayer();
					return TError.ENoError;
				case TEventCall.eDvdPlay:
					this.iDirectX.PlayDvd();
					return TError.ENoError;
				case TEventCall.eDvdStop:
					this.iDirectX.StopDvd();
					return TError.ENoError;
				case TEventCall.eDvdPause:
					this.iDirectX.PauseDvd();
					return TError.ENoError;
				case TEventCall.eDvdForward:
					this.iDirectX.FwDvd();
					return TError.ENoError;
				case TEventCall.eDvdNextChapter:
					this.iDirectX.NextChDvd();
					return TError.ENoError;
				case TEventCall.eDvdPrevChapter:
					this.iDirectX.PrevChDvd();
					return TError.ENoError;
				case TEventCall.eDvdRootMenu:
					this.iDirectX.RootMenuDvd();
					return TError.ENoError;
				case TEventCall.eDvdTitleMenu:
					this.iDirectX.TitleMenuDvd();
					return TError.ENoError;
				case TEventCall.eDvdFullScreen:
					this.iDirectX.FullScreenDvd();
					return TError.ENoError;
			}
			return TError.ENoError;
		}

		/// <summary>
		/// The timeline's start and end of an annotation (and the host's own calls): an audio or video annotation's
		/// media plays while it shows, a video annotation gets its window as it is created, and the call goes on to
		/// the host.
		/// </summary>
		public void AnnotationCall(TAnnotationCallType aAnnotationCallType, ref TAnnotation aAnnotation)
		{
			if (aAnnotationCallType == TAnnotationCallType.ECreated && aAnnotation.iType == TAnnotationType.EAnnotationTypeVideo && aAnnotation.iForm == null)
			{
				Form form = null;
				VideoBox box = null;
				MethodInvoker make = delegate
				{
					box = new VideoBox();
					box.Dock = DockStyle.Fill;
					form = new Form();
					form.Controls.Add(box);
				};
				this.dummyform.Invoke(make);
				aAnnotation.iForm = form;
				aAnnotation.iOwner = box;
			}
			if (aAnnotationCallType == TAnnotationCallType.EStart && HasMedia(aAnnotation))
			{
				this.StartMedia(aAnnotation);
			}
			if (aAnnotationCallType == TAnnotationCallType.EEnd)
			{
				this.StopMedia(aAnnotation.iId);
			}
			AnnotationCallMutex.WaitOne();
			try
			{
				if (this.AnnotationCallback != null)
				{
					this.AnnotationCallback(aAnnotationCallType, ref aAnnotation);
				}
			}
			finally
			{
				AnnotationCallMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Events of the timeline, the DirectX part and the parser go on to the host.
		/// </summary>
		public void DummyEventCallback(TEventCallback aEventCallback)
		{
			evcallback.WaitOne();
			try
			{
				this.aEventcall = aEventCallback;
				if (this.EventCallback != null)
				{
					this.CallBackThread();
				}
			}
			finally
			{
				evcallback.ReleaseMutex();
			}
		}

		public NCommon.TAnnotation GetPropertyAnnotation(NCommon.TProperty aPropertyType, NCommon.TAnnotationPropertyType aType)
		{
			NCommon.TAnnotation annotation = NCommon.CCommon.AnnotationConstruct();
			if (this.iAnnotationProperties != null)
			{
				annotation = this.iAnnotationProperties[(int)aPropertyType];
			}
			return annotation;
		}

		/// <summary>
		/// Stores the annotation; the current annotation is also the way an annotation is put into the timeline at its
		/// id (the host's, a screen grab's), when the timeline doesn't hold it already.
		/// </summary>
		public void SetPropertyAnnotation(NCommon.TProperty aPropertyType, NCommon.TAnnotation aValue, NCommon.TAnnotationPropertyType aType)
		{
			if (this.iAnnotationProperties == null)
			{
				return;
			}
			this.iAnnotationProperties[(int)aPropertyType] = aValue;
			if (aPropertyType == TProperty.PropertyString_CurrentAnnotationString && this.iTimeline != null && aValue.iId >= 0 && !this.iTimeline.GetAnnotation(aValue.iId).Equals(aValue))
			{
				this.iTimeline.AddAnnotation(aValue);
			}
		}

		private void WriteLog(string aText)
		{
			Logger.LoggerClient.Log.LogInformation("NPlayerApi", aText);
		}

		/// <summary>
		/// Stops: playing, the annotations' media and the recordings end, and the position goes back to the start.
		/// </summary>
		private void Stop()
		{
			this.Pause();
			foreach (short id in new ArrayList(this.iMedia.Keys))
			{
				this.StopMedia(id);
			}
			if (this.iTimeline != null)
			{
				this.iTimeline.DoFeatureStop();
			}
			this.recording = false;
			this.repeating = false;
			SetPropertyInt(TProperty.PropertyInt_CurrentPosition, GetPropertyInt(TProperty.PropertyInt_StartTime));
		}

		/// <summary>
		/// The player's own state starts over: stopped at the start.
		/// </summary>
		private void ResetState()
		{
			this.Stop();
			this.iRecapPositions.Clear();
		}

		/// <summary>
		/// Forgets ripped and downloaded files that are gone.
		/// </summary>
		private void checkfiles()
		{
			foreach (ArrayList files in new ArrayList[] { this.RippedFiles, this.DownloadedMediaFiles })
			{
				for (int index = files.Count - 1; index >= 0; index--)
				{
					if (!File.Exists(files[index].ToString()))
					{
						files.RemoveAt(index);
					}
				}
			}
		}

		/// <summary>
		/// Opens the file named by the file path property: a lesson package through the XML parser, a media file as a
		/// lesson of one annotation. Either way XmlParserReady finishes the load.
		/// </summary>
		private TError Load()
		{
			string file = GetPropertyString(TProperty.PropertyString_Filepath);
			this.Stop();
			this.opening = true;
			this.activity = true;
			this.iOpened = false;
			if (this.iTimeline != null)
			{
				this.iTimeline.DoFeatureClear();
			}
			if (file != null && file.ToLowerInvariant().EndsWith(".mff") && File.Exists(file))
			{
				this.Parser().SetEventCall(TEventCall.EventCall_Load);
				this.iXmlParser.EventCall();
				return TError.ENoError;
			}
			if (file == null || !File.Exists(file) || !this.IsSupported(file))
			{
				this.opening = false;
				this.activity = false;
				this.XmlParserReady(TError.EUnsupportedFileFormat, TEventCall.EventCall_Load);
				return TError.EUnsupportedFileFormat;
			}
			TAnnotation annotation = CCommon.AnnotationConstruct();
			annotation.iId = 0;
			annotation.iFilename = file;
			annotation.iType = CCommon.IsAudio(file) ? TAnnotationType.TAudioAnnotation : TAnnotationType.EAnnotationTypeVideo;
			annotation.iAVQTrackType = CCommon.IsAudio(file) ? TAVQTrackType.TAudioTrack : TAVQTrackType.EVideo;
			annotation.iPeriod = Duration(file);
			annotation.iLength = annotation.iPeriod;
			this.iTimeline.AddAnnotation(annotation);
			this.activity = false;
			this.XmlParserReady(TError.ENoError, TEventCall.EventCall_Load);
			return TError.ENoError;
		}

		/// <summary>
		/// The XML parser over the current timeline; a parser of an earlier timeline first removes what it unpacked.
		/// </summary>
		private CXmlParser Parser()
		{
			if (this.iXmlParser != null && this.parsertimeline == this.iTimeline)
			{
				return this.iXmlParser;
			}
			if (this.iXmlParser != null)
			{
				this.iXmlParser.SetEventCall(TEventCall.call_smccplugin_abortprocess);
				this.iXmlParser.EventCall();
				this.iXmlParser.Dispose();
			}
			this.iXmlParser = new CXmlParser(new XmlParserCallBack(this.XmlParserReady), this.iTimeline);
			this.parsertimeline = this.iTimeline;
			this.iXmlParser.ReEventCall += new eventcalldelegate(this.EventCall);
			this.iXmlParser.EventCallback += new eventcallbackdelegate(this.DummyEventCallback);
			this.iXmlParser.GetPropertyInt += new getpropertyintdelegate(this.GetPropertyInt);
			this.iXmlParser.SetPropertyInt += new setpropertyintdelegate(this.SetPropertyInt);
			this.iXmlParser.GetPropertyString += new getpropertystringdelegate(this.GetPropertyString);
			this.iXmlParser.SetPropertyString += new setpropertystringdelegate(this.SetPropertyString);
			this.iXmlParser.GetPropertyAnnotation += new getpropertyannotationdelegate(this.GetPropertyAnnotation);
			this.iXmlParser.SetPropertyAnnotation += new setpropertyannotationdelegate(this.SetPropertyAnnotation);
			this.iXmlParser.SetApplicationType(this.iApplicationType);
			return this.iXmlParser;
		}

		/// <summary>
		/// Opens the graph over the annotations that a load has put in the timeline: the level graph and the pauses of
		/// the program track (its first annotation with a media file) are made on the graph thread.
		/// </summary>
		private TError Open()
		{
			this.iOpened = true;
			this.opening = false;
			foreach (TAnnotation annotation in this.iTimeline.iAnnotations)
			{
				if (HasMedia(annotation) && File.Exists(annotation.iFilename))
				{
					TAnnotationGraphInfo info = new TAnnotationGraphInfo();
					info.iSeekPos = annotation.iSeekPosition;
					info.iPeriod = annotation.iPeriod > 0 ? annotation.iPeriod : Duration(annotation.iFilename) - annotation.iSeekPosition;
					CDxShHelper graph = new CDxShHelper(ref info, annotation.iFilename, annotation.iId, new GraphCallBack(this.GraphReady));
					this.GraphThread = new Thread(new ThreadStart(graph.ThreadGraph));
					this.GraphThread.IsBackground = true;
					this.GraphThread.Start();
					break;
				}
			}
			DummyEventCallback(TEventCallback.EventCallback_DataUpdate);
			return TError.ENoError;
		}

		private void GraphReady(TError aError, short aBufferId, short[] aData, double[] aRecaps, TAnnotationGraphInfo aGraphInfo)
		{
			if (aError != TError.ENoError || this.iTimeline == null)
			{
				SetPropertyInt(TProperty.PropertyInt_LastError, (long)aError);
				DummyEventCallback(TEventCallback.EventCallback_DirectXError);
				return;
			}
			TAnnotation track = this.iTimeline.GetAnnotation(aBufferId);
			TGraphData data = new TGraphData();
			data.iData = aData ?? new short[0];
			data.iStartPos = track.iStartPos;
			data.iPeriod = aGraphInfo.iPeriod;
			this.iTimeline.iPTGraphData = data;
			lock (this.iRecapPositions)
			{
				this.iRecapPositions.Clear();
				for (int index = 0; aRecaps != null && index < aRecaps.Length && aRecaps[index] > 0; index++)
				{
					this.iRecapPositions.Add(track.iStartPos + (long)aRecaps[index]);
				}
			}
			SetPropertyPTGraphInfo(TProperty.PropertyPTGraphInfo_CurrentTrackGraphInfo, aGraphInfo);
			DummyEventCallback(TEventCallback.EventCallback_DataUpdate);
		}

		/// <summary>
		/// The last pause of the program track before aPosition, else the start mark.
		/// </summary>
		private long Recap(long aPosition)
		{
			long recap = GetPropertyInt(TProperty.PropertyInt_StartTime);
			lock (this.iRecapPositions)
			{
				foreach (long pause in this.iRecapPositions)
				{
					if (pause < aPosition - 500 && pause > recap)
					{
						recap = pause;
					}
				}
			}
			return recap;
		}

		private void Play()
		{
			if (!this.iOpened)
			{
				return;
			}
			lock (this.playclock)
			{
				long position = GetPropertyInt(TProperty.PropertyInt_CurrentPosition);
				if (position >= this.PlayEnd())
				{
					position = GetPropertyInt(TProperty.PropertyInt_StartTime);
					SetPropertyInt(TProperty.PropertyInt_CurrentPosition, position);
				}
				this.playfrom = position;
				this.playposition = position;
				this.playclock.Reset();
				this.playclock.Start();
				this.playing = true;
				this.Reposition(position);
			}
			this.playtimer.Enabled = true;
		}

		private void Pause()
		{
			lock (this.playclock)
			{
				this.playing = false;
				this.playclock.Stop();
				this.playtimer.Enabled = false;
				foreach (Audio audio in new ArrayList(this.iMedia.Values))
				{
					audio.Pause();
				}
			}
			if (this.recording && this.iTimeline != null)
			{
				this.recording = false;
				this.iTimeline.DoFeatureStop();
			}
		}

		/// <summary>
		/// Moves the position at the play rate; a position the host has set meanwhile is a seek. At the end mark (or
		/// the lesson's end) playing stops, or starts over from the start mark when repeating.
		/// </summary>
		private void OnPlayTimer(object aSender, ElapsedEventArgs aArgs)
		{
			lock (this.playclock)
			{
				if (!this.playing)
				{
					return;
				}
				long position = GetPropertyInt(TProperty.PropertyInt_CurrentPosition);
				if (position != this.playposition)
				{
					this.playfrom = position;
					this.playclock.Reset();
					this.playclock.Start();
					this.Reposition(position);
				}
				position = this.playfrom + this.playclock.ElapsedMilliseconds * GetPropertyInt(TProperty.PropertyInt_PlayRate) / 1000;
				long end = this.PlayEnd();
				if (position >= end && this.repeating)
				{
					position = GetPropertyInt(TProperty.PropertyInt_StartTime);
					this.playfrom = position;
					this.playclock.Reset();
					this.playclock.Start();
					this.Reposition(position);
				}
				this.playposition = Math.Min(position, end);
				SetPropertyInt(TProperty.PropertyInt_CurrentPosition, this.playposition);
				if (position >= end)
				{
					this.Pause();
					DummyEventCallback(TEventCallback.EventCallback_DataUpdate);
				}
			}
		}

		/// <summary>
		/// The end mark, else the end of the lesson's last annotation.
		/// </summary>
		private long PlayEnd()
		{
			long end = GetPropertyInt(TProperty.PropertyInt_EndTime);
			if (end > 0 || this.iTimeline == null)
			{
				return end;
			}
			foreach (TAnnotation annotation in this.iTimeline.iAnnotations)
			{
				end = Math.Max(end, annotation.iStartPos + Math.Max(annotation.iPeriod, annotation.iLength));
			}
			return end;
		}

		/// <summary>
		/// The media of the annotations that show go to aPosition, and play if the player plays.
		/// </summary>
		private void Reposition(long aPosition)
		{
			foreach (short id in new ArrayList(this.iMedia.Keys))
			{
				Audio audio = (Audio)this.iMedia[id];
				TAnnotation annotation = this.iTimeline.GetAnnotation(id);
				this.Cue(audio, annotation, aPosition);
			}
		}

		private void Cue(Audio aAudio, TAnnotation aAnnotation, long aPosition)
		{
			long into = Math.Max(0, aPosition - aAnnotation.iStartPos);
			long period = aAnnotation.iPeriod > 0 ? aAnnotation.iPeriod - into : aAudio.Duration / 10000 - aAnnotation.iSeekPosition - into;
			aAudio.set_CurrentPosition(aAnnotation.iSeekPosition + into, Math.Max(period, 0));
			if (this.playing)
			{
				aAudio.Play();
			}
		}

		private void StartMedia(TAnnotation aAnnotation)
		{
			this.StopMedia(aAnnotation.iId);
			try
			{
				Audio audio = new Audio(aAnnotation.iFilename, GetPropertyString(TProperty.ePlayback_FilterSelection) ?? "");
				this.iMedia[aAnnotation.iId] = audio;
				lock (this.playclock)
				{
					this.Cue(audio, aAnnotation, GetPropertyInt(TProperty.PropertyInt_CurrentPosition));
				}
			}
			catch (Exception e)
			{
				WriteLog("Annotation media: " + e.Message);
				TAnnotation failed = aAnnotation;
				if (this.AnnotationCallback != null)
				{
					this.AnnotationCallback(TAnnotationCallType.EError, ref failed);
				}
			}
		}

		private void StopMedia(short aId)
		{
			Audio audio = (Audio)this.iMedia[aId];
			this.iMedia.Remove(aId);
			if (audio != null)
			{
				audio.Stop();
				audio.Dispose();
			}
		}

		private static bool HasMedia(TAnnotation aAnnotation)
		{
			return aAnnotation.iFilename != null && (aAnnotation.iType == TAnnotationType.TAudioAnnotation || aAnnotation.iType == TAnnotationType.EAnnotationTypeVideo || aAnnotation.iType == TAnnotationType.ProgramTrack) && (CCommon.IsAudio(aAnnotation.iFilename) || CCommon.IsVideo(aAnnotation.iFilename));
		}

		/// <summary>
		/// A media file's length in milliseconds, 0 when it can't be read.
		/// </summary>
		private static long Duration(string aFilename)
		{
			return NDxNet.MediaDurationInfo.ShellReadDuration(aFilename) / 10000;
		}

		/// <summary>
		/// The student's takes become one WAV beside the lesson (its name with the user id), made by the DirectX part
		/// on a thread of its own; DirectXReady learns of the end. iRecordedVoip names the file.
		/// </summary>
		private TError SaveRecording()
		{
			string lesson = GetPropertyString(TProperty.PropertyString_Filepath) ?? Path.Combine(Path.GetTempPath(), "lesson");
			string user = GetPropertyString(TProperty.PropertyString_userid);
			this.iRecordedVoip = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(lesson)), Path.GetFileNameWithoutExtension(lesson) + "_" + (string.IsNullOrEmpty(user) ? "student" : user) + ".wav");
			this.saving = true;
			this.Stop();
			string target = this.iRecordedVoip;
			CDirectX directx = this.iDirectX;
			Thread save = new Thread(delegate() { directx.SaveRecording(target); });
			save.IsBackground = true;
			save.Start();
			return TError.ENoError;
		}

		/// <summary>
		/// The format of the student's stream data: the capture rate, the channels and bits of the properties.
		/// </summary>
		private WaveFormat CaptureFormat()
		{
			WaveFormat format = new WaveFormat();
			format.FormatTag = WaveFormatTag.Pcm;
			format.SamplesPerSecond = (int)this.captureSampleRate;
			format.Channels = (short)GetPropertyInt(TProperty.PropertyInt_Channels);
			format.BitsPerSample = (short)GetPropertyInt(TProperty.PropertyInt_BitsPerSample);
			format.BlockAlign = (short)(format.Channels * format.BitsPerSample / 8);
			format.AverageBytesPerSecond = format.BlockAlign * format.SamplesPerSecond;
			return format;
		}

		private static unsafe byte[] Bytes(sbyte* aData, uint aBytes)
		{
			byte[] bytes = new byte[aBytes];
			System.Runtime.InteropServices.Marshal.Copy((IntPtr)aData, bytes, 0, (int)aBytes);
			return bytes;
		}

		/// <summary>
		/// A take ends: its WAV is closed and handed to the DirectX part with its place on the timeline.
		/// </summary>
		private void CloseVoipWriter()
		{
			voipmutex.WaitOne();
			try
			{
				if (this.iVoipWriter == null)
				{
					return;
				}
				this.iVoipWriter.WriteVoipFinnish();
				this.iVoipWriter.Dispose();
				this.iVoipWriter = null;
				this.iVoipStopTime = (int)GetPropertyInt(TProperty.PropertyInt_CurrentPosition);
				NCommon.Studentfiles take = new NCommon.Studentfiles();
				take.iPath = this.iRecordedVoip;
				take.timelinepos = this.iVoipStartTime;
				take.seekposition = 0;
				take.period = Duration(this.iRecordedVoip);
				if (this.iDirectX != null)
				{
					this.iDirectX.iStudentFiles.Add(take);
				}
			}
			finally
			{
				voipmutex.ReleaseMutex();
			}
		}
	}
}
