/*
 * Coordinates the player core: it owns a DirectX playback and grab object and a timeline, wires
 * their property and event delegates back into its own flat property tables, and rebuilds both in
 * ReInit while carrying selected settings across. Integer, string and graph-info properties live
 * in arrays indexed by the numeric TProperty value, and setting certain integer indexes pushes the
 * matching annotation or graph info from the timeline into the other tables. When an XML load
 * completes, the current user id is checked against the file's pipe-separated list of ids, and the
 * open is either finished or the graph is closed. Closing a drive deletes ripped files and closes
 * the DVD. Microphone and VoIP capture start through an external audio source, which calls back
 * with stream data that is forwarded to the timeline.
 */
namespace NPlayerApi
{
	using NXmlParser;
	using NDxShHelper;
	using NDis;
	using NDirectX;
	using EvbeVel;
	using NDim;
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.Security.Permissions;
	using System.Management;
	using System.Runtime.InteropServices;
	using NDxsPlay;
	using NDxCdController;
	using NTimeline;
	using NCommon;
	using System.Threading;
	using Microsoft.DirectX.DirectSound;
	/// <summary>
	/// summary description for Player api.
	/// </summary>
	public partial class CPlayerApi :
		EvbeVel.IExternalAudioReceiver, 
		NTimeline.ITimelineOwner, System.IDisposable
	{
		/// <summary>
		/// Set false by Init and cleared in XmlParserReady when a load completes without being
		/// cancelled.
		/// </summary>
		public bool opening;
		public bool saving;
		public bool closing;
		public bool activity;
		public static NCommon.TEventCall lastcall;
		public static long eventcount;
		public static long eventcountwork;
		public NDxsPlay.StreamPlayer strplay;
		public EvbeVel.IExternalAudioSource iReceiver;
		public ArrayList DownloadedMediaFiles;
		private bool debugMode;
		private bool passiveTimeline;
		public string streamfile;
		/// <summary>
		/// Set by XmlParserReady when the user id is not in the file's list. When it is set at load
		/// completion, the graph is closed instead of finishing the open, and it is reset to false
		/// on either path.
		/// </summary>
		public bool cancelopening;
		/// <summary>
		/// When this is set at save completion, XmlParserReady closes the graph instead of
		/// re-enabling autosave. It is reset to false afterwards.
		/// </summary>
		public bool cancelsaving;
		public CDxShHelper cdhelper;
		public StreamPlay df;
		public CDxShHelper astreamer;
		public NDxNet.DataCallback callbacker;
		public byte[] collectdata;
		/// <summary>
		/// Paths that CloseDrive deletes from disk when the open file lies on the drive being
		/// closed. The list is cleared afterwards.
		/// </summary>
		public ArrayList RippedFiles;
		public bool ripping;
		/// <summary>
		/// True while ReInit rebuilds the DirectX and timeline objects. PropertyInit also clears
		/// it.
		/// </summary>
		private bool resetting;
		private DummyForm dummyform;
		/// <summary>
		/// Enabled after a successful load or save when the AutoSave property is 1, and disabled at
		/// the start of CloseDrive.
		/// </summary>
		private System.Timers.Timer EventSavedTimer;
		private System.Timers.Timer ResetRECSignalTimer;
		private System.Timers.Timer resettimer;
		private NCommon.TEventCallback aEventcall;

		public object intgetobj;
		public object intsetobj;
		public object strgetobj;
		public object strsetobj;
		public object anngetobj;
		public object annsetobj;
		public object ptgrgetobj;
		public object ptgrsetobj;
		public object stgrgetobj;
		public object stgrsetobj;
		public object floatgetobj;
		public object floatsetobj;
		public object arrsetobj;
		public object arrgetobj;

		public bool iOpened;
		public bool HasPlayDevice;
		public bool HasRecDevice;

		public NCommon.eventcallbackdelegate EventCallback;
		public NCommon.annotationcallbackdelegate AnnotationCallback;
		public NCommon.timelineinfoeventdelegate EventTimelineInfo;

		public Thread GraphThread;

		public bool disposing;
		public int iPreviousTrack;

		public ManagementEventWatcher w;
		public WqlEventQuery q;
		public ManagementOperationObserver observer;
		public ManagementScope scope;	 
		private long sampleRate;
		/// <summary>
		/// The playback and capture rates are stored when the external source begins a stream.
		/// Every later data block is tagged with them.
		/// </summary>
		private long playbackSampleRate;
		private long captureSampleRate;
		private System.Collections.ArrayList iDriveList;

		//iGuiForm is the form to be used for showing player GUI components
		public Form iGuiForm;
		public object SynevelInstance;

		public CDxShHelper iVoipWriter;
		public int iVoipStartTime;
		public int iVoipStopTime;
		public string iRecordedVoip;
		public int iVoipFileCount;
		private SecondaryBuffer buffer;
		private bool bufferstarted;
		private bool pausestream;
		private WaveFormat format;
		public DateTime ripstart;
		public DateTime ripnow;
		public DateTime ripElapsed;
		public uint arrived;

		public Mutex mut = new Mutex();
		public Mutex PropertyMutexInt = new Mutex();
		public Mutex PropertyMutexAnno = new Mutex();
		public Mutex PropertyMutexString = new Mutex();
		public Mutex PropertyMutexGraphPt = new Mutex();
		public Mutex PropertyMutexGraphSt = new Mutex();
		public Mutex PropertyMutexArray = new Mutex();
		public Mutex WriteMutex = new Mutex();
		private int iReserved;
		private string iApplicationType;

		private NTimeline.CTimeline iTimeline;
		private CDirectX iDirectX;
		private NDim.CDim iDim;
		private NDis.CDis iDis;
		private CDDevice iCDDevice;

		private NXmlParser.CXmlParser iXmlParser;

		/// <summary>
		/// Flat table indexed by the integer value of a TProperty. When it is null, getters return
		/// 0 and setters do nothing.
		/// </summary>
		private long[] iIntProperties;
		/// <summary>
		/// Indexed like the integer table. A missing table reads as an empty string, but an unset
		/// slot reads as null.
		/// </summary>
		private string[] iStringProperties;
		private float[] iFloatProperties;
		private NCommon.TAnnotation[] iAnnotationProperties;
		private NCommon.TAnnotation[] iAnnotationBuffer;
		private System.Collections.Queue iQueue;
		private int iQueueCount;
		
		/// <summary>
		/// The point and short graph tables are indexed by TProperty and filled when GraphIndex or
		/// STGraphIndex is set.
		/// </summary>
		private NCommon.TAnnotationGraphInfo[] iPTGraphInfo;
		private NCommon.TAnnotationGraphInfo[] iSTGraphInfo;

		private TIntArray[] iArrayProperties;
		private ArrayList[] iLists;

		//for Ripper
		private Ripper.Form1 iRipper;
		/// <summary>
		/// Set in CloseDrive from the CD device's current drive before the device is closed.
		/// </summary>
		public int drive;

		public static Mutex evcallback = new Mutex();
		public static Mutex voipmutex = new Mutex();
		public static Mutex apievcall = new Mutex();
		public static Mutex SetGetPropertyInt = new Mutex();
		public static Mutex SetGetPropertyAnnotation = new Mutex();
		public static Mutex SetGetPropertyPtAnnotationInfo = new Mutex();
		public static Mutex SetGetPropertyStAnnotationInfo = new Mutex();
		public static Mutex SetGetBufferedCall = new Mutex();
		public static Mutex AnnotationCallMutex = new Mutex();
		public static Mutex SetGetPropertyString = new Mutex();
		public static ManualResetEvent closingmtx = new ManualResetEvent(false);
		public static bool isvoiprunning = false;
		protected static bool disabled = false;
		public static int reads = 0;
		public static int writes = 0;

		/// <summary>
		/// The result is marshalled as a one-byte boolean, and the check is delegated to the common
		/// helper.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		private bool IsSupported(string aFilename)
		{
			bool supported = NCommon.CCommon.IsSupportedFile(aFilename);
			return supported;
		}

		private void Idle()
		{
		}


		/// <summary>
		/// Rebuilds the DirectX object and the timeline from scratch while keeping a few settings,
		/// and brackets the work with reset flags on this object and the dummy form.
		/// </summary>
		public void ReInit()
		{
			try 
			{
				this.WriteLog("Reinit iDirectX & iTimeline started");
				this.resetting = true;
			

				// The dummy form is told about the reset both through setresetting(false) and
				// through its resetting field. Both are flipped back at the end.
				if(this.dummyform != null) 
				{
					this.dummyform.setresetting(false);
					this.dummyform.resetting = true;
				}

				//DirectX
				if(this.iDirectX != null)
				{
					// Handlers on the old object are detached and the object is disposed before a
					// new one is built. After that, only the new instance is wired back into this
					// object's property tables.
					this.iDirectX.ReEventCall = null;
					this.iDirectX.EventCallback = null;
					this.iDirectX.GetPropertyInt = null;
					this.iDirectX.SetPropertyInt = null;
					this.iDirectX.GetPropertyString = null;
					this.iDirectX.SetPropertyString = null;
					this.iDirectX.GetPropertyAnnotation = null;
					this.iDirectX.SetPropertyAnnotation = null;

					this.iDirectX.GetPropertyPTGraphInfo = null;
					this.iDirectX.GetPropertySTGraphInfo = null;
					this.iDirectX.Dispose();
					this.iDirectX = null;
				}
			
				// The new object reports errors and save completion through DirectXReady.
				this.iDirectX = new CDirectX(new NCommon.DirectXCallBack(this.DirectXReady), this.dummyform);
				
				if(this.iGuiForm != null && this.iDirectX != null)
				{
					this.iDirectX.SetGuiForm(this.iGuiForm);
				}

				if(this.iDirectX != null)
				{
					//callbacks
					this.iDirectX.ReEventCall += new NCommon.eventcalldelegate(this.EventCall);
					this.iDirectX.EventCallback += new NCommon.eventcallbackdelegate(this.DummyEventCallback);
					this.iDirectX.GetPropertyInt += new NCommon.getpropertyintdelegate(this.GetPropertyInt);
					this.iDirectX.SetPropertyInt += new NCommon.setpropertyintdelegate(this.SetPropertyInt);
					this.iDirectX.GetPropertyString += new NCommon.getpropertystringdelegate(this.GetPropertyString);
					this.iDirectX.SetPropertyString += new NCommon.setpropertystringdelegate(this.SetPropertyString);
					this.iDirectX.GetPropertyAnnotation += new NCommon.getpropertyannotationdelegate(this.GetPropertyAnnotation);
					this.iDirectX.SetPropertyAnnotation += new NCommon.setpropertyannotationdelegate(this.SetPropertyAnnotation);

					this.iDirectX.GetPropertyPTGraphInfo += new NCommon.getpropertyptgraphinfodelegate(this.GetPropertyPTGraphInfo);
					this.iDirectX.GetPropertySTGraphInfo += new NCommon.getpropertystgraphinfodelegate(this.GetPropertySTGraphInfo);
				}
				//Get some important properties
				//to keep them when new object is constructed
				long approveLogging = this.GetPropertyInt(TProperty.PropertyInt_UserApproveLogging);
				long firstTrackAnnotations = this.GetPropertyInt(TProperty.PropertyInt_AnnotationsForFirstTrackEnabled);
				long implicitAnnotations = this.GetPropertyInt(TProperty.PropertyInt_ImplicitTrackAnnotationsEnabled);
				long currentIndex = this.GetPropertyInt(TProperty.PropertyInt_CurrentIndex);
				long speakCount = 0;
				//Timeline
				if(this.iTimeline != null)
				{
					// The speak count is copied off the old timeline and restored onto the new one
					// after Init.
					speakCount = this.iTimeline.iSpeakCount;


					this.iTimeline.AnnotationCall = null;
					this.iTimeline.EventCallback = null;
					this.iTimeline.EventTimelineInfo = null;

					this.iTimeline.GetPropertyInt = null;
					this.iTimeline.SetPropertyInt = null;
					this.iTimeline.GetPropertyString = null;
					this.iTimeline.SetPropertyString = null;
					this.iTimeline.GetPropertyAnnotation = null;
					this.iTimeline.SetPropertyAnnotation = null;

					this.iTimeline.SetPropertyPTGraphInfo = null;
					this.iTimeline.SetPropertySTGraphInfo = null;
					this.iTimeline.Dispose();
					this.iTimeline = null;
				}
			
				// The timeline receives this object as its ITimelineOwner.
				this.iTimeline = new CTimeline(this);
			
				if(this.iTimeline != null)
				{
					
					//callbacks
					this.iTimeline.AnnotationCall += new NCommon.annotationcalldelegate(this.AnnotationCall);
					this.iTimeline.EventCallback += new NCommon.eventcallbackdelegate(this.DummyEventCallback);
					this.iTimeline.EventTimelineInfo += new NCommon.timelineinfoeventdelegate(this.TimelineInfoHandler);
					this.iTimeline.GetPropertyInt += new NCommon.getpropertyintdelegate(this.GetPropertyInt);
					this.iTimeline.SetPropertyInt += new NCommon.setpropertyintdelegate(this.SetPropertyInt);
					this.iTimeline.GetPropertyString += new NCommon.getpropertystringdelegate(this.GetPropertyString);
					this.iTimeline.SetPropertyString += new NCommon.setpropertystringdelegate(this.SetPropertyString);
					this.iTimeline.GetPropertyAnnotation += new NCommon.getpropertyannotationdelegate(this.GetPropertyAnnotation);
					this.iTimeline.SetPropertyAnnotation += new NCommon.setpropertyannotationdelegate(this.SetPropertyAnnotation);

					this.iTimeline.SetPropertyPTGraphInfo += new NCommon.setpropertyptgraphinfo(this.SetPropertyPTGraphInfo);
					this.iTimeline.SetPropertySTGraphInfo += new NCommon.setpropertystgraphinfo(this.SetPropertySTGraphInfo);

					// Init runs only after all delegates are attached, so any property reads or
					// writes it makes go through this object's tables.
					this.iTimeline.Init();
					this.iTimeline.iSpeakCount = speakCount;

				}
				this.SetPropertyInt(TProperty.PropertyInt_ImplicitTrackAnnotationsEnabled, implicitAnnotations);
				this.SetPropertyInt(TProperty.PropertyInt_CurrentIndex, currentIndex);
				this.SetPropertyInt(TProperty.PropertyInt_UserApproveLogging, approveLogging);
				this.SetPropertyInt(TProperty.PropertyInt_AnnotationsForFirstTrackEnabled, firstTrackAnnotations);
				// Every reset returns the position to 0 and the play rate to 1.0, which is stored
				// as 1000.
				this.SetPropertyInt(TProperty.PropertyInt_CurrentPosition, 0);
				this.SetPlayRate(1f);
				if(this.iTimeline != null)
				{
					this.iTimeline.debugging = this.debugMode;
				}
				
				resetting = false;
				if(this.dummyform != null) 
				{
					this.dummyform.resetting = false;
					this.dummyform.setresetting(true);
				}

			}
			catch (System.Exception)
			{
			}
			finally 
			{
				// Any exception during the rebuild is swallowed, so this log line runs on every
				// call.
				this.WriteLog("Reinit iDirectX & iTimeline done");
			}
		}

		/// <summary>
		/// Grab and StopGrab do nothing when no DirectX object exists.
		/// </summary>
		public void Grab()
		{
			if(this.iDirectX != null)
			{
				this.iDirectX.GrabStream();
			}
		}
		public void StopGrab()
		{
			if(this.iDirectX != null)
			{
				this.iDirectX.StopGrabStream();
			}
		}
		public void DataIn(byte[] aData__gc, int pipeId, int samplesPerSec)
		{		
		}

		/// <summary>
		/// The components that are disposed only when the argument is true are DirectX, Dis, Dim,
		/// the XML parser and the timeline. The CD device is disposed and the property tables are
		/// dropped on both paths.
		/// </summary>
		protected void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if(disposing)
			{
				this.disposing = true;
				if(this.iDirectX != null)
				{
					this.iDirectX.Dispose();
				}
				if(this.iDis != null)
				{
					this.iDis.Dispose();
				}
				if(this.iDim != null)
				{
					this.iDim.Dispose();
				}
				if(this.iXmlParser != null)
				{
					this.iXmlParser.Dispose();
				}
				if(this.iTimeline != null)
				{
					this.iTimeline.Dispose();
				}
			}
			if(this.iCDDevice != null)
			{
				this.iCDDevice.Dispose();
			}
			this.iIntProperties = null;
			this.iIntProperties = null;
			this.iStringProperties = null;
			this.iStringProperties = null;
			this.iAnnotationProperties = null;
			this.iAnnotationProperties = null;
		}

