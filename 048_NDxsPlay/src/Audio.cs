/*
 * Plays an audio file through an NDxNet filter graph, optionally sending it to a named DirectSound
 * output device. The constructor checks the file, picks a device from a category list and calls
 * Load. Load builds the graph with RenderFile, then SetupDemux puts an ACM Wrapper and a Sample
 * Grabber between the decoder and the renderer to force 2-channel 16-bit PCM. GetBaseFilter finds
 * filters by friendly name, GetPin finds pins by direction, and the playback members act through
 * interfaces cast from the one graph object. If the first Load throws, the partial graph is torn
 * down and Load is retried once with a looser device match.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using NDxNet;
using NDxNet.Device;
// DirectShow is the stand-in of stubs/DirectShow here: its objects come from DsActivator and are let go by DsMarshal.
using Activator = NDxNet.DsActivator;
using Marshal = NDxNet.DsMarshal;

namespace NDxsPlay
{
	/// <summary>
	/// Implements ISampleGrabberCB so that the Sample Grabber added by SetupDemux can call back
	/// into this instance.
	/// </summary>
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
	public class Audio : IDisposable, NDxNet.ISampleGrabberCB
	{
		public dataIn dataincallb;
		public int pipeId = 1;

		private string mFileName = null;
		#region nDxNet Filters & Houses
		private NDxNet.IGraphBuilder mGraph;
		/// <summary>
		/// mGraphO is the raw graph object; mGraph and the control, event, position, seeking and
		/// audio fields are casts of it, so the dispose paths release only mGraphO and null the
		/// rest.
		/// </summary>
		private object mGraphO = null;
		private NDxNet.IMediaControl mCtrl;
		private NDxNet.IMediaEventEx mEvt;
		private NDxNet.IMediaPosition mPos;
		private NDxNet.IMediaSeeking mSeek;
		private NDxNet.IBasicAudio mBa;
		protected NDxNet.IBaseFilter audioDeviceFilter = null;

		/// <summary>
		/// Set by the FindFilterByName lookup at the end of Load; both dispose paths release it.
		/// </summary>
		private NDxNet.IBaseFilter mDCDSPFilter = null;
		#endregion

		//static from Win32
		private const int GENERIC_WRITE = 0x40000000;
		private const int FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;
		private const int FILE_FLAG_DELETE_ON_CLOSE = 0x04000000;

		//members
		private WAVEFORMATEX mWfx;
		private int mBufferLen;
		private long mBytesWritten;
		private System.IO.FileStream mDataStream = null;
		private bool m_bCaptureFileSet;
		private bool m_bStreaming;
		private bool mDisposed;
		/// <summary>
		/// Changes only when put_Rate succeeds in SetRate.
		/// </summary>
		private double mRate = 1.0;
		/// <summary>
		/// Left at the default 0. Result holds the last HRESULT and is shared by every method, so
		/// each call overwrites it.
		/// </summary>
		private int S_OK;
		private int S_FALSE = 1;
		private int Result;

		//update DC DSP Filter
		private bool m_UseDciDsp = false;
		private int m_DciDspInterval = 0;
		private long m_DciDspCounter = 0;
		private byte[] m_dDciDspBuf = null;

		// ole32's bind context is COM, which the DirectShow stand-in does without: it hands out none.
		public static int CreateBindCtx(int reserved, out System.Runtime.InteropServices.UCOMIBindCtx ppbc) { ppbc = null; return 0; }

		/// <summary>
		/// Enumerates the monikers of category clsid through the system device enumerator, reads
		/// each FriendlyName and binds the first one that equals filtername exactly. Returns S_OK
		/// with afilter set, or S_FALSE with afilter null; the caller owns the returned filter.
		/// </summary>
		private int GetBaseFilter(Guid clsid, string filtername, out NDxNet.IBaseFilter afilter) 
		{
			Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Loading filter: " + filtername);

			String friendlyname = clsid.ToString();

			Type sysdevenum = null;
			object comobj = null;
			afilter = null;

			UCOMIEnumMoniker classenum = null; 

			sysdevenum = System.Type.GetTypeFromCLSID(NDxNet.Clsid.SystemDeviceEnum);
			if (sysdevenum == null)
			{
				throw new NotImplementedException(@"System Device Enumerator");
			}

			comobj = Activator.CreateInstance(sysdevenum);
			NDxNet.Device.ICreateDevEnum enumDev = (NDxNet.Device.ICreateDevEnum) comobj;

			Result = enumDev.CreateClassEnumerator(ref clsid, out classenum, 0);

			// Starts the enumeration from the first moniker.
			classenum.Reset();

			//Result should be 0 here to match S_OK
			Result = 0;

			Logger.LoggerClient.Log.LogInformation("NDxsPlay", "GetBaseFilter Enter loop");
			UCOMIMoniker[] pMonikerA;
			pMonikerA = new UCOMIMoniker[1];

			//cycle through all devices
			while (Result == 0)
			{
				int pcFetched;

				// Fetches one moniker per pass; any result other than S_OK, including the end of
				// the list, ends the loop.
				Result = classenum.Next(1, pMonikerA, out pcFetched);

				if (Result != S_OK)
					break;

				object curObj = null;

				Guid iid = typeof(IPropertyBag).GUID;
				pMonikerA[0].BindToStorage(null, null, ref iid, out curObj);

				IPropertyBag curPropBag  = (IPropertyBag) curObj;

				object dispName = null;

				UCOMIBindCtx ctx;
				CreateBindCtx(0, out ctx);

				string DisplayName;
				// The display name is used only in the log lines.
				pMonikerA[0].GetDisplayName(ctx, null, out DisplayName);

				Result = curPropBag.Read("FriendlyName", ref dispName, IntPtr.Zero);

				//try next device in the list
				if (Result != S_OK)
				{
					Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Omitting GetBaseFilter error: " + Result.ToString() + " of " + DisplayName);
					// Resets Result so that a device without a readable name does not end the
					// loop; dispName stays null and fails the match below.
					Result = 0;
				}
				Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Current moniker is: " + dispName + " = " + DisplayName);

				string sNewFilterName = (dispName as string);

				// The comparison is exact and case-sensitive, and names of one character or fewer
				// never match.
				if ((sNewFilterName != null) && (sNewFilterName.Length > 1) && (sNewFilterName == filtername))
				{
					Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Found matching moniker: " + sNewFilterName + " = " + filtername);

					Guid iid2 = typeof(IBaseFilter).GUID;
					object comobjNew = null;

					try
					{
						pMonikerA[0].BindToObject(null, null, ref iid2, out comobjNew);
						while (Marshal.ReleaseComObject(curObj) > 0);
						while (Marshal.ReleaseComObject(curPropBag) > 0);
					}
					catch (NullReferenceException)
					{
						// A NullReferenceException while binding shows re-registration
						// instructions and returns S_FALSE at once.
						MessageBox.Show("Direct media error: Please insert the following lines in cmd:\n\nregsvr32 /u C:\\\\windows\\system32\\qedit.dll\nregsvr32 C:\\\\windows\\system32\\qedit.dll");
						if (comobjNew != null)
						{
							while (Marshal.ReleaseComObject(comobjNew) > 0);
						}
						return S_FALSE;
					}

					if (comobjNew != null)
					{
						Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Take this one in use too: " + sNewFilterName);
						afilter = (IBaseFilter)comobjNew;
						// Ownership passes to afilter, and the break keeps the matched moniker for
						// the cleanup after the loop.
						comobjNew = null;
						break;
					}
					else
					{
						while (Marshal.ReleaseComObject(comobjNew) > 0);
					}
				}

				/*start of released COM objects before repeating cycle*/
				while (Marshal.ReleaseComObject(curObj) > 0);
				while (Marshal.ReleaseComObject(pMonikerA[0]) > 0);
				// Cleared so that the cleanup after the loop does not release this moniker a
				// second time.
				pMonikerA[0] = null;
				dispName = null;
				sNewFilterName = null;
			}

			while (Marshal.ReleaseComObject(enumDev) > 0);
			enumDev = null; //means disposed
			sysdevenum = null; //as above
			while (Marshal.ReleaseComObject(comobj) > 0);
			comobj = null; //as above
			while (Marshal.ReleaseComObject(classenum) > 0);
			classenum = null; //as above
			// Non-null only when the loop ended through the break on a match.
			if (pMonikerA[0] != null)
			{
				while (Marshal.ReleaseComObject(pMonikerA[0]) > 0);
			}
			pMonikerA[0] = null;//as above

			if (afilter != null)
			{
				Logger.LoggerClient.Log.LogInformation("NDxsPlay", "GetBaseFilter Returns: S_OK");
				return S_OK;
			}
			else
			{
				Logger.LoggerClient.Log.LogInformation("NDxsPlay", "GetBaseFilter Returns: S_FALSE");
				return S_FALSE;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Locks on the instance. The mDisposed flag keeps a second call from repeating the graph
		/// teardown. The DC-DSP filter is released outside that guard but nulled, so a repeat call
		/// skips it. GC.Collect then forces collection of the released wrappers.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			lock (this)
			{
				if (!mDisposed)
				{
					try
					{
						// The exception is swallowed because mGraph is null if Load never created
						// a graph.
						mGraph.Abort();
					}
					catch (Exception) { }
					if (mGraphO != null)
					{
						while (Marshal.ReleaseComObject(mGraphO) > 0);
						mGraphO = null;
					}
					if (audioDeviceFilter != null)
					{
						while (Marshal.ReleaseComObject(audioDeviceFilter) > 0);
					}
					mBa = null;
					audioDeviceFilter = null;
					mPos = null;
					mSeek = null;
					mGraph = null;
					mCtrl = null;
					mEvt = null;

					S_OK = 0;
					S_FALSE = 1;

					if (mDataStream != null)
					{
						mDataStream.Flush();
						mDataStream.Close();
						mDataStream = null;
					}
				}

				if (mDCDSPFilter != null)
				{
					while (Marshal.ReleaseComObject(mDCDSPFilter) > 0);
					mDCDSPFilter = null;
				}

				mDisposed = true;

				GC.Collect();
			}
		}

		/// <summary>
		/// Same teardown as Dispose(bool), but without the lock and without setting mDisposed, so
		/// the constructor can call Load again afterwards.
		/// </summary>
		private void DisposeSingleThreaded()
		{
			try
			{
				mGraph.Abort();
			}
			catch (Exception) { }
			if (mGraphO != null)
			{
				while (Marshal.ReleaseComObject(mGraphO) > 0);
				mGraphO = null;
			}
			if (audioDeviceFilter != null)
			{
				while (Marshal.ReleaseComObject(audioDeviceFilter) > 0);
			}
			mBa = null;
			audioDeviceFilter = null;
			mPos = null;
			mSeek = null;
			mGraph = null;
			mCtrl = null;
			mEvt = null;

			S_OK = 0;
			S_FALSE = 1;

			if (mDataStream != null)
			{
				mDataStream.Flush();
				mDataStream.Close();
				mDataStream = null;
			}
			if (mDCDSPFilter != null)
			{
				while (Marshal.ReleaseComObject(mDCDSPFilter) > 0);
				mDCDSPFilter = null;
			}
			GC.Collect();
		}

		#endregion

		/// <summary>
		/// Asks for the state with a zero timeout; only Stopped and Paused count as not playing.
		/// </summary>
		public bool Playing
		{
			get
			{
				int pfs = 0;
				Result = mCtrl.GetState(0, out pfs);
				if ((pfs == (int)FilterState.Stopped) || (pfs == (int)FilterState.Paused))
				{
					return false;
				}
				return true;
			}
		}
		/// <summary>
		/// get_CurrentPosition gives seconds as a double, which is scaled to milliseconds: 2.5 s
		/// becomes 2500.
		/// </summary>
		public long CurrentPosition
		{
			get
			{
				double pCurrent = 0.0f;
				mPos.get_CurrentPosition(out pCurrent);
				return (System.Convert.ToInt64(pCurrent * 1000));
			}
		}

		/// <summary>
		/// Multithreaded
		/// </summary>
		/// <param name="aFilename"></param>
		/// <param name="AudioSoundDevice">Audio sound device name for directx may not be null (empty sting for none)</param>
		public Audio(string aFilename, string AudioSoundDevice)
		{
			Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Audio construck: " + aFilename + ", " + AudioSoundDevice);
			NDxNet.Device.DsDevice fndevice = null;
			System.Collections.ArrayList nDevices = new ArrayList();
			// Category GUID whose device list supplies the renderers searched below.
			Guid AudioInputDevice = new Guid(0xe0f158e1, 0xcb04, 0x11d0, 0xbd, 0x4e, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
			bool found_audio_device = false;

			m_bStreaming = false;

			pipeId = 1;

			mFileName = aFilename;
			if (!File.Exists(aFilename)) 
			{
				throw new System.IO.IOException(@"File: " + aFilename + " does not exist");	
			}

			// A .wav file shorter than 44 bytes is deleted before the exception, so a later
			// attempt finds no file.
			if (mFileName.EndsWith(".wav"))
			{
				FileInfo IP = new FileInfo(aFilename);
				if (IP.Length < 44)
				{
					IP.Delete();
					throw new System.IO.IOException(@"File: " + aFilename + " Is Corrupted");
				}
			}

			m_bCaptureFileSet = false;
			NDxNet.Device.DsDev.GetDevicesOfCat(AudioInputDevice, out nDevices);
			// Defaults to the first device; indexing throws if the category has no devices.
			fndevice = nDevices[0] as NDxNet.Device.DsDevice;
			
			// In the first pass the device Name must contain "DirectSound: " plus the requested
			// name. If nothing matches, fndevice is the last device tried but is ignored, because
			// the flag stays false.
			if ((AudioSoundDevice != null) && (AudioSoundDevice != ""))
			{
				for (int idx = 0; idx < nDevices.Count; idx++)
				{
					fndevice = nDevices[idx] as NDxNet.Device.DsDevice;
					//Audio Device is fndevice.Name = "DirectSound: Speakers (High Definition Audio  Device)"
					//                     AudioSoundDevice = "Speakers (High Definition Audio  Device)" 
					if (fndevice.Name.Contains("DirectSound: " + AudioSoundDevice))
					{
						found_audio_device = true;
						Logger.LoggerClient.Log.LogInformation("Audio", "Found audio device: " + AudioSoundDevice);
						break;
					}
				}
			}
			if (!found_audio_device)
			{
				Logger.LoggerClient.Log.LogWarning("Audio", "Did not find audio device for Audio object (1).");
			}

			try
			{
				Load(aFilename, found_audio_device, fndevice);
			}
			catch (Exception)
			{
				// Tears down the partial graph before the retry.
				DisposeSingleThreaded();
				found_audio_device = false;
				if ((AudioSoundDevice != null) && (AudioSoundDevice != ""))
				{
					for (int idx = 0; idx < nDevices.Count; idx++)
					{
						fndevice = nDevices[idx] as NDxNet.Device.DsDevice;
						//Audio Device is fndevice.Name = "DirectSound: Speakers (High Definition Audio  Device)"
						//                     AudioSoundDevice = "Speakers (High Definition Audio  Device)" 
						if (AudioSoundDevice.Contains(fndevice.Name))
						{
							found_audio_device = true;
							Logger.LoggerClient.Log.LogInformation("Audio", "Found audio device: " + AudioSoundDevice);
							break;
						}
					}
				}
				if (!found_audio_device)
				{
					Logger.LoggerClient.Log.LogWarning("Audio", "Did not find audio device for Audio object (2).");
				}
				try
				{
					Load(aFilename, found_audio_device, fndevice);
				}
				catch (Exception)
				{
					DisposeSingleThreaded();
					// Both attempts failed, so the graph is torn down and the caller gets the
					// exception.
					throw;
				}
			}
		}
		/// <summary>
		/// Creates a fresh graph and, if asked, binds the chosen device by its display name. The
		/// device is added as "Audio Device" before RenderFile, so rendering can connect to that
		/// renderer and SetupDemux can find it by that name.
		/// </summary>
		private void Load(string aFilename, bool use_audio_device, NDxNet.Device.DsDevice fndevice)
		{
			Type comtype = null;
			m_UseDciDsp = false;

			comtype = System.Type.GetTypeFromCLSID(NDxNet.Clsid.FilterGraph);
			mGraphO = Activator.CreateInstance(comtype);

			mGraph = (NDxNet.IGraphBuilder)mGraphO;

			if (use_audio_device)
			{
				string name;
				fndevice.Mon.GetDisplayName(null, null, out name);
				audioDeviceFilter = (IBaseFilter)Marshal.BindToMoniker(name);

				Result = mGraph.AddFilter(audioDeviceFilter, "Audio Device");
			}

			//specify the input file with .RenderFile
			Result = mGraph.RenderFile(aFilename, null);
			// A failing HRESULT becomes an exception, which the constructor catches for its retry.
			if (Result != S_OK)
				Marshal.ThrowExceptionForHR(Result);

			// initialization of WAVEFORMATEX
			mWfx = new WAVEFORMATEX();
			// Fixed at 2 channels and 16 bits; mWfx takes the computed format only if the splice
			// reaches the format step.
			SetupDemux(2, 16, ref mWfx);

			mCtrl = (NDxNet.IMediaControl)mGraph;
			mEvt = (NDxNet.IMediaEventEx)mGraph;
			mPos = (NDxNet.IMediaPosition)mGraph;
			mSeek = (NDxNet.IMediaSeeking)mGraph;
			mBa = (NDxNet.IBasicAudio)mGraph;

			// m_UseDciDsp is set when no filter named "DC-DSP Filter" is in the graph.
			Result = mGraph.FindFilterByName("DC-DSP Filter", out mDCDSPFilter);
			if (Result != S_OK)
			{
				m_UseDciDsp = true;
			}
		}

		public void Play()
		{
			lock (this)
			{
				Result = mCtrl.Run();
			}
		}
		/// <summary>
		/// Query the mfile duration  
		/// </summary>
		public long Duration
		{
			get
			{
				lock (this)
				{
					long current = 0;
					long stop;
					// The shell-read duration is tried first, and a result of 0 falls back to
					// IMediaSeeking.GetDuration.
					current	=	NDxNet.MediaDurationInfo.ShellReadDuration(mFileName);
					if (current == 0)
					{
						Result	=	mSeek.GetDuration(out current);	
					}
					stop	=	current;

					return stop;
				}
			}
		}
		public void Stop()
		{
			lock (this)
			{
				Result = mCtrl.Stop();
			}
		}

		/// <summary>
		/// Set the playout start position and period
		/// </summary>
		/// <param name="seekpos">start position</param>
		/// <param name="period">playout period</param>
		public void set_CurrentPosition(long seekpos, long period)
		{
			lock (this)
			{
				NDxNet.DsOptInt64 pos = NDxNet.MediaDurationInfo.GetCorrectPosition(mFileName, mSeek, seekpos);
				NDxNet.DsOptInt64 stop = NDxNet.MediaDurationInfo.GetCorrectPosition(mFileName, mSeek, seekpos + period);
				// Both ends are mapped by GetCorrectPosition from seekpos and seekpos + period; a
				// negative period would put stop before start, so stop is clamped to pos.
				if (stop.Value < pos.Value)
				{
					stop.Value = pos.Value;
				}

				//Seek (direct positioning)
				Result = mSeek.SetPositions(pos, SeekingFlags.AbsolutePositioning, stop, SeekingFlags.AbsolutePositioning);

				//break up if no error
				if (Result == 0)
				{
					pos = null;
					stop = null;
				}
			}
		}

		public void set_Volume(int aVol)
		{
			lock (this)
			{
				// The value goes straight to IBasicAudio.put_Volume, which takes hundredths of a
				// decibel from -10000 to 0.
				mBa.put_Volume(aVol);
			}
		}

		public void Pause()
		{
			lock (this)
			{
				Logger.LoggerClient.Log.LogInformation("NDxsPlay", mFileName + " --PAUSE");
				Result = mCtrl.Pause();
			}
		}

		/// <summary>
		/// double value that controls the speed of the audio playout
		/// </summary>
		/// <param name="dRateAdjust"></param>
		public void SetRate(double dRateAdjust)
		{
			lock (this)
			{
				double iRate;
				short iplaybackRate;

				// A rate of 0 is treated as normal speed, 1.0.
				if (dRateAdjust.Equals(0))
				{
					dRateAdjust = 1.0;
				}
				Result = S_OK;
				// The state is read before Stop, so only a graph that was running is restarted; a
				// paused graph is left stopped.
				bool wasPlaying = Playing;
				Result = mCtrl.Stop();
				if (mPos != null)
				{
					Result = mPos.get_Rate(out iRate);
					if (Result == S_OK)
					{
						double newRate = dRateAdjust;
						Result = mPos.put_Rate(newRate);

						if (Result == S_OK)
						{
							// mRate is kept only when put_Rate accepts the new value.
							this.mRate = newRate;

							iplaybackRate = 1000;
							iplaybackRate *= (short)newRate;
						}
					}
				}
				if (wasPlaying)
				{
					Result = mCtrl.Run();
				}
			}
		}
		public void SetStreaming(bool a_Enable)
		{
			// Locks on an interned string literal, so one lock shared by every instance guards the
			// flag.
			lock ("Audio.Streaming.Lock")
			{
				m_bStreaming = a_Enable;
			}
		}
		/// <summary>
		/// Explicit 18-byte layout that matches the native WAVEFORMATEX; cbSize 0 means no extra
		/// format bytes follow.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 18)]
		public struct WAVEFORMATEX
		{
			[FieldOffset(0)]
			public short wFormatTag;
			[FieldOffset(2)]
			public short nChannels;
			[FieldOffset(4)]
			public int nSamplesPerSec;
			[FieldOffset(8)]
			public int nAvgBytesPerSec;
			[FieldOffset(12)]
			public short nBlockAlign;
			[FieldOffset(14)]
			public short wBitsPerSample;
			[FieldOffset(16)]
			public short cbSize;
		}

		/// <summary>
		/// Inserts an ACM Wrapper and a Sample Grabber in front of the audio device to set the PCM output format
		/// </summary>
		private void SetupDemux(short aChannel, short aBits, ref WAVEFORMATEX wfx)
		{
			// if aBits or aChannel is 0 the default media type is kept
			if ((aBits == 0) || (aChannel == 0))
			{
				return;
			}
			NDxNet.IBaseFilter audioRendererFilter;

			// An ACM Wrapper already in the graph means the splice was done before, so nothing is
			// changed.
			Result = mGraph.FindFilterByName("ACM Wrapper", out audioRendererFilter);
			if (Result == S_OK)
			{
				return;
			}

			audioRendererFilter = null;
			// Looks first for the renderer added by Load under the name "Audio Device", then for
			// the default DirectSound renderer that RenderFile may have added.
			Result = mGraph.FindFilterByName("Audio Device", out audioRendererFilter);
			if (Result != S_OK)
			{
				Result = mGraph.FindFilterByName("Default DirectSound Device", out audioRendererFilter);
			}
			if (Result == S_OK)
			{
				NDxNet.IBaseFilter sampleGrabberFilter;
				NDxNet.IBaseFilter grabberFilter;
				NDxNet.IPin pRenderPinFilter01;
				NDxNet.IPin pRenderPinFilter02;
				NDxNet.IPin pAudioDemuxIn;
				NDxNet.IPin pAudioDemuxOut;
				NDxNet.IPin pGrabberOut;


				// Takes the renderer's input pin and its upstream peer, then disconnects both so
				// new filters can go between them.
				Result = this.GetPin(audioRendererFilter, NDxNet.PinDirection.Input, out pRenderPinFilter01);
				if (Result == S_OK)
				{
					Result = pRenderPinFilter01.ConnectedTo(out pAudioDemuxOut);
					if (Result == S_OK)
					{
						Result = mGraph.Disconnect(pRenderPinFilter01);
						if (Result == S_OK)
						{
							Result = mGraph.Disconnect(pAudioDemuxOut);
							if (Result == S_OK)
							{
								Result = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "ACM Wrapper", out sampleGrabberFilter);
								if (Result != S_OK)
								{
									// If there is no ACM Wrapper, the original connection is
									// restored so that playback still works.
									mGraph.Connect(pAudioDemuxOut, pRenderPinFilter01);
									return;
								}
								Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Got ACM Wrapper now get pins too");

								// pAudioDemuxIn gets the ACM Wrapper's output pin and pGrabberOut
								// its input pin.
								Result = this.GetPin(sampleGrabberFilter, NDxNet.PinDirection.Output, out pAudioDemuxIn);
								Result = this.GetPin(sampleGrabberFilter, NDxNet.PinDirection.Input, out pGrabberOut);

								if (Result != S_OK)
								{
									return;
								}

								Result = mGraph.AddFilter(sampleGrabberFilter, "ACM Wrapper");
								if (Result != S_OK)
								{
									return;
								}
								Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Added ACM Wrapper now Connect pins too");
								Result = mGraph.Connect(pAudioDemuxOut, pGrabberOut);
								if (Result != S_OK)
								{
									return;
								}

								pGrabberOut = null;
								Logger.LoggerClient.Log.LogInformation("NDxsPlay", "ACM Wrapper now ready. Getting Sample Grabber filter..");

								Result = this.GetBaseFilter(FilterCategory.LegacyAmFilterCategory, "SampleGrabber", out grabberFilter);
								if (Result != S_OK)
								{
									return;
								}
								NDxNet.ISampleGrabber sampleGrabber = (NDxNet.ISampleGrabber)grabberFilter;

								Result = mGraph.AddFilter(grabberFilter, "SampleGrabber");
								if (Result != S_OK)
								{
									return;
								}
								Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Added Sample Grabber.");

								// No copy of the samples is kept. Mode 1 selects BufferCB on this
								// instance for each buffer.
								sampleGrabber.SetBufferSamples(false);
								//this is the cb function declared below
								sampleGrabber.SetCallback(this, 1);

								Result = this.GetPin(grabberFilter, NDxNet.PinDirection.Input, out pRenderPinFilter02);
								if (Result != S_OK)
								{
									return;
								}

								Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Connecting Sample Grabber.");
								Result = mGraph.Connect(pAudioDemuxIn, pRenderPinFilter02);
								if (Result != S_OK)
								{
									return;
								}
								Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Connected Sample Grabber. Setting ACM output format.");
								// The ACM Wrapper's output pin is used as IAMStreamConfig to force
								// its output format.
								NDxNet.IAMStreamConfig pByeBye = (NDxNet.IAMStreamConfig)pAudioDemuxIn;

								int iCount;
								int iSize;
								pByeBye.GetNumberOfCapabilities(out iCount, out iSize);

								NDxNet.AMMediaType p = new NDxNet.AMMediaType();

								NDxNet.AMMediaType pt = new NDxNet.AMMediaType();

								Result = pAudioDemuxIn.ConnectionMediaType(pt);

								Audio.WAVEFORMATEX pgstwfx = new Audio.WAVEFORMATEX();
								// Keeps the sample rate of the current connection. For example,
								// 44100 Hz with 2 channels and 16 bits gives nBlockAlign 2*2 = 4
								// and nAvgBytesPerSec 44100*4 = 176400; checked makes an overflow
								// throw.
								pgstwfx = (Audio.WAVEFORMATEX)Marshal.PtrToStructure(pt.formatPtr, typeof(Audio.WAVEFORMATEX));
								p = pt;

								short aFormat = 1; //PCM

								Audio.WAVEFORMATEX t = new Audio.WAVEFORMATEX();
								t.nSamplesPerSec = pgstwfx.nSamplesPerSec;

								t.nChannels = aChannel;
								t.wBitsPerSample = aBits;
								t.nBlockAlign = checked((short)((aBits / 8) * aChannel));

								t.nAvgBytesPerSec = checked(t.nSamplesPerSec * t.nBlockAlign);
								t.wFormatTag = aFormat;
								wfx = t;
								// The old format block is freed and replaced by an HGlobal copy of
								// the new one, which is freed again right after SetFormat.
								Marshal.FreeCoTaskMem(pt.formatPtr);
								p.formatPtr = Marshal.AllocHGlobal(Marshal.SizeOf(t));
								Marshal.StructureToPtr(t, p.formatPtr, true);

								p.majorType = NDxNet.MediaType.Audio;
								p.subType = NDxNet.MediaSubType.PCM;
								p.fixedSizeSamples = true;
								p.formatType = NDxNet.FormatType.WaveEx;

								Result = pByeBye.SetFormat(p);
								Marshal.FreeHGlobal(p.formatPtr);
								p.formatPtr = IntPtr.Zero;
								if (Result != S_OK)
								{
									return;
								}
								Logger.LoggerClient.Log.LogInformation("NDxsPlay", "ACM output format ready finalizing.");

								Result = this.GetPin(grabberFilter, NDxNet.PinDirection.Output, out pAudioDemuxIn);
								if (Result != S_OK)
								{
									return;
								}
								// Connects the grabber output to the renderer input, which
								// completes the path decoder, ACM Wrapper, SampleGrabber,
								// renderer.
								Result = mGraph.Connect(pAudioDemuxIn, pRenderPinFilter01);
								if (Result != S_OK)
								{
									return;
								}
								Logger.LoggerClient.Log.LogInformation("NDxsPlay", "Graph ready no advance..");
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Fetches up to 32 pins in one call and returns the first one whose direction matches. The
		/// finally block releases every fetched raw pointer and the enumerator, whether or not a
		/// pin was found. Pins past the 32nd are never examined.
		/// </summary>
		private int GetPin(NDxNet.IBaseFilter aFilter, NDxNet.PinDirection aDir, out NDxNet.IPin aPin)
		{
			aPin = null;
			int MAX_PIN = 32;
			IntPtr[] pins = null;
			int fetched = 0;
			NDxNet.IPin[] pPin = null;
			NDxNet.IEnumPins pEnum = null;
			NDxNet.PinDirection pPinDir;

			try
			{
				pins = new IntPtr[MAX_PIN];
				aFilter.EnumPins(out pEnum);
				pEnum.Next(MAX_PIN, pins, out fetched);
				pPin = new NDxNet.IPin[fetched];
				int idx;
				for (idx = 0; idx < fetched; idx++)
				{
					pPin[idx] = (NDxNet.IPin)(Marshal.GetObjectForIUnknown(pins[idx]));
					pPin[idx].QueryDirection(out pPinDir);
					if (pPinDir == aDir)
					{
						aPin = pPin[idx];
						return S_OK;
					}
				}
				aPin = null;
				return S_FALSE;
			}
			finally
			{
				if (pEnum != null)
				{
					for (int idx = 0; idx < fetched; idx++)
					{
						Marshal.Release(pins[idx]);
					}
					pins = null;
					pPin = null;
					while (Marshal.ReleaseComObject(pEnum) > 0);
					pEnum = null;
				}
			}
		}


		#region ISampleGrabberCB Members

		/// <summary>
		/// callback method that receives a pointer to the media sample
		/// </summary>
		/// <param name="SampleTime"></param>
		/// <param name="pSample"></param>
		/// <returns></returns>
		int NDxNet.ISampleGrabberCB.SampleCB(double SampleTime, NDxNet.IMediaSample pSample)
		{
			// SetCallback selects BufferCB, so this method is not the one in use; it returns 0.
			return 0;
		}

		/// <summary>
		/// callback that receives a pointer to the buffer
		/// </summary>
		/// <param name="SampleTime"></param>
		/// <param name="pBuffer"></param>
		/// <param name="BufferLen"></param>
		/// <returns></returns>
		int NDxNet.ISampleGrabberCB.BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
		{
			// Called for each buffer that passes the grabber; it returns 0 without reading the
			// data.
			return 0;
		}

		#endregion
	}
}
