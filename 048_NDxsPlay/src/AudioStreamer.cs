/*
 * Plays one audio file through a DirectShow filter graph. The constructor creates the graph object
 * and looks up a stream-data filter by friendly name in the legacy filter category through the
 * system device enumerator. It adds that filter to the graph, renders the file, and casts the same
 * graph object to its control, event, position, seeking and audio interfaces. Play, Stop, Pause,
 * seeking, volume and rate each forward to one of those interfaces under a lock on the instance.
 * Dispose aborts the graph and releases the graph object and the DSP filter.
 */
namespace NDxsPlay
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Security.Permissions;
	using NDxNet;
	// DirectShow is the stand-in of stubs/DirectShow here: its objects come from DsActivator and are let go by DsMarshal.
	using Activator = NDxNet.DsActivator;
	using Marshal = NDxNet.DsMarshal;

	[PermissionSet(SecurityAction.Demand,Name="FullTrust")]
	public class AudioStreamer : IDisposable
	{

		private const int WM_GRAPHNOTIFY  = 0x00008001; //     wm_graphnotify
		private const int WS_CHILD = 0x40000000; //     ws_child 
		private const int WS_CLIPCHILDREN = 0x02000000; //     ws_clipchildren 
		private const int WS_CLIPSIBLINGS = 0x04000000; //     ws_clipsiblings 

		// callback handed to the stream filter when playing starts
		private NDxNet.DataCallback cb;
		/// <summary>
		/// Kept so that set_CurrentPosition can pass the file path to MediaDurationInfo when it
		/// converts seek positions.
		/// </summary>
		private string m_path;
		private NDxNet.IGraphBuilder m_graphBuilder=null;
			
	

		/// <summary>
		/// Every graph interface field below is a cast of this one object, so Dispose releases only
		/// this object and nulls the others.
		/// </summary>
		private object m_graphobj = null; //COM DirectShow outer object
		
		private NDxNet.IMediaControl m_mediaCtrl;
		private NDxNet.IMediaEventEx m_mediaEvt;
		private NDxNet.IMediaPosition m_mediaPos;
		private NDxNet.IMediaSeeking m_mediaSeek;
		private NDxNet.IBasicAudio audio;
		private NDxNet.IBaseFilter m_filterDCDSP;
		private NDxNet.IBaseFilter m_StreamPridelio;
		private NDxNet.IStreamDataPridelio iPridelio;

		/// <summary>
		/// Left at its default of 0, so comparisons against S_OK test for the zero success HRESULT.
		/// </summary>
		private int S_OK;
		private int S_FALSE = 1;

		//  Integer values return by DirectShow library calls
		private int m_retVal;
		private int m_playbackResult;
		long EvHandle = 0;
		bool isclosed;
		/// <summary>
		/// Set true by the constructor when the rendered graph contains no filter named "DC-DSP
		/// Filter".
		/// </summary>
		bool isMPEGA;


		/// <summary>
		/// Records the last rate that SetRate applied after a successful get_Rate.
		/// </summary>
		private Double PlayRate = 1;

		#region IDisposable Member

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Fetches up to 32 pins in one Next call and returns S_OK with the first pin whose
		/// direction equals aDir; otherwise it returns S_FALSE with aPin null. The finally block
		/// releases every raw pointer fetched, including on the early return.
		/// </summary>
		private int FindFilter(NDxNet.IBaseFilter aFilter, NDxNet.PinDirection aDir, out NDxNet.IPin aPin )
		{
			aPin = null;

			int EnumFetched = 32;

			IntPtr[] tmppins = null;
			int num = 0;
			NDxNet.IPin[] pins = null;
			NDxNet.IEnumPins iEnum = null;


			try
			{
				NDxNet.PinDirection aPinDir;
				int i;


				tmppins = new IntPtr[EnumFetched];

				aFilter.EnumPins(out iEnum);
				iEnum.Next(EnumFetched, tmppins, out num);

				pins = new NDxNet.IPin[num];

				for (i = 0; i < num; i++ ) {

					pins[i] = (NDxNet.IPin)Marshal.GetObjectForIUnknown(tmppins[i]);

					pins[i].QueryDirection(out aPinDir);

					if (aPinDir == aDir) {

						aPin = pins[i];

						return S_OK;

					}

				}

					aPin = null;
				return S_FALSE;
			}
			finally {

				if (iEnum != null) {

					for (int i = 0; i < num; i++ ) {
						Marshal.Release(tmppins[i]);
					}

					pins[0] = null;
					tmppins = null;
					pins = null;

					// Repeats until the reference count reaches zero, so the enumerator wrapper
					// keeps no references afterwards.
					while (Marshal.ReleaseComObject(iEnum) > 0 )
						; 

					iEnum = null;

				}

			}

		}

		/// <summary>
		/// Under the instance lock, the graph part runs only while isclosed is false, which makes a
		/// second call skip it. The DSP filter block sits outside that check but nulls the field,
		/// so repeating it does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			lock(this)
			{
				if(!isclosed)
				{
					try{
						// If the constructor got a null filename, m_graphBuilder is null and this
						// throws; the empty catch lets disposal continue.
						m_graphBuilder.Abort();
					}catch(Exception)
					{
						

					}
				
					if (m_graphobj != null) 
					{ 
						while (Marshal.ReleaseComObject(m_graphobj) > 0 );

						m_graphobj = null;

					}

					audio = null;

					// FilterGraph tools			
					m_mediaPos = null;
					m_mediaSeek = null;
					m_graphBuilder = null;
					m_mediaCtrl = null;
					m_mediaEvt = null;

					S_OK = 0;
					S_FALSE = 1;
				}



				if(m_filterDCDSP != null)
				{
					while (Marshal.ReleaseComObject(m_filterDCDSP) > 0);
					m_filterDCDSP = null;
				}

				isclosed = true;
			}
		}

		/// <summary>
		/// Reads the state with a zero timeout and treats any state other than paused or stopped as
		/// playing.
		/// </summary>
		public bool Playing
		{
			get
			{
				int state;
				m_retVal = m_mediaCtrl.GetState(0,out state);
				if (state == (int)State.Paused || state == (int)State.Stopped) 
				{
					return false;
				}
				return true;
			}
		}

		public long CurrentPosition
		{
			get
			{
				double x;
				m_mediaPos.get_CurrentPosition(out x);
				// IMediaPosition reports seconds as a double, so 2.5 s becomes 2500 ms.
				Int64 res = (Int64)(x * 1000);

				return res;
				
			}
		}


		/// <summary>
		/// Enumerates the monikers of the category clsid, reads each FriendlyName, and binds the
		/// first exact, case-sensitive match to IBaseFilter. A match exits through the release
		/// sequence below with S_OK. When the list runs out, Next's non-zero code is returned from
		/// inside the loop.
		/// </summary>
		private int FindFilter(System.Guid clsid, string filtername, out NDxNet.IBaseFilter afilter)
		{
			
			String tmp = clsid.ToString();


			System.Type dev_enum_type = null;
			object comWork = null;
			afilter = null;

			UCOMIEnumMoniker mEnum = null;


			dev_enum_type = Type.GetTypeFromCLSID(Clsid.SystemDeviceEnum);

			if (dev_enum_type == null) {

				throw new NotImplementedException("System Device Enumerator");
			}


			comWork = Activator.CreateInstance(dev_enum_type);


			UCOMIMoniker[] mFilters;

			NDxNet.Device.ICreateDevEnum m_iCreateDevEnum = (NDxNet.Device.ICreateDevEnum)comWork;



			Guid type = clsid;
			m_retVal = m_iCreateDevEnum.CreateClassEnumerator(
				ref type,
				out mEnum,
				0);

			mEnum.Reset();
			m_retVal = 0;

			mFilters = new UCOMIMoniker[1];
			while (m_retVal == 0) {

				int Fetched;

				m_retVal = mEnum.Next(1, mFilters, out Fetched);


				// Because S_OK is 0, the end of the enumeration (S_FALSE from Next) leaves through
				// this return.
				if (m_retVal != S_OK) {

					return m_retVal;
				}

				NDxNet.Device.IPropertyBag iPropertyBag;
				object bagObj = null;
				
				Guid iid = typeof(NDxNet.Device.IPropertyBag).GUID;

				mFilters[0].BindToStorage(null, null, ref iid, out bagObj);

				iPropertyBag = (NDxNet.Device.IPropertyBag)bagObj;

				object val = null;
				m_retVal = iPropertyBag.Read("FriendlyName", ref val, IntPtr.Zero);

				if (m_retVal != S_OK) {

					Marshal.ThrowExceptionForHR(m_retVal);

				}

				string strVal = val as string;

				// A device without a usable name stops the search with an exception instead of
				// being skipped.
				if ((strVal == null) || (strVal.Length < 1)) {
					throw new NotImplementedException("Device FriendlyName");
				}

				if (strVal == filtername) {

					Guid filtertype = typeof(NDxNet.IBaseFilter).GUID;

					object comObj = null;

					mFilters[0].BindToObject(null,null, ref filtertype, out comObj);

					while (Marshal.ReleaseComObject(bagObj) > 0)
						;

					while (Marshal.ReleaseComObject(iPropertyBag) > 0)
						;

					if (comObj != null) {

						afilter = (NDxNet.IBaseFilter)comObj;
						comObj = null;
						// m_retVal is still 0 from the Read call here, so the loop ends and the
						// releases below run.
						break;



					}

					while (Marshal.ReleaseComObject(comObj) > 0 )
						; 

				}

				while (Marshal.ReleaseComObject(bagObj) > 0 )
					; 

				val = null;
				strVal = null;
				

			}

			while (Marshal.ReleaseComObject(m_iCreateDevEnum) > 0 )
				; 

			m_iCreateDevEnum = null;
			dev_enum_type = null;

			while (Marshal.ReleaseComObject(comWork) > 0 )
				; 

			comWork = null;

			while (Marshal.ReleaseComObject(mEnum) > 0 )
				; 

			mEnum = null;

			if (mFilters[0] != null) {

				while (Marshal.ReleaseComObject(mFilters[0]) > 0); 
			}

			mFilters[0] = null;


			if (afilter != null) {

				return S_OK;

			}
			else {

				return S_FALSE;
			}

		}



		/// <summary>
		/// Builds a DirectShow graph that renders the given audio file
		/// </summary>
		/// <param name="aFilename">The audio file path</param>
		public AudioStreamer(string aFilename)
		{
			// A null filename leaves every graph field null, so the other members then dereference
			// null.
			if (aFilename != null)
			{
				m_path = @aFilename;

				if (System.IO.File.Exists(aFilename) == false)
				{
					throw new IOException("File: " + aFilename + " does not exist");
				}
		
				System.Type comType = null;


				isMPEGA=false;
				comType  = System.Type.GetTypeFromCLSID(Clsid.FilterGraph);

				m_graphobj = (object)Activator.CreateInstance(comType);


				m_graphBuilder = (NDxNet.IGraphBuilder)m_graphobj; 

			
			

				// The filter must be found and added before RenderFile. Play also needs iPridelio,
				// which is cast from it.
				m_retVal = FindFilter(NDxNet.FilterCategory.LegacyAmFilterCategory, "PRIDELIO StreamDataPridelio", out m_StreamPridelio);
				if (m_StreamPridelio == null)
				{
					throw new NotImplementedException("PRIDELIO StreamDataPridelio");
				}
				m_retVal = m_graphBuilder.AddFilter(m_StreamPridelio, null);

				iPridelio = (IStreamDataPridelio)m_StreamPridelio;

			
			
				m_retVal = m_graphBuilder.RenderFile(@aFilename, null);

				// Any non-zero result is handed to ThrowExceptionForHR.
				if (m_retVal != 0)
				{
					Marshal.ThrowExceptionForHR(m_retVal);
				}

				// Query the graph interfaces
				m_mediaCtrl = (NDxNet.IMediaControl)m_graphobj;
				m_mediaEvt = (NDxNet.IMediaEventEx)m_graphobj; 
				m_mediaPos = (NDxNet.IMediaPosition)m_graphobj;
				m_mediaSeek = (NDxNet.IMediaSeeking)m_graphobj;
				audio = (NDxNet.IBasicAudio)m_graphobj;

				// Only the absence of this named filter is recorded, in isMPEGA. m_filterDCDSP is
				// released in Dispose.
				m_retVal = m_graphBuilder.FindFilterByName("DC-DSP Filter", out m_filterDCDSP);

				if(m_retVal != S_OK)
				{
					isMPEGA=true;						
				}
			}

		}

		/// <summary>
		/// Initializes the stream filter and hands it cb before each Run, so a repeated Play
		/// re-initializes it.
		/// </summary>
		public void Play()
		{
			lock(this)
			{
				iPridelio.Initialize();

				iPridelio.callback(cb);
				m_retVal = m_mediaCtrl.Run(); //play
			}
		}
	
		public  long Duration
		{
			get
			{
				long duration=0;
				lock(this)
				{
					duration = 0;

					m_mediaSeek.GetDuration(out duration);
				}

				return duration;
			}
		}

		public void Stop()
		{
			lock(this)
			{
				m_retVal = m_mediaCtrl.Stop(); //stop
				if(m_retVal != 0)
					return;
			}
		
		}

		/// <summary>
		/// Converts seekpos and seekpos + period through MediaDurationInfo and sets both as
		/// absolute positions. If the converted stop is smaller than the converted start, stop is
		/// raised to start.
		/// </summary>
		public void set_CurrentPosition(long seekpos,long period)
		{
			lock(this)
			{
				DsOptInt64 Current;
				DsOptInt64 Stop;

				Current = MediaDurationInfo.GetCorrectPosition(m_path,m_mediaSeek,seekpos);
				Stop= MediaDurationInfo.GetCorrectPosition(m_path,m_mediaSeek,(seekpos + period));

				if(Stop.Value < Current.Value)
				 Stop.Value = Current.Value;
				m_retVal = m_mediaSeek.SetPositions(Current,SeekingFlags.AbsolutePositioning,Stop,SeekingFlags.AbsolutePositioning);
				Current = null;
				Stop = null;
			}
		}


		public void set_Volume(int aVol)
		{
			lock(this)
			{
				audio.put_Volume(aVol);
			}
		}

		public void Pause()
		{
			lock(this)
			{
				m_retVal = m_mediaCtrl.Pause(); //pause
				if(m_retVal != 0)
						return;
			}
		
		
		}

		/// <summary>
		/// A rate of 0 is replaced by 1. The graph is stopped first, and the method returns if that
		/// fails. If get_Rate then succeeds, the new rate is applied, stored in PlayRate and
		/// playback restarts. Otherwise the graph stays stopped and only sBuffInfoLen is computed,
		/// e.g. 1.5 gives 1500.
		/// </summary>
		public void SetRate(double dRateAdjust)
		{
			lock(this)
			{
				double dblCurRate;
				short sBuffInfoLen;

				if(dRateAdjust.Equals(0))
				{
					dRateAdjust = 1;
				}

				m_retVal = S_OK;
				// STOP
				m_retVal = m_mediaCtrl.Stop();
				if(m_retVal != 0)
					return;

				if(m_mediaPos!=null)
				{
					// ADJUST SPEED - Get Current Rate
					m_retVal = m_mediaPos.get_Rate(out dblCurRate);
					if(m_retVal == 0)
					{    
						double dbTemp = dRateAdjust;
						m_retVal = m_mediaPos.put_Rate(dbTemp);

						// keep the new playback speed
						PlayRate = dbTemp;

						// restart playback
						m_retVal += m_mediaCtrl.Run();
					}
					else
					{
						// Convert.ToInt16 throws OverflowException for results above 32767, i.e.
						// rates above 32.767.
						sBuffInfoLen = Convert.ToInt16(1000*dRateAdjust);
					}
				}
			}
			
		} 
	} //class
} 