		/// <summary>
		/// Runs the full disposal path and then suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void asynccallback(IAsyncResult ar)
		{
		}
		public void AsyncAnnotationcallback(IAsyncResult ar)
		{
		}
		public void aEventAsynccallback(IAsyncResult ar)
		{
		}
		public void CallBackThread()
		{
			// Raises EventCallback with the event stored in aEventcall. EventCallback has to be
			// assigned before this thread body runs.
			this.EventCallback(this.aEventcall);
		}
		/// <summary>
		/// Does nothing if no stream player exists. Otherwise it disposes the player and reports
		/// that DVD file adding is done.
		/// </summary>
		public void StreamingDone()
		{
			if(this.strplay == null) 
			{
				return;
			}
			this.strplay.Dispose();
			this.strplay = null;
			EventCallback(TEventCallback.EventCallback_DvdFileAddingDone);
			return;
		}
		/// <summary>
		/// Tears down the ripper, the helper and the stream player in that order, each only if
		/// present. The ripper is cancelled and the player is stopped before disposal.
		/// </summary>
		public void StopStreaming()
		{
			this.ripping = false;
			if(this.iRipper != null)
			{
				this.iRipper.Cancel();
				this.iRipper.Dispose();
				this.iRipper = null;
			}
			if(this.cdhelper != null)
			{
				this.cdhelper.Dispose();
				this.cdhelper = null;
			}
			if(this.strplay != null)
			{
				this.strplay.StopPlaying();
				this.strplay.Dispose();
				this.strplay = null;
			}
		}

