/*
 * Connects a host timeline to several media tasks: screen capture into a WMV file, a DVD player
 * window, and joining a student's recorded takes into one WAV file. The class reads and writes the
 * host's state only through delegates that the host assigns to its public fields. It reports
 * results back through the DirectXCallBack given to the constructor and through EventCallback. A
 * timeline slot is read by first writing its index to eTimeLineActualState and then reading
 * eTimeLineState, so most methods scan slots this way to find the capture video track and leave it
 * selected. GrabStream must run before StopGrabStream, which stops that recording and puts its
 * file into the timeline.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using NDirectX;
using NCommon;
using NDxShHelper;

namespace NDirectX
{
	/// <summary>
	/// The property and event delegates are invoked without a null check, so the host must assign
	/// them before calling any method that uses them; only iCallback is checked before use.
	/// </summary>
	public class CDirectX: IDisposable 
	{
		/// <summary>
		/// Receives a TError paired with a TEventCall from StartDvdPlayer, PlayDvd and
		/// SaveRecording; Dispose sets it to null.
		/// </summary>
		private DirectXCallBack    			iCallback = null;
		private int							iDeviceId = 0;
		private int							iDisplayIndex = 0;
		/// <summary>
		/// Path of the WMV being recorded; GrabStream sets it and StopGrabStream hands it to the
		/// timeline.
		/// </summary>
		private String						iCFilename;
		public Form iGuiForm;
		
		/// <summary>
		/// Encoder created by the latest GrabStream; StopGrabStream stops and imports a recording
		/// only when this is non-null.
		/// </summary>
		public NDxShHelper.CDxShHelper						grapper;
		public VideoBox                    PermanentBox;
		
		public eventcalldelegate            ReEventCall = null;
		public eventcallbackdelegate		EventCallback = null;
		
		public getpropertyintdelegate 		GetPropertyInt = null;
		public setpropertyintdelegate 		SetPropertyInt = null;
		
		public getpropertystringdelegate 	GetPropertyString = null;
		public setpropertystringdelegate 	SetPropertyString = null;
		
		public getpropertyannotationdelegate 	GetPropertyAnnotation = null;
		public setpropertyannotationdelegate 	SetPropertyAnnotation = null;
		
		public getpropertyptgraphinfodelegate		GetPropertyPTGraphInfo = null;
		public getpropertystgraphinfodelegate 		GetPropertySTGraphInfo = null;
		
		public float                            fPlayRate;
		public float                            fPrevPlayRate;
		/// <summary>
		/// Studentfiles takes that SaveRecording sorts, consumes and clears; Dispose clears them
		/// too.
		/// </summary>
		public System.Collections.ArrayList		iStudentFiles;

		public System.Threading.Mutex mut;
		public bool bAdinternal;
		/// <summary>
		/// Created on demand by the DVD commands; Dispose disposes it and sets it to null.
		/// </summary>
		private DVDPlayerNET.CDvd dvdplayer;
		private Form iParentForm;
		public void SetGuiForm(Form aGuiForm) {
			iGuiForm = aGuiForm;
		}
		
		 /// <summary>
		 /// Sends the key straight to the existing player; unlike the other DVD commands, this one
		 /// never creates a player.
		 /// </summary>
		 public void                     dvd_key(KeyEventArgs e)
        {
             dvdplayer.dvd_key(e);
        }
		
		/// <summary>
		/// Records the screen (the capture video track's window, else the whole screen) and the default audio
		/// device into a temporary file through the encoder; StopGrabStream puts the file into the timeline.
		/// </summary>
		public void GrabStream() {
			int iVideoTrack = 0; //dummy
			int i;
			TAnnotation aAnnotationData;
			int stcnt = (int)this.GetPropertyInt(TProperty.eTimeLineMaxStates);
			// Each slot is selected and then read. The first slot that answers with its own id and
			// is a capture video track wins; if none does, slot 0 is used.
			for (i=0; i<stcnt; i++) {
				this.SetPropertyInt(TProperty.eTimeLineActualState, i);
				aAnnotationData = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
				if (aAnnotationData.iId == i && aAnnotationData.iAVQTrackType == TAVQTrackType.eCaptureVideo) {
					iVideoTrack = i;
					break;
				}
			}
			this.SetPropertyInt(TProperty.eTimeLineActualState, iVideoTrack);
			TAnnotation data = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
			Rectangle screen = Screen.PrimaryScreen.Bounds;
			// Only the capture form's bounds are recorded when the chosen slot has a form and
			// really is capture video; otherwise the whole primary screen is recorded.
			Rectangle area = (data.iForm != null && data.iAVQTrackType == TAVQTrackType.eCaptureVideo) ? data.iForm.Bounds : screen;
			grapper = new NDxShHelper.CDxShHelper();
			// Ticks in the name keep successive grabs from sharing one file name inside the
			// directory that CreatePaths returns.
			iCFilename = Path.Combine(grapper.CreatePaths(false), "grab" + DateTime.Now.Ticks + ".wmv");
			// The area goes in as top, left, bottom, right, followed by the primary screen's
			// bottom and right edges. On a 1920x1080 primary screen with no capture form, these
			// are 0, 0, 1080, 1920, 1080, 1920.
			grapper.encode(area.Top, area.Left, area.Bottom, area.Right, screen.Bottom, screen.Right, iCFilename);
		}

		/// <summary>
		/// Finds and selects the capture video track. Then, if GrabStream started a recording, it
		/// stops the encoder and writes the finished WMV into the timeline.
		/// </summary>
		public void StopGrabStream() {
			int iVideoTrack = 0; //dummy
			int i;
			TAnnotation aAnnotationData;
			TAVQTrackType TrackType;
			int stcnt = (int)this.GetPropertyInt(TProperty.eTimeLineMaxStates);
			
			for (i=0; i<stcnt; i++) {
				this.SetPropertyInt(TProperty.eTimeLineActualState, i);
				for (int wait = 0; wait < 10; wait++) { // bounded: an index whose slot is empty never answers
					TAnnotation data = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
					if (i == data.iId) {
						break;
					}
					this.SetPropertyInt(TProperty.eTimeLineActualState, i);
				}
				// The slot is read again after the wait loop, so its type is tested even when it
				// never answered with its own id within ten tries.
				aAnnotationData = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
				TrackType = aAnnotationData.iAVQTrackType;
				if (TrackType == TAVQTrackType.eCaptureVideo) {
					iVideoTrack = i;
					break;
				}
			}				
				this.SetPropertyInt(TProperty.eTimeLineActualState, iVideoTrack);
				if (grapper != null) {
			
					grapper.stopencode();			
				
						// The recording becomes a timeline video with id 0 and GUI slot 0, start
						// 0, period -1 and a fade effect. It is written with eAnnotationSetAll to
						// the slot selected just above, and then thumbnails are updated before
						// eOpen is raised.
						TAnnotation Annotation = CCommon.AnnotationConstruct();
         				Annotation.iFilename = iCFilename;
          				Annotation.iStartPos = 0;
          				Annotation.iAVQTrackType = TAVQTrackType.eTimeLineVideo;
          				Annotation.iType = TAnnotationType.eAnnotationVideo;
          				Annotation.iPeriod = -1;
          				Annotation.iEffect = TAnnotationEffect.eAnnotationFade;
          				Annotation.iId = 0;
          				Annotation.iGuiSlot = 0;
          				this.SetPropertyAnnotation(TProperty.eTimeLineState, Annotation, TAnnotationPropertyType.eAnnotationSetAll);
          				this.ReEventCall(TEventCall.eUpdateThumbnails);
          				this.ReEventCall(TEventCall.eOpen);
				}
		}

		/// <summary>
		/// Leaves the capture video track selected (slot 0 if none is found), waits up to ten reads
		/// for it to answer with its id, and only then raises eClose through ReEventCall.
		/// </summary>
		public void CloseStream() {
			int iVideoTrack = 0; //dummy
			int i;
			TAnnotation aAnnotationData;
			TAVQTrackType TrackType;
			int stcnt = (int)this.GetPropertyInt(TProperty.eTimeLineMaxStates);
			
			for (i=0; i<stcnt; i++) {
				this.SetPropertyInt(TProperty.eTimeLineActualState, i);
				for (int wait = 0; wait < 10; wait++) { // bounded: an index whose slot is empty never answers
					TAnnotation data = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
					if (i == data.iId) {
						break;
					}
					this.SetPropertyInt(TProperty.eTimeLineActualState, i);
				}
				aAnnotationData = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
				TrackType = aAnnotationData.iAVQTrackType;
				if (TrackType == TAVQTrackType.eCaptureVideo) {
					iVideoTrack = i;
					break;
				}
			}
			this.SetPropertyInt(TProperty.eTimeLineActualState, iVideoTrack);
			TAnnotation Annotation;
			for (int wait = 0; wait < 10; wait++) { // bounded: an index whose slot is empty never answers
				Annotation = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
				if (iVideoTrack == Annotation.iId) {
						break;
				}
				this.SetPropertyInt(TProperty.eTimeLineActualState, iVideoTrack);
			}
			
			this.ReEventCall(TEventCall.eClose);
		}
		
		public virtual void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// The mutex and the DVD window are released only when disposing is true; the student list
		/// is cleared and the callback dropped in either case.
		/// </summary>
		public void Dispose(bool disposing) {
			if (disposing) {
				if (mut != null) {
					mut.Close();
				}
				if (dvdplayer != null && !dvdplayer.IsDisposed) {
					dvdplayer.Dispose();
				}
				dvdplayer = null;
			}
			if (iStudentFiles != null) {
				iStudentFiles.Clear();
			}
			iStudentFiles = null;
			iCallback = null;
		}
		
		/// <summary>
		/// Selects the capture video track the same way CloseStream does, copies its form's client
		/// size into eScreenHeight and eScreenWidth, and raises e16_9Change. With no form, nothing
		/// is written or raised. A 1280x720 client area gives height 720 and width 1280.
		/// </summary>
		public void                	stchanged()
			{
			int iVideoTrack = 0; //dummy
			int i;
			TAnnotation aAnnotationData;
			TAVQTrackType TrackType;
			int stcnt = (int)this.GetPropertyInt(TProperty.eTimeLineMaxStates);
		
			for (i=0; i<stcnt; i++) {
				this.SetPropertyInt(TProperty.eTimeLineActualState, i);
				for (int wait = 0; wait < 10; wait++) { // bounded: an index whose slot is empty never answers
					TAnnotation data = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
					if (i == data.iId) {
						break;
					}
					this.SetPropertyInt(TProperty.eTimeLineActualState, i);
				}
				aAnnotationData = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
				TrackType = aAnnotationData.iAVQTrackType;
				if (TrackType == TAVQTrackType.eCaptureVideo) {
					iVideoTrack = i;
					break;
				}
			}
			this.SetPropertyInt(TProperty.eTimeLineActualState, iVideoTrack);
			TAnnotation dataX;
			for (int wait = 0; wait < 10; wait++) { // bounded: an index whose slot is empty never answers
				dataX = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
				if (iVideoTrack == dataX.iId) {
						break;
				}
				this.SetPropertyInt(TProperty.eTimeLineActualState, iVideoTrack);
			}
			// Read after the confirm loop, so a slot that never answered with its id is still used
			// as it stands.
			TAnnotation data2 = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);

			if (data2.iForm != null) {
					System.Drawing.Rectangle aRect = ((Form)data2.iForm).ClientRectangle;
					this.SetPropertyInt(TProperty.eScreenHeight, aRect.Height);
					this.SetPropertyInt(TProperty.eScreenWidth, aRect.Width);
					EventCallback(TEventCallback.e16_9Change);
			}
		}

		/// <summary>
		/// The callback may be null, since the DVD and save methods check it. The property and
		/// event delegates stay null until the host sets them.
		/// </summary>
		public CDirectX (DirectXCallBack aCallback, Form aParentForm) {
			iParentForm = aParentForm;
			PermanentBox = new VideoBox();
			iStudentFiles = new ArrayList();
			mut = new Mutex();
			iCallback = aCallback;
			bAdinternal = false;
		}

		/// <summary>
		/// Unlike the other track lookups, only slot 0 is selected and checked; full screen is left
		/// only if that slot holds a capture video track with a form.
		/// </summary>
		public void ExitFullScreen() 
			{
			this.SetPropertyInt(TProperty.eTimeLineActualState, 0);
			for (int wait = 0; wait < 10; wait++) { // bounded: an index whose slot is empty never answers
				TAnnotation data = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
				if (0 == data.iId) {
						break;
						}
						this.SetPropertyInt(TProperty.eTimeLineActualState, 0);
						}
						TAnnotation dataX = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
						if ((dataX.iForm != null) && (dataX.iAVQTrackType == TAVQTrackType.eCaptureVideo))
							{
							dataX.iQtMedia.QtExitFullScreen();
						}		
		}
	
		public void SetFullScreen() 
			{
			this.SetPropertyInt(TProperty.eTimeLineActualState, 0);
			for (int wait = 0; wait < 10; wait++) { // bounded: an index whose slot is empty never answers
				TAnnotation data = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetAll);
				if (0 == data.iId) {
						break;
						}
						this.SetPropertyInt(TProperty.eTimeLineActualState, 0);
						}
						// This read uses eAnnotationGetMedia, where ExitFullScreen uses
						// eAnnotationGetAll.
						TAnnotation dataX = (TAnnotation)this.GetPropertyAnnotation(TProperty.eTimeLineState, TAnnotationPropertyType.eAnnotationGetMedia);
						if ((dataX.iForm != null) && (dataX.iAVQTrackType == TAVQTrackType.eCaptureVideo))
							{
							dataX.iQtMedia.QtSetFullScreen();
					
						}
		}
		
		public void SetProfile(int aProfile) {
			iDeviceId = aProfile;
		}

		
		/// <summary>
		/// Every call builds and shows a new player window, replacing whatever dvdplayer held, and
		/// then reports eDvdStartPlayer with eNone.
		/// </summary>
		public void StartDvdPlayer() {
			
		dvdplayer = new DVDPlayerNET.CDvd();
			
			dvdplayer.Show();
			
			if (iCallback != null)
				iCallback(TError.eNone, TEventCall.eDvdStartPlayer);
		}
	
		/// <summary>
		/// A missing or disposed player is replaced by a new, shown one before Play. The result
		/// goes to iCallback first. On eNone, eDVDOpen is raised; otherwise the code is stored in
		/// eLastError before eError is raised.
		/// </summary>
		public void PlayDvd() {
			TError iRet = TError.eNone;						
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					iRet = dvdplayer.Play();
					}
					else {
					
					dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
					iRet = dvdplayer.Play();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				 iRet = dvdplayer.Play();
			
				}		
			
			if (iCallback != null) {
				iCallback(iRet, TEventCall.eDvdPlay);
			}


			if (iRet == TError.eNone )
			{
			 EventCallback(TEventCallback.eDVDOpen);
			}
			else
			{
			 SetPropertyInt(TProperty.eLastError, (int)iRet);
			 EventCallback(TEventCallback.eError);
			}
			}
		
		/// <summary>
		/// If the player exists but is disposed, no command is sent and only the event is raised; a
		/// null player is first created and shown. The DVD commands below follow the same pattern,
		/// but only PauseDvd and CloseDvd also raise an event.
		/// </summary>
		public void StopDvd() {
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					dvdplayer.stop();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				dvdplayer.stop();
			
				}		
			EventCallback(TEventCallback.eDVDStop);	
		}
		
		public void PauseDvd() {
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					dvdplayer.pause();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				dvdplayer.pause();
			
				}		
			EventCallback(TEventCallback.eDVDPause);	
		
		}
		
		public void FwDvd() {
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					dvdplayer.fw();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				dvdplayer.fw();
			
				}		
		}
		
		public void NextChDvd() {
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					dvdplayer.nextChapter();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				dvdplayer.nextChapter();
			
				}		
		}

		public void PrevChDvd() {
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					dvdplayer.prevChapter();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				dvdplayer.prevChapter();
			
				}		
		}
		
		public void RootMenuDvd() {
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					dvdplayer.rootmenu();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				dvdplayer.rootmenu();
			
				}		
		}
		
		public void TitleMenuDvd() {
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					dvdplayer.titlemenu();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				dvdplayer.titlemenu();
			
				}		
		}
		
		/// <summary>
		/// Raises eDVDStop, the same event as StopDvd, after closing.
		/// </summary>
		public void CloseDvd() {
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					dvdplayer.close();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				dvdplayer.close();
			
				}		

			EventCallback(TEventCallback.eDVDStop);	
		}
		
		public void FullScreenDvd() {
			if (dvdplayer != null) {
        			if (!dvdplayer.IsDisposed) {
					dvdplayer.fullscreen();
					}
				}
				else {
				
				dvdplayer = new DVDPlayerNET.CDvd();
					dvdplayer.Show();
				dvdplayer.fullscreen();
			
				}		
		}
		private static Mutex mx = new Mutex();
		

		
/// <summary>
/// Sorts iStudentFiles in place by ascending timelinepos with an insertion sort. The strict
/// comparison keeps takes with equal positions in their original order. With OneValue as 1 and
/// ZeroValue as 0, positions 30, 10, 20 become 10, 20, 30.
/// </summary>
public void SortStudenFiles()
		{
			int i;
			int j;
			NCommon.Studentfiles iElement = null;
			iElement = new NCommon.Studentfiles();
			int iCount = iStudentFiles.Count;
			for (j = CGlobalDefs.OneValue; j < iStudentFiles.Count; j++)
			{ 
				iElement = iStudentFiles[j] as NCommon.Studentfiles;
					
				for(i = j; i > CGlobalDefs.ZeroValue && ((iStudentFiles[i - CGlobalDefs.OneValue] as NCommon.Studentfiles).timelinepos) > (iElement.timelinepos); i--) 
				{
					iStudentFiles[i] = iStudentFiles[i - CGlobalDefs.OneValue];						
				}
				iStudentFiles[i] = iElement; 
				
				
			}
		}
		
		/// <summary>
		/// Joins the student's takes, in timeline order with silence between them, into one WAV at aFilename in the
		/// player's format; the takes' files go. Reports EventCall_SaveRecording through the callback.
		/// </summary>
		public void SaveRecording(String aFilename)
		{
			TError iError = TError.ENoError;
			NDxShHelper.CDxShHelper helper = new NDxShHelper.CDxShHelper();
			// The output takes the player's sample rate, channel count and bit depth, read through
			// the property delegates.
			helper.SetFormat((int)this.GetPropertyInt(TProperty.PropertyInt_SamplesPerSec), (short)this.GetPropertyInt(TProperty.PropertyInt_Channels), (short)this.GetPropertyInt(TProperty.PropertyInt_BitsPerSample));
			helper.CreatePaths(false);
			long written = 0;
			long samples = 0;
			SortStudenFiles();
			// With no takes, the error is set at once, so the loop never runs and the callback
			// reports EFileErrorTempDir.
			if (iStudentFiles.Count == 0)
				iError = TError.EFileErrorTempDir;
			// Any old file at aFilename is removed before the first join writes to that path.
			if (File.Exists(aFilename))
				File.Delete(aFilename);
			// The loop stops at the first error; takes after that one are neither joined nor
			// deleted here.
			for (int i = 0; i < iStudentFiles.Count && iError == TError.ENoError; i++)
			{
				NCommon.Studentfiles take = iStudentFiles[i] as NCommon.Studentfiles;
				string gap = null;
				// written marks where the output so far ends; a gap before the take is filled with
				// a silence file of exactly the difference.
				if (take.timelinepos > written)
				{
					gap = helper.SilenceWavFile(take.timelinepos - written);
					iError = helper.JoinFiles(gap, aFilename, false, ref samples);
				}
				string part = helper.OutPutWavStud(ref take, ref iError);
				if (iError == TError.ENoError)
					iError = helper.JoinFiles(part, aFilename, i == iStudentFiles.Count - 1, ref samples);
				// Both the converted part and the take's own file are deleted after the join,
				// whether or not it succeeded.
				error(part, take.iPath);
				if (gap != null)
					File.Delete(gap);
				// For takes at 0 with period 5 and at 8 with period 3, written becomes 5, then 3
				// of silence is added, then written becomes 11. A take at 4 after written 5
				// overlaps, gets no silence, and moves written to 8.
				written = Math.Max(written, take.timelinepos) + take.period;
			}
			// The list is emptied even after an error, so a second call finds no takes and reports
			// EFileErrorTempDir.
			iStudentFiles.Clear();
			helper.Dispose();
			if (iCallback != null)
				iCallback(iError, TEventCall.EventCall_SaveRecording);
		}

		/// <summary>
		/// Deletes the converted part and the take's source file. An IOException gets one retry
		/// after 300 ms, and a second failure is swallowed; an ArgumentException is swallowed with
		/// no retry. If the first delete throws, the second file is tried only in the retry.
		/// </summary>
		private void error(String aProg, String aStud)
		{
			IOException iIOe = null;
			IOException iIOe2 = null;
			ArgumentException iAe = null;
			iIOe = null;
			iAe = null;
			try
			{
				File.Delete(aProg);
				File.Delete(aStud);
			}
			catch (IOException e)
			{
				iIOe = e;
				Thread.Sleep(300);
				try
				{
					File.Delete(aProg);
					File.Delete(aStud);
				}
				catch (IOException e2)
				{
					iIOe2 = e2;
				}
			}
			catch (ArgumentException e)
			{
				iAe = e;
			}
		}         

		/// <summary>
		/// Only suppresses finalization; it releases nothing.
		/// </summary>
		public void ia() {
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Describes one WAV source: its path, open stream and reader, start and duration, channel
		/// count, sample range, voice-insert flag and track type.
		/// </summary>
		public class MixItem
		{
			public string					strWav;
			public FileStream				fsWav;
			public BinaryReader				brWav;
			public int						iStart;
			public int						iDuration;
			public int						iChannels;
			public int						iStartSample;
			public int						iEndSample;
			public bool						bVoiceInsert;
			public TAnnotationType			TrackType;

			public MixItem()
			{
			}
		}
	} 
	
}