		/// <summary>
		/// Any error stores its code in LastError, raises a DirectX error event, and stops the
		/// timeline and marks it saved. A clean SaveRecording completion does the same stop and
		/// saved pair and raises a data update. Both paths clear saving only when a timeline
		/// exists.
		/// </summary>
		public void DirectXReady(TError aError, TEventCall aEventCall)
		{
			if(aError != NCommon.TError.Error_NoError)
			{
				if(this.iTimeline != null)
				{
					
					SetPropertyInt(TProperty.PropertyInt_LastError, (long)aError);
					DummyEventCallback(TEventCallback.EventCallback_DirectXError);
					this.iTimeline.DoFeatureStop();
					this.iTimeline.DoFeatureSaved();
					saving = false;
				}
			}
			else if(aError == NCommon.TError.Error_NoError && aEventCall == NCommon.TEventCall.EventCall_SaveRecording)
			{
				if(this.iTimeline != null)
				{
					this.iTimeline.DoFeatureStop();

					this.iTimeline.DoFeatureSaved();
					DummyEventCallback(TEventCallback.EventCallback_DataUpdate);
					saving = false;
				}
			}
		}
		public void XmlParserReady(TError aError, TEventCall aEventCall)
		{

			bool expected = true;
			int index;
			string userId = null;
			string[] userIds = null;
			char[] separators;
			bool found;
			string fileUserIds = null;
			// On error, the code is recorded, an error event is raised and the timeline is
			// cleared. The load and save branches below run only when there is no error.
			if(aError != NCommon.TError.Error_NoError)
			{
				if(this.iTimeline != null)
				{
					SetPropertyInt(TProperty.PropertyInt_LastError, (long)aError);
					DummyEventCallback(TEventCallback.EventCallback_DirectXError);
					this.iTimeline.DoFeatureClear();
				}
			}
			if(aEventCall == NCommon.TEventCall.EventCall_Load && aError == NCommon.TError.Error_NoError)
			{
				// The access check runs only when a user id is set. File ids are split on '|' with
				// empty entries dropped, then compared exactly and case-sensitively. Example: user
				// "b" against "a||b" gives ["a","b"] and is found; user "c" is not found, so
				// cancelopening becomes true.
				userId = GetPropertyString(TProperty.PropertyString_userid);
				if(userId != null && userId.Equals("") == false)
				{
					found = false;
					fileUserIds = GetPropertyString(TProperty.PropertyString_FileUserIds);
					separators = new char[1];
					separators[0] = '|';
					userIds = fileUserIds.Split(separators, StringSplitOptions.RemoveEmptyEntries);
					index = 0;
					while(index < userIds.Length)
					{
						if(userIds[index].Equals(userId) == expected)
						{
							found = true;
							break;
						}
						index = index + 1;
					}
					if(found == false)
					{
						this.cancelopening = expected;
					}
				}
				// Not cancelled: the dummy form is told the previous file is closing, opening
				// ends, and the autosave timer starts if AutoSave is 1.
				if(this.cancelopening != expected)
				{
					if(this.dummyform != null)
					{
						dummyform.EventCallback(TEventCallback.EventCallback_ClosingFileBeforeOpening);
					} 
					this.opening = false;
					if(GetPropertyInt(TProperty.PropertyInt_AutoSave) == 1L && this.EventSavedTimer != null)
					{
						this.EventSavedTimer.Enabled = expected;
					}
					this.cancelopening = false;
				}
				else
				{
					//close graph
                    try 
                    {
                        // Cancelled: the graph thread is aborted with any error ignored, the
                        // timeline is cleared and a Close event is issued, so the file does not
                        // finish opening.
                        if(this.GraphThread != null) 
                        {
                            this.GraphThread.Abort();
                        }
                    } 
                    catch
                    {
                    }
					if(this.iTimeline != null)
					{
						this.iTimeline.DoFeatureClear();
					}
					EventCall(TEventCall.EventCall_Close);
					this.cancelopening = false;
				}
			}
			// The save branch follows the same pattern as the load branch but is keyed on
			// cancelsaving.
			if(aEventCall == NCommon.TEventCall.EventCall_Save && aError == NCommon.TError.Error_NoError)
			{
				if(this.cancelsaving != expected)
				{
					if(GetPropertyInt(TProperty.PropertyInt_AutoSave) == 1L)
					{
						this.EventSavedTimer.Enabled = expected;
					}
					this.saving = false;
					this.cancelsaving = false;
				}
				else
				{
					//close graph
					try
					{
						this.GraphThread.Abort();
					}
					catch
					{
					}
					this.iTimeline.DoFeatureClear();
					EventCall(TEventCall.EventCall_Close);
					this.cancelsaving = false;
				}
			}
		}

		public void OpenSupported()
		{
			
		}

		/// <summary>
		/// aDrive is treated as a path prefix and compared case-insensitively against both the open
		/// file's path and the application type string.
		/// </summary>
		private void CloseDrive(string aDrive)
		{
			int index;
			string filepath;
			string appType;
			ArrayList drives = null;
			// Autosave is disabled before anything is closed.
			if(this.EventSavedTimer != null)
			{
				this.EventSavedTimer.Enabled = false;
			}
			drives = new ArrayList();
			if(this.iCDDevice != null)
			{
				drives = this.iCDDevice.Drives;
			}
			filepath = GetPropertyString(TProperty.PropertyString_Filepath);
			appType = GetPropertyString(TProperty.PropertyString_AppType);

			// Cleanup runs only when the open file's path starts with the drive. For example,
			// "d:\a.vob" and "D:\" match once both are upper-cased. File-closed and stop-recording
			// events are raised, streaming stops, and every ripped file that still exists is
			// deleted; an IOException on one file is skipped and the loop continues.
			if(filepath != null && aDrive != null && this.iCDDevice != null && this.RippedFiles != null && filepath.ToString().ToUpperInvariant().StartsWith(aDrive.ToUpperInvariant()))
			{
				this.drive = this.iCDDevice.CurrentDrive;
				this.Stop();
				this.iCDDevice.Closing();
                DummyEventCallback(TEventCallback.EventCallback_FileClosed);
                DummyEventCallback(TEventCallback.EventCallback_StopRecording);
                StopStreaming();
				index = 0;
				while(index < this.RippedFiles.Count)
				{
					if(System.IO.File.Exists(this.RippedFiles[index].ToString()))
					{
						try 
						{
							System.IO.File.Delete(this.RippedFiles[index].ToString());
						} 
						catch(System.IO.IOException)
						{
						}
					} 
					index = index + 1;
				}
				// The list is cleared even when some deletes failed.
				this.RippedFiles.Clear();
			}
			// When the application type begins with the drive, a DVD status update is raised and
			// the DVD is closed.
			if(appType != null && aDrive != null && appType.ToString().ToUpperInvariant().StartsWith(aDrive.ToUpperInvariant()) && this.iDirectX != null)
			{
				DummyEventCallback(TEventCallback.EventCallback_DvdStatusUpdate);
				this.iDirectX.CloseDvd();
			}
		}


		/// <summary>
		/// Re-initialises the timeline, then resets the busy flags to false and the play rate to
		/// 1.0.
		/// </summary>
		public void Init()
		{
			if(this.iTimeline != null)
			{
				this.iTimeline.Init();
			}
			this.ResetState();
			this.opening = false;
			this.closing = false;
			this.saving = false;
			this.activity = false;
			this.checkfiles();
			this.SetPlayRate(1f);
		}

		/// <summary>
		/// Suppresses finalization and then runs only the part of Dispose that handles the CD
		/// device and the property tables.
		/// </summary>
		public void il()
		{
			GC.SuppressFinalize(this);
			this.Dispose(false);
		}

		/// <summary>
		/// The capture and playback begin callbacks record the sample rate that later data blocks
		/// are tagged with.
		/// </summary>
		public virtual void OnBeginAudioCaptureStream(int samplerate)
		{
			this.captureSampleRate = samplerate;
		}
		public virtual void OnEndAudioCaptureStream()
		{
			this.CloseVoipWriter();
		}
		public virtual void OnBeginAudioPlaybackStream(int a_lSamplingRate)
		{
			this.playbackSampleRate = a_lSamplingRate;
		}
		public virtual void OnEndAudioPlaybackStream()
		{
		}
		/// <summary>
		/// Passes each raw playback block, its byte count and the stored rate to the timeline. The
		/// pointer is not read here, and blocks are dropped when there is no timeline.
		/// </summary>
		public unsafe virtual void OnAudioPlaybackStreamData(sbyte* a_pData, uint ulBytes)
		{
			if(this.iTimeline != null)
			{
				this.iTimeline.OnAudioPlaybackStreamData(a_pData, ulBytes, (int)this.playbackSampleRate);
			}
		}
		public unsafe virtual void OnAudioCaptureStreamData(sbyte* a_pData, uint ulBytes)
		{
			if(this.iTimeline != null)
			{
				this.iTimeline.OnAudioCaptureStreamData(a_pData, ulBytes, (int)this.captureSampleRate);
			}
			this.OpenVoipWriter(Bytes(a_pData, ulBytes), ulBytes, this.CaptureFormat());
		}
		/// <summary>
		/// Writes the student's stream data to the take's WAV, opening one (in the temp folder, its start on the
		/// timeline noted) for the first data of a take.
		/// </summary>
		private void OpenVoipWriter(byte[] aData, uint datalen, WaveFormat wf)
		{
			voipmutex.WaitOne();
			try
			{
				if(this.iVoipWriter == null)
				{
					this.iVoipWriter = new CDxShHelper();
					this.iVoipWriter.SetFormat(wf.SamplesPerSecond, wf.Channels, wf.BitsPerSample);
					this.iVoipWriter.PrepareVoip(ref this.iRecordedVoip, this.iVoipFileCount++);
					this.iVoipStartTime = (int)GetPropertyInt(TProperty.PropertyInt_CurrentPosition);
				}
				this.iVoipWriter.WriteVoip(aData, datalen);
			}
			finally
			{
				voipmutex.ReleaseMutex();
			}
		}


		public void DUMMYTRACE(string aDebugString)
		{
		}

		/// <summary>
		/// Relays timeline info to subscribers through BeginInvoke on a thread-pool thread, so the
		/// timeline does not wait for them.
		/// </summary>
		public void TimelineInfoHandler(NCommon.TimelineInfo aInfo)
		{
				if(this.EventTimelineInfo != null) 
				{
					this.EventTimelineInfo.BeginInvoke(aInfo, new System.AsyncCallback(asynccallback), null);
				}
		}

		/// <summary>
		/// The rate is stored as an integer in thousandths and read back into the timeline and the
		/// DirectX object, so both see the truncated value. For example, 1.5 is stored as 1500 and
		/// read back as 1.5, while 0.3337 becomes 333 and then 0.333. Without a timeline, the
		/// DirectX rate is not updated.
		/// </summary>
		public void SetPlayRate(float aRate)
		{
			SetPropertyInt(TProperty.PropertyInt_PlayRate, (long)(aRate * 1000.0));
			if(this.iTimeline == null) return;
			iTimeline.iPlayRate = (float)((float)GetPropertyInt(TProperty.PropertyInt_PlayRate)/1000.0);
			if(this.iDirectX == null) return;
			iDirectX.fPlayRate = (float)((float)GetPropertyInt(TProperty.PropertyInt_PlayRate)/1000.0);
		}
		/// <summary>
		/// Seeds the defaults: 44100 samples per second, 16 bits, 2 channels, 5 buffers of size
		/// 1024, 60 buffer seconds, timer interval 350 and quality 9. Annotations are enabled,
		/// logging is not approved, and the click track is enabled at index and offset 0.
		/// </summary>
		public void PropertyInit()
		{
			this.resetting = false;
				SetPropertyInt(TProperty.PropertyInt_SamplesPerSec, 44100);
				SetPropertyInt(TProperty.PropertyInt_BitsPerSample, 16);
				SetPropertyInt(TProperty.PropertyInt_Channels, 2);
				SetPropertyInt(TProperty.PropertyInt_BufferCount, 5);
				SetPropertyInt(TProperty.PropertyInt_BufferSize, 1024);
				SetPropertyInt(TProperty.PropertyInt_BufferSeconds, 60);

				SetPropertyInt(TProperty.PropertyInt_StartTime, 0);

				SetPropertyInt(TProperty.PropertyInt_EndTime, 0);

				
				SetPropertyInt(TProperty.PropertyInt_AnnotationsEnabled, 1);
				SetPropertyInt(TProperty.PropertyInt_UserApproveLogging, 0);
				SetPropertyInt(TProperty.PropertyInt_TimerInterval, 350);

				SetPropertyInt(TProperty.PropertyInt_Quality, 9);

			//click track properties
			SetPropertyInt(TProperty.PropertyInt_ClickTrackEnabled, 1L);
			SetPropertyInt(TProperty.PropertyInt_ClickTrackIndex, 0L);
			SetPropertyInt(TProperty.PropertyInt_ClickTrackOffset, 0L);
		}
		/// <summary>
		/// The enum value is the array index, so a value outside the table throws
		/// IndexOutOfRangeException.
		/// </summary>
		public long GetPropertyInt(NCommon.TProperty aPropertyType)
		{
			long value = 0L;
			if(this.iIntProperties != null)
			{
				value = this.iIntProperties[(int)aPropertyType];
			}
			long result = value;
			return result;
		}
		/// <summary>
		/// After the value is stored, three indexes trigger side effects. AnnotationIndex copies
		/// that annotation into CurrentAnnotationString, GraphIndex copies the graph info into
		/// CurrentTrackGraphInfo, and STGraphIndex copies it into ShortGraph. The index is narrowed
		/// to short, so 70000 becomes 4464.
		/// </summary>
		public void SetPropertyInt(NCommon.TProperty aPropertyType, long aValue)
		{

			if(this.iIntProperties != null)
			{
				this.iIntProperties[(int)aPropertyType] = aValue;
				TAnnotation annotation;
				TAnnotationGraphInfo graphInfo;
				if(aPropertyType == TProperty.PropertyInt_AnnotationIndex)
				{
					// The change is logged in two writes: the label, then the value.
					this.WriteLog("AnnotationIndex Changed: ");
					this.WriteLog("" + aValue);
					//send announcement
					if(this.iTimeline != null)
					{
						annotation = this.iTimeline.GetAnnotation((short)aValue);
						SetPropertyAnnotation(TProperty.PropertyString_CurrentAnnotationString, annotation, TAnnotationPropertyType.PropertyAnnotation_String);
					}
						
				}
				if(aPropertyType == TProperty.PropertyInt_GraphIndex)
				{
					if(this.iTimeline != null)
					{
						graphInfo = this.iTimeline.GetGraphInfo((short)aValue);
						SetPropertyPTGraphInfo(TProperty.PropertyPTGraphInfo_CurrentTrackGraphInfo, graphInfo);
					}
				}
				if(aPropertyType == TProperty.PropertyInt_STGraphIndex)
				{
					if(this.iTimeline != null)
					{
						graphInfo = this.iTimeline.GetSTGraphInfo((short)aValue);
						SetPropertySTGraphInfo(TProperty.PropertyST_ShortGraph, graphInfo);
					}
				}
			}
		}
		public string GetPropertyString(NCommon.TProperty aPropertyType)
		{
			// Returns "" only when the table itself is missing. An unset slot yields null.
			string value = null;
				if(this.iStringProperties != null)
				{
					value = this.iStringProperties[(int)aPropertyType];
				} 
				else
				{
					value = "";
				}
			string result = value;
			return result;
		}
		public void SetPropertyPTGraphInfo(NCommon.TProperty aPropertyType, NCommon.TAnnotationGraphInfo aInfo)
		{
				if(this.iPTGraphInfo != null)
				{
					this.iPTGraphInfo[(int)aPropertyType] = aInfo;
				}
		}
		public void SetPropertySTGraphInfo(NCommon.TProperty aPropertyType, NCommon.TAnnotationGraphInfo aInfo)
		{
				if(this.iSTGraphInfo != null)
				{
					this.iSTGraphInfo[(int)aPropertyType] = aInfo;
				}
		}
		/// <summary>
		/// Both graph getters return a freshly constructed info when their table is missing, and
		/// the stored slot otherwise.
		/// </summary>
		public NCommon.TAnnotationGraphInfo GetPropertyPTGraphInfo(NCommon.TProperty aPropertyType)
		{
			NCommon.TAnnotationGraphInfo info;
			info = new NCommon.TAnnotationGraphInfo();
				if(this.iPTGraphInfo != null)
				{
					info = this.iPTGraphInfo[(int)aPropertyType];
				}
			NCommon.TAnnotationGraphInfo result = info;
			return result;
		}
		public NCommon.TAnnotationGraphInfo GetPropertySTGraphInfo(NCommon.TProperty aPropertyType)
		{
			NCommon.TAnnotationGraphInfo info;
			info = new NCommon.TAnnotationGraphInfo();
				if(this.iSTGraphInfo != null)
				{
					info = this.iSTGraphInfo[(int)aPropertyType];
				}
			NCommon.TAnnotationGraphInfo result = info;
			return result;
		}
		public void SetPropertyString(NCommon.TProperty aPropertyType, string aValue)
		{
				if(this.iStringProperties != null)
				{
					this.iStringProperties[(int)aPropertyType] = aValue;
				}
		}

		/// <summary>
		/// Reads the timeline's annotation array directly and returns default when there is no
		/// timeline. An index past the end of the array throws.
		/// </summary>
		public NCommon.TAnnotation GetAnnotation(short aIndex)
		{
			NCommon.TAnnotation annotation = default;
			if(this.iTimeline != null)
			{
				annotation = this.iTimeline.iAnnotations[(int)aIndex];
			}
			return annotation;
		}

		/// <summary>
		/// Returns 0 in every case.
		/// </summary>
		public short AnnotationCount()
		{
			short count = 0;
			return count;
		}	
		/// <summary>
		/// The pause-bookmark calls go straight to the timeline, so they require it to exist.
		/// </summary>
		public void EnablePauseBookmark(long start, long end)
		{
			this.iTimeline.EnablePauseBookmark(start, end);
		}
		public void DisablePauseBookmarks()
		{
			this.iTimeline.DisablePauseBookmarks();
		}
		/// <summary>
		/// The type is kept locally and passed on to the XML parser when one exists.
		/// </summary>
		public void SetApplicationType(string e)
		{
			this.iApplicationType = e;
			if(this.iXmlParser != null)
			{
				this.iXmlParser.SetApplicationType(e);
			}
		}
		/// <summary>
		/// GraphData and STGraphData return the timeline's point and short graph data, or default
		/// when there is no timeline.
		/// </summary>
		public NCommon.TGraphData GraphData()
		{
			NCommon.TGraphData data = default;
			if(this.iTimeline != null)
			{
				data = this.iTimeline.iPTGraphData;
			}
			return data;
		}
		public void GraphStart()
		{
		}
		public void GraphEnd()
		{
		}
		public NCommon.TGraphData STGraphData()
		{
			NCommon.TGraphData data = default;
			if(this.iTimeline != null)
			{
				data = this.iTimeline.iSTGraphData;
			}
			return data;
		}
		/// <summary>
		/// Registers this object as the receiver before starting capture, so the OnAudioCapture
		/// callbacks arrive here. Stopping does not register again.
		/// </summary>
		public virtual void StartMicRecord() 
		{
			if(this.iReceiver != null)
			{
				this.iReceiver.setExternalAudioReceiver(this);
				this.iReceiver.StartExternalCaptureStream();
			}
		}
		public virtual void StopMicRecord() 
		{
			if(this.iReceiver != null)
			{
				this.iReceiver.StopExternalCaptureStream();
			}
		}
		/// <summary>
		/// VoIP recording uses the external source's playback stream, which is delivered through
		/// the OnAudioPlayback callbacks.
		/// </summary>
		public virtual void StartVoipRecord() 
		{
			if(this.iReceiver != null)
			{
				this.iReceiver.setExternalAudioReceiver(this);
				this.iReceiver.StartExternalPlaybackStream();
			}
		}
		public virtual void StopVoipRecord() 
		{
			if(this.iReceiver != null)
			{
				this.iReceiver.StopExternalPlaybackStream();
			}
		}
	}
	/// <summary>
	/// Wraps a single event callback value.
	/// </summary>
	public struct TEvent
	{
		public NCommon.TEventCallback iEventcallback;
	}
	/// <summary>
	/// Element type of iArrayProperties, holding one long.
	/// </summary>
	public struct TIntArray
	{
		public long iArray;
	}
}
