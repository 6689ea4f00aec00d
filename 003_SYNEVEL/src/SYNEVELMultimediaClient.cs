using System;
using System.Collections;
using System.Collections.Generic;
using SYNEVEL.FileUtility;
using EvbeVel;

using Pridelio.ExternalApplicationUtil;
using WorkstationUtil;

using DocManager;

using Logger;

using Update;

using Streamer;

using Whiteboard;

using MarkerTool;

using ThumbCapture;

using MixerControl;

using NPlayerApi;
using ScreenTransfer;

using Roundabout;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

namespace SYNEVEL
{
	public partial class SYNEVELMultimediaClient : IAudioOwner, IFileUtilOwner, IWorkstationUtilOwner, 
        IWhiteboardOwner, IMarkerOwner, ILicenseClientOwner,
        EvbeVel.IExternalAppUtilMessagingInteface, EvbeVel.IExternalAudioSource,
        IEvbeVel, ICMCConnection, ICMCAudio, ICMCScreen, ICMCWorkstation, ICMCPlayer, ICMCMarker,
        ICMCMixer, ICMCBrowser, ICMCFile, ICMCStreamer, ICMCWhiteboard, ICMCExternalApplication, IDisposable
    {

        #region Public Events

        public event SYNEVELConnected m_eConnected;
		public event SYNEVELOnDataReceived m_eDataReceived;
		public event SYNEVELOnSendObject m_eSendObject;
		public event SYNEVELOnRemoteResponse m_eRemoteResponse;
		public event SYNEVELOnError m_eError;
		public event SYNEVELOnMembersChanged m_eMemberChanged;
		public event SYNEVELOnDisConnected m_eDisConnected;
        public event SYNEVELOnConnectionProblem m_eConnectionProblem;
        public event SYNEVELConnectionStatusChanged m_eConnectionStatusChanged;


        public event SYNEVELOnAudioConnectionStatusChanged m_eAudioConnectionStatusChanged;
        public event SYNEVELOnAudioError m_eAudioError;
        public event SYNEVELOnAudioLevel m_eAudioLevel;

        public event SYNEVELOnScreenTransferStop m_eScreenTransferStop;
        public event SYNEVELOnScreenTransferStart m_eScreenTransferStart;
        public event SYNEVELOnSnapshotReceived m_eSnapshotReceived;
        public event SYNEVELOnThumbnailUpdated m_eThumbnailUpdated;
        public event SYNEVELOnThumbnailReceiveStart m_eThumbnailReceive;
        public event SYNEVELOnThumbnailReceiveStop m_eThumbnailStop;
        public event SYNEVELOnThumbnailReceived m_eThumbnailReceived;
        public event SYNEVELOnSnapsReceived m_eSnapsReceived;
        public event SYNEVELOnScreenError m_eScreenError;

        public event SYNEVELOnPlayerAnnotationCallback m_ePlayerAnnotationCallback;
        public event SYNEVELOnPlayerEventCallback m_ePlayerEventCallback;
        public event SYNEVELOnPlayerTimelineInfo m_ePlayerTimelineInfo;

        public event SYNEVELOnMixerVolumeChanged m_eMixerVolumeChanged;
        public event SYNEVELOnMixerSidetoneChanged m_eMixerSidetoneChanged;
        public event SYNEVELOnMixerAudioDeviceEventOccured m_eMixerAudioDeviceEventOccured;

        public event SYNEVELOnApplicationListArrived m_eApplicationListArrived;
        public event SYNEVELOnApplicationClosed m_eApplicationClosed;
        public event SYNEVELOnDocumentClosed m_eDocumentClosed;
        public event SYNEVELOnApplicationStarted m_eApplicationStarted;
        public event SYNEVELOnApplicationBlocked m_eApplicationBlocked;
        
        public event SYNEVELOnFileUtilFolderShare m_eFileUtilFolderShare; 
        public event SYNEVELOnFileUtilFileListReceived m_eFileUtilFileListReceived; 
        public event SYNEVELOnFileUtilShareListReceived m_eFileUtilShareListReceived; 
        public event SYNEVELOnFileUtilStartTransfer m_eFileUtilStartTransfer; 
        public event SYNEVELOnFileUtilFolderUpdated m_eFileUtilFolderUpdated;

        public event SYNEVELOnPropertyChanged m_ePropertyChanged;

        /// Whiteboard events.
        public event SYNEVELOnWhiteboardClosed m_eWhiteboardClosed;

        public event SYNEVELOnMarkerClosed m_eMarkerClosed;

        /// license events.
        public event LicenseEventHandler m_eLicenseEvent;  // license events

        public event DelegateUpdateFileTransferStarted m_eUpdateTransferStarted;
        public event DelegateUpdateFileTransferFinished m_eUpdateTransferFinished;
        public event DelegateUpdateFileTransferError m_eUpdateTransferError;
        #endregion  // Public Events.

        private delegate void DelegateOnClientConnected();
        
        private class ClassroomSession
        {
            public object Classroom;
            public object Session;

            public ClassroomSession( object a_Classroom, object a_Session)
            {
                Classroom   = a_Classroom;
                Session     = a_Session;
            }

            public override int GetHashCode()
            {
                int iHashCodeClass;
                int iHashCodeSession;

                if ( Classroom == null)
                    iHashCodeClass = 1;
                else
                    iHashCodeClass = Classroom.GetHashCode();

                if ( Session == null)
                    iHashCodeSession = 1;
                else
                    iHashCodeSession = Session.GetHashCode();

                return iHashCodeSession * iHashCodeClass;
            }

            public bool Equals( object o, object p)
            {
                return p.GetHashCode() == o.GetHashCode();
            }

            public override bool Equals(object o)
            {
                ClassroomSession other = o as ClassroomSession;
                return other != null && object.Equals(Classroom, other.Classroom) && object.Equals(Session, other.Session);
            }
        }

        #region Private Variable Declarations.

        private CAudioInterface m_Audio;
        private IFileUtil m_Transfer;
        private ScreenTransfer.Server m_Server;
        private ScreenTransfer.Client m_ScreenClient;
        private MarkerTool.Marker m_Marker;
        private CWorkstationUtil m_WksUtil;
        private NPlayerApi.CPlayerApi m_PlayerMgr;
        private MixerControl.Mixer m_Mixer;
        private Streamer.StreamerControl m_Streamer;
        private Dictionary<ClassroomSession, Whiteboard.Client> m_Whiteboards;
        private SYNEVELSideExtAppUtilConnection m_ExternAppUtilConnection;
        private DocManager.DocumentOpener m_DocumentOpener;
        private ThumbCapture.Capture m_ThumbCapture;
        private bool m_bLocalEvent;
        private int m_iState;
        private string[] m_strArguments;
        private System.Threading.Thread m_Thread;
        private string m_strClientName;
        private Roundabout.ConnectivityClient m_Client;
        private Roundabout.Finder m_Finder;
        private string m_strAppType;
        private string m_strCrossroad;
        private Update.UpdateClient m_UpdateClient;
        private bool m_bMultipleStreamProcessing;
        private bool m_bPlayerRec;
        private bool m_bVoIPRec;
        private MixerControl.StudyAudioDevice m_DesiredRecordingDevice;
        private MixerControl.StudyAudioDevice m_CurrentCaptureDevice;
        private object m_objMultipleStream;
        private Dictionary<string, List<MixerControl.StudyAudioDevice>> m_vecDeviceListByUrl;
        private bool m_bCurrentSidetoneMute;

        // Screen transfer attribute ids.
        private const short ATTR_FIRST_QUALITY = 1;
        private const short ATTR_SECOND_QUALITY = 2;
        private const short ATTR_BITRATE = 3;
        private const short ATTR_MAX_FPS = 4;
        private const short ATTR_MAX_PACKETSIZE = 6;
        private const short ATTR_DATA_RANDOMIZE_MODE = 7;
        private const short ATTR_PARITY = 8;
        private const short ATTR_AUTORESIZE = 11;
        private const short ATTR_INTERPOLATION_AUTORESIZE = 12;
        private const short ATTR_FULLUPDATE_ON_ERROR = 14;
        private const short ATTR_TIME_TO_SEND_HIGHQUALITY_ICON = 15;
        private const short ATTR_VIDEO_QUALITY = 16;
        private const short ATTR_TTL_VIDEO = 17;
        private const short ATTR_TTL_FILE = 18;
        private const short ATTR_CAPTUE_CARD_IN_USE = 19;
        private const short ATTR_MULTICAST_LOOPBACK = 20;

        // Thread execution state flags.
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        #endregion  // Private Variable Declarations.

        #region IDisposable

        public void Dispose()
        {
            if (m_Mixer != null)
                m_Mixer.Dispose();

            if (m_PlayerMgr != null)
                m_PlayerMgr.Dispose();

            if (m_Streamer != null)
                m_Streamer.Dispose();

            if (m_WksUtil != null)
                m_WksUtil.Dispose();

            if (m_Transfer != null)
                m_Transfer.Close();

            if (m_ThumbCapture != null)
                m_ThumbCapture.Stop();

            GC.SuppressFinalize(this);
        }

        #endregion  // IDisposable

		#region Public Variable Declarations.

        // 
        /// Public ICMCxxxx Accessor member variables.
        // 

        // IEvbeVel
        public IEvbeVel CommonInterface
        {
            get { return this; }
        }

        // ICMCConnection
        public ICMCConnection ConnectionInterface
        {
            get { return this; }
        }

        // ICMCAudio
        public ICMCAudio AudioInterface
        {
            get { return this; }
        }

        // ICMCScreen
        public ICMCScreen ScreenInterface
        {
            get { return this; }
        }

        // ICMCWorkstation
        public ICMCWorkstation WorkstationInterface
        {
            get { return this; }
        }

        // ICMCBrowser
        public ICMCBrowser BrowserInterface
        {
            get { return this; }
        }

        // ICMCPlayer
        public ICMCPlayer PlayerInterface
        {
            get { return this; }
        }

        // ICMCMixer
        public ICMCMixer MixerInterface
        {
            get { return this; }
        }

        // ICMCMarker
        public ICMCMarker MarkerInterface
        {
            get { return this; }
        }

        // ICMCFile
        public ICMCFile FileInterface
        {
            get { return this; }
        }

        // ICMCStreamer
        public ICMCStreamer StreamerInterface
        {
            get { return this; }
        }

        // ICMCWhiteboard
        public ICMCWhiteboard WhiteboardInterface
        {
            get { return this; }
        }

        // ICMCExternalApplication
        public ICMCExternalApplication ExtAppInterface
        {
            get { return this; }
        }
        #endregion  // Public Variable Declarations.

        #region Public IEvbeVel Interface Implementation.

        // TCM events.
        public void ClientConnectionProblem()
        {
            if (m_eConnectionProblem != null)
                m_eConnectionProblem();
        }

        public void ClientConnected(bool bReconnected)
        {
            if (m_eConnected != null)
                m_eConnected(bReconnected);

            if (m_UpdateClient != null)
            {
                DelegateOnClientConnected deleReq;
                deleReq = m_UpdateClient.QueryVersionUpdate;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[0];
                ProcMethodInvoker(cObjectToSend);
            }
        }

        public void ClientDisconnected()
        {
            if ( m_eDisConnected != null )
                m_eDisConnected( false);
        }

        public void ClientConnectionStatusChanged( ConnectionEventArgs e)
        {
            SYNEVELConnectionStatusChanged handler = m_eConnectionStatusChanged;

            if (handler != null )
                handler( e);

        }

        public void ClientDataReceived( IClient aFrom, byte[] aData )
		{
			// create a new 'Client' object to avoid wrong stored CCustomInfo objects
			SYNEVELClientAddress address;

            address = new SYNEVELClientAddress( aFrom.CustomInfo, aFrom.UniqueId);
			address.m_pInfo = new SYNEVELClientInfo();
			address.m_pInfo.m_strIPAddress = aFrom.IP;
			address.m_pInfo.m_strMACAddress = aFrom.MAC;
			address.m_pInfo.m_strUserName = aFrom.UserName;
			address.m_pInfo.m_strComputerName = aFrom.ComputerName;
            
            if ( m_eDataReceived!=null )
                m_eDataReceived( address, aData );
		}


        public void ClientLeft(Roundabout.IClient aClient)
		{
			SYNEVELClientAddress address;

            address = new SYNEVELClientAddress(aClient.CustomInfo, aClient.UniqueId);
			address.m_pInfo = new SYNEVELClientInfo();
			address.m_pInfo.m_strIPAddress = aClient.IP;
			address.m_pInfo.m_strMACAddress = aClient.MAC;
			address.m_pInfo.m_strUserName = aClient.UserName;
			address.m_pInfo.m_strComputerName = aClient.ComputerName;

            if ( m_eMemberChanged != null )
                m_eMemberChanged( address, true);    // True: generic left msg.
        }

		
		//
		//		SYNEVEL - Low Level Command Interface
		//
		///
		/// <summary> 
		///		Gets the local identity of the Client.
		/// <param name="a_rrcAddress"> a reference of a SYNEVELClientAddress which 
		///		returns client address </param>
		/// <returns> 0 for success.
		///			else error code
		/// </returns>
		///	</summary>
		//
		public virtual int WhoAmI( ref SYNEVELClientAddress a_rrcAddress )
		{
			a_rrcAddress = new SYNEVELClientAddress( m_Client.Me.CustomInfo, m_Client.Me.UniqueId);
			a_rrcAddress.m_pInfo = new SYNEVELClientInfo();
			a_rrcAddress.m_pInfo.m_strIPAddress = m_Client.Me.IP;
			a_rrcAddress.m_pInfo.m_strMACAddress = m_Client.Me.MAC;
			a_rrcAddress.m_pInfo.m_strUserName = m_Client.Me.UserName;
			a_rrcAddress.m_pInfo.m_strComputerName = m_Client.Me.ComputerName;

			return Defs.err_success;
		}

		//
		///
		/// SYNEVEL - Utility Interface
		///
		//
		///
		/// <summary>	
		///		This method enumerates the available utilities.
		///	<param name="a_Utilities">
		///		a reference to utility information bag
		///	</param>
		/// <returns>	Returns 0 on success
		///			else an error code
		/// </returns>
		/// </summary>
		//
		public int EnumUtility( SYNEVELUtilityInfoBag a_Utilities )
		{
			if (a_Utilities == null)
				return 1;

			CreateUtilities( a_Utilities );
			return Defs.err_success;
        }

		///
		/// <summary>	
		///		This method releases the specified utilities.
		///	<param name="a_Utilities">
		///		a reference to utility information bag
		///	</param>
		/// <returns>	Returns 0 on success
		///			else an error code
		/// </returns>
		/// </summary>
		//
		public int ReleaseUtility( SYNEVELUtilityInfoBag a_Utilities)
		{
            int result = Defs.err_success;

			Logger.LoggerClient.Log.LogInformation( "SYNEVEL", "ReleaseUtility");

            if (a_Utilities == null)
				return 1;
			
			if ( a_Utilities.SYNEVELIsUtil( 1 ) == true )
			{
				if ( m_Audio != null )
				{
                    result = m_Audio.UnloadEngine();
					m_Audio = null;
				}
			}

			if ( a_Utilities.SYNEVELIsUtil( (int)etUtilType.cam_files) == true )
			{
				if (m_Transfer != null)
				{
					m_Transfer.Close();
					m_Transfer = null;
				}
			}

            if (a_Utilities.SYNEVELIsUtil( 3 ) == true)
            {
                if (m_ThumbCapture != null)
                {
                    m_ThumbCapture.Stop();
                    m_ThumbCapture.OnData -= new ThumbCaptureDataCallback(OnThumbCaptureData);
                    m_ThumbCapture.OnThumbnail -= new ThumbnailReceivedCallback(OnThumbnailReceived);
                    m_ThumbCapture.OnSnapshot -= new SnapshotReceivedCallback(OnSnapshotReceived);
                    m_ThumbCapture = null;
                }
            }

            if (a_Utilities.SYNEVELIsUtil( 5 ) == true)
            {
                if (m_Marker != null)
                {
                    m_Marker = null;
                }
            }

            if (a_Utilities.SYNEVELIsUtil( 6 ) == true)
			{
				if ( m_WksUtil != null )
				{
					m_WksUtil.Dispose();
					m_WksUtil = null;
				}

				if (m_DocumentOpener != null)
				{
					m_DocumentOpener.DocumentClosed -= new DocManager.DocumentOpener.eventDocumentClosed(OnDocumentClosed);
					m_DocumentOpener = null;
				}
			}

			if ( a_Utilities.SYNEVELIsUtil ( 7 ) == true )
			{
                if (m_PlayerMgr != null)
                {
                    m_PlayerMgr.Dispose();
                    m_PlayerMgr = null;
                }			
            }

			if ( a_Utilities.SYNEVELIsUtil ( 8 ) == true )
			{
				if ( m_Mixer != null )
				{
					m_Mixer.Dispose();
					m_Mixer = null;
				}
			}

			if ( a_Utilities.SYNEVELIsUtil ( 9 ) == true )
			{
				if ( m_Streamer != null )
				{
					m_Streamer.Dispose();
					m_Streamer = null;
				}
			}

			if ( a_Utilities.SYNEVELIsUtil ( (int)etUtilType.cam_whiteboard) == true )
			{
				if ( m_Whiteboards != null )
				{
					Whiteboard.Client[] Objs = new Whiteboard.Client[m_Whiteboards.Count];

					m_Whiteboards.Values.CopyTo( Objs, 0 );
					
					for ( int i = 0; i < Objs.Length; i++ )
					{
						Objs[i].Stop();
					}

					m_Whiteboards = null;
				}
			}

			if ( a_Utilities.SYNEVELIsUtil ( (int)etUtilType.cam_extapp) == true )
			{
				if ( m_ExternAppUtilConnection != null )
				{
					m_ExternAppUtilConnection = null;				
				}
			}
			return result;
		}
		//
		///
		/// <summary>
		///		Disconnects from the server.
		/// </summary>
		/// <returns></returns>
		//
		public virtual int DisConnect()
		{
            m_Thread = null;

            if (m_Client != null)
                m_Client.Disconnect();
			
			return Defs.err_success;
        }

        public virtual void ForceReconnect()
        {
            if ( m_Client != null)
                m_Client.Debug_ForceReconnect();
        }

		public virtual int GetCrossroadName( ref string a_Name )
		{
			a_Name = m_strCrossroad;
			return Defs.err_success;
		}
	
		public virtual int GetRoundaboutExtensionInterface( string a_ExtensionName, ref Roundabout.ExtensionInterface a_ExtensionInterface )
		{
			if ( m_Client == null)
				return 1;

			a_ExtensionInterface = m_Client.GetExtensionInterface(a_ExtensionName);
			
			return Defs.err_success;
		}
		
		
		#endregion	// Public IEvbeVel Implementation.

        #region Audio

        private int SetLocalOutputDevice(string a_strDestAddress, SYNEVELProperty a_Property)
        {
            return SetAudioProperty(a_strDestAddress, a_Property.m_Name, a_Property.m_Value);
        }

        public virtual int SetAudioProperty( string a_strDestAddress, object a_pType, object a_pValue )
		{
			if (m_Audio == null)
				return 2;

			if (a_strDestAddress == null)
				return 1;

			if (a_pType == null || a_pValue == null)
				return 1;

            System.Globalization.NumberFormatInfo localizedNumberFormat = new System.Globalization.NumberFormatInfo();
            localizedNumberFormat.NumberDecimalSeparator = ".";

			string name = a_pType as string;

			int result = Defs.err_success;

            if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_OUTPUT_GAIN))
            {
                m_Audio.SetOutputGain(Convert.ToDouble(a_pValue, localizedNumberFormat));
            } 
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_MIC_MUTE))
            {
                result = m_Audio.SetMicMute(a_strDestAddress, Convert.ToBoolean(a_pValue));
            } 
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_SPEAKER_MUTE))
            {
                result = m_Audio.SetSpeakerMute(a_strDestAddress, Convert.ToBoolean(a_pValue));
            } 
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_PORT))
            {
                result = m_Audio.SetAudioPort(a_strDestAddress, (ushort)Convert.ToInt32(a_pValue));
            } 
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_STREAM_CAPTURE_DEVICE))
            {
                MixerControl.StudyAudioDevice newCaptureDevice = (MixerControl.StudyAudioDevice)Convert.ToInt32(a_pValue);
                AddMixerDevice(a_strDestAddress, newCaptureDevice);
                UpdateAudioEngineInputDevices(true);
                MixerControl.AudioDevice device = m_Mixer != null ? m_Mixer.GetAssociatedDevice(newCaptureDevice) : null;
                if (device != null)
                {
                    byte isOutput = (byte)(device.Type == DeviceType.Capture ? 1 : 0);
                    m_Audio.SetInputDevice(a_strDestAddress, device.DeviceName, isOutput != 0);
                }
            } 
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_STREAM_LOOPBACK))
            {
                MixerControl.AudioDevice device = m_Mixer.GetAssociatedDevice(MixerControl.StudyAudioDevice.PlaybackLoopback);
                if (device != null)
                {						
                    if (Convert.ToInt32(a_pValue) != 0)
                    {
                        byte isOutput = (byte)(device.Type == DeviceType.Capture ? 1 : 0);
                        m_Audio.SetInputDevice(a_strDestAddress, device.DeviceName, isOutput != 0);
                        AddMixerDevice(a_strDestAddress, MixerControl.StudyAudioDevice.PlaybackLoopback);
                    } 
                    else 
                    {
                        byte isOutput = (byte)(device.Type == DeviceType.Capture ? 1 : 0);
                        m_Audio.RemoveInputDevice(a_strDestAddress, device.DeviceName, isOutput != 0);
                        RemoveMixerDevice(a_strDestAddress, MixerControl.StudyAudioDevice.PlaybackLoopback);
                    }
                }
                UpdateAudioEngineInputDevices(true);
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_CODEC))
            {
                result = m_Audio.SetCodec(a_strDestAddress, (uint)Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_BLOCK_SENDING))
            {
                result = m_Audio.SetMicMute(a_strDestAddress, Convert.ToBoolean(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_RECORD_START))
            {
                m_Audio.StartRecord((uint)Convert.ToInt32(a_pValue), null, false, (EvbeVel.IExternalAudioReceiver)m_PlayerMgr);
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_RECORD_STOP))
            {
                m_Audio.StopRecord((uint)Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_VU_INTERVAL))
            {
                result = m_Audio.SetVUInterval((uint)Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_JBUFFER_LENGTH))
            {
                result = m_Audio.SetJitterBufferLength((uint)Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_PACKET_MS))
            {
                result = m_Audio.SetPacketMs(a_strDestAddress, (uint)Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_USE_VAD))
            {
                result = m_Audio.SetVAD(a_strDestAddress, Convert.ToBoolean(a_pValue) ? 1 : 0);
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_VAD_THRESHOLD))
            {
                result = m_Audio.SetVADThreshold(a_strDestAddress, (short)Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_SEND_OLD_MS))
            {
                result = m_Audio.SetSendOldMs(a_strDestAddress, (uint)Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_SILENCE_ACTIVATION_MS))
            {
                result = m_Audio.SetSilenceActivationTime(a_strDestAddress, (uint)Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_REPETITION_BUF_SIZE))
            {
                result = m_Audio.SetRepetitionBufferSize(a_strDestAddress, (uint)Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_CODEC_USE_DENOISER))
            {
                result = m_Audio.SetUseDenoiser(a_strDestAddress, Convert.ToBoolean(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_ECHO_CANCELLATION_LVL))
            {
                result = m_Audio.SetEchoCancellationLevel(Convert.ToInt32(a_pValue));
            }
            else if (name.Equals(EvbeVelDefs.SYNEVEL_AUDIO_DEBUG_FILE_OUT))
            {
                m_Audio.DEBUG_SetDebugFile(Convert.ToString(a_pValue));
            }

			return result;
		}

        private int GetLocalOutputDevice(string a_strAddress, ref SYNEVELProperty a_Property)
        {
            int result;

            if (m_Audio != null)
                result = Defs.err_success;
            else
                result = 2;

            return result;
        }

		public int GetAudioProperty( SYNEVELClientAddress a_To, ref SYNEVELProperty a_Property )
		{
			return -80;
		}

        public virtual int GetAudioProperty( string a_strDestAddress, object a_pType, ref object a_pValue )
		{
			if ( a_pType == null )
				return 2;

			SYNEVELProperty retVal = new SYNEVELProperty( a_pType.ToString(), new SYNEVELPropertyValue() );
		
			int result;

			if (m_Audio != null)
				result = Defs.err_success;
			else
				result = 2;

            if (a_pType.Equals(EvbeVelDefs.SYNEVEL_AUDIO_OUTPUT_GAIN))
            {
                a_pValue = Convert.ToDouble( retVal.m_Value.m_strValue );
            }
            else
            {
                a_pValue = retVal.m_Value.op_long();
            }


			return result;
		}

        public virtual int InitAudio(string a_strAddress)
        {
            if (m_Audio != null)
                return Defs.err_success;
            else
                return 2;
        }

        // External audio source implementation.
        // ======================================================================
        private EvbeVel.IExternalAudioReceiver m_ExternalReceiver;

        public virtual void setExternalAudioReceiver(EvbeVel.IExternalAudioReceiver receiver)
        {
            m_ExternalReceiver = receiver;
        }

        public virtual void removeExternalAudioReceiver(EvbeVel.IExternalAudioReceiver receiver)
        {
        }

        public virtual void StopExternalCaptureStream()
        {
            if (m_Audio != null)
            {
                UpdateAudioEngineInputDevicesForPlayer(false);
                m_Audio.StopRecord(2);
            }
        }

        public virtual void StartExternalCaptureStream()
        {
            if (m_Audio != null)
            {
                UpdateAudioEngineInputDevicesForPlayer(true);
                MixerControl.AudioDevice device = null;
                string deviceName = "";
                bool isInput = false;

                if (m_Mixer != null)
                {
                    StudyAudioDevice currentDevice;
                    m_Mixer.GetActiveCaptureDevice(out currentDevice);
                    device = m_Mixer.GetAssociatedDevice(currentDevice);
                    if (device != null)
                    {
                        deviceName = device.DeviceName;
                        isInput = device.Type == DeviceType.Capture;
                    }
                }

                m_Audio.StartRecord(2, deviceName, isInput, m_ExternalReceiver);
            }
        }

        public virtual void StopExternalPlaybackStream()
        {
            if (m_Audio != null)
            {
                // Stop receiving for external stream.
                m_Audio.StopRecord(1);
            }
        }

        public virtual string GetActivePlaybackDevice()
        {
            MixerControl.AudioDevice device;

            if (m_Mixer == null)
                return null;

            device = m_Mixer.GetAssociatedDevice(MixerControl.StudyAudioDevice.Playback);

            if (device == null)
                return null;

            return device.DeviceName;
        }

        #endregion

        #region Public XVC Updates

        private void InitUpdateClient()
        {
            AssemblyName assname = new AssemblyName(Assembly.GetEntryAssembly().FullName);
            m_UpdateClient = new Update.UpdateClient(m_Client.GetExtensionInterface("Update"), assname.Version.ToString(), Path.GetTempPath());
            m_UpdateClient.eUpdateReceiveError += new Update.UpdateClient.UpdateReceiveError(this.OnUpdateReceiveError);
            m_UpdateClient.eUpdateReceiveStarted += new Update.UpdateClient.UpdateReceiveStart(this.OnUpdateReceiveStarted);
            m_UpdateClient.eUpdateReceiveFinished += new Update.UpdateClient.UpdateReceiveFinished(this.OnUpdateReceiveFinished);
        }

        private void OnUpdateReceiveError(string source, string destination, string error)
        {
            if (m_eUpdateTransferError != null)
                m_eUpdateTransferError(source, destination, error);
        }

        private void OnUpdateReceiveStarted(string source, string destination)
        {
            if (m_eUpdateTransferStarted != null)
                m_eUpdateTransferStarted(source, destination);
        }

        private void OnUpdateReceiveFinished(string source, string destination)
        {
            if (m_eUpdateTransferFinished != null)
                m_eUpdateTransferFinished( source, destination);
        }

        #endregion
        #region Public ICMCAudio Interface Implementation.

        public void OnConnectionStatusChanged(int a_iConnStatus)
		{
            if (m_eAudioConnectionStatusChanged != null)
            {
                SYNEVELOnAudioConnectionStatusChanged deleReq;
                deleReq = m_eAudioConnectionStatusChanged;
                // Must be in the same thread (Platform requirement: Threads used for ActiveXs are only allowed to use extern dll.
                // Solution: Queue this method for invoking by lazy working thread.   
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[1];
                cObjectToSend.aParams[0] = a_iConnStatus;
                ProcMethodInvoker(cObjectToSend);
            }
		}

        public virtual void OnConnectionStatusChanged(string a_strConference, int a_iConnStatus)
		{
            if (m_eAudioConnectionStatusChanged != null)
            {
                SYNEVELOnAudioConnectionStatusChanged deleReq;
                deleReq = m_eAudioConnectionStatusChanged;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[1];
                cObjectToSend.aParams[0] = a_iConnStatus;
                ProcMethodInvoker(cObjectToSend);
            }
		}

        public virtual void OnVUMeterLevel( int iOutEnergy, int iInEnergy )
        {
            if (m_eAudioLevel != null)
            {
                SYNEVELOnAudioLevel deleReq = m_eAudioLevel;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = iOutEnergy;
                cObjectToSend.aParams[1] = iInEnergy;
                ProcMethodInvoker(cObjectToSend);
            }
        }

		#endregion // Public ICMCAudio Implementation.
		
		#region Public ICMCStreamer Interface Implementation.

        public virtual int ConfigureLocalStreamer(int a_iStreamerId)
        {
            if(m_Streamer==null)
                return 2;

            m_Streamer.ShowLocalStreamerSettingsForm(a_iStreamerId);

            return 0;
        }

        public virtual int SetLocalStreamerConfigFilePath(string a_Path)
        {
            if(m_Streamer==null)
                return 2;

            m_Streamer.SetLocalStreamerConfigFilePath(a_Path);

            return 0;
        }
		
		//
		///
		/// SYNEVEL - Streamer control interface
		///
		//

		///
		/// <summary>	
		///		This method returns streaming server objects
		///	<param name="Servers">
		///		a reference to hashtable that contains server's properties
		///	</param>
		/// <returns>	Returns 0 on success
		///			else an error code
		/// </returns>
		/// </summary>
		///
		public virtual int GetServers( ref ArrayList Servers )
		{
            if( m_Streamer==null)
                return 2;

			Servers = m_Streamer.GetServers();

			return Defs.err_success;
		}

        /// <summary>	
        ///		Requests the stream list of a streaming server.
        ///	<param name="a_pServer">
        ///		a reference to hashtable that contains server's properties
        ///	</param>
        ///	<param name="a_Streams">
        ///		receives the stream list
        ///	</param>
        /// <returns>	Returns 0 on success
        ///			else an error code
        /// </returns>
        /// </summary>
        ///
        public virtual int GetStreams( Hashtable a_pServer,
			ref ArrayList a_Streams )
		{
			Hashtable aux = null;

			if( m_Streamer==null)
				return 2;

			aux = new Hashtable();
				
			// set command parameters
			aux.Add(Streamer.Properties.etype_Source, HttpTexts.Values.Source.All);
			
			// send command
			StreamerCtrlSendCommand( a_pServer, Commands.Administrator_State, aux, ref aux );
			a_Streams = m_Streamer.StreamStatusList;

			return Defs.err_success;
		}

        /// <summary>	
        ///		Requests the file list of a streaming server.
        ///	<param name="a_pServer">
        ///		a reference to hashtable that contains server's properties
        ///	</param>
        ///	<param name="a_Files">
        ///		receives the file list
        ///	</param>
        /// <returns>	Returns 0 on success
        ///			else an error code
        /// </returns>
        /// </summary>
        ///
        public virtual int GetFiles( Hashtable a_pServer,
			ref ArrayList a_Files )
		{
			if( m_Streamer==null)
				return 2;

			// send command
            StreamerCtrlSendCommand(a_pServer, Commands.File_List, a_pServer, ref a_pServer);
			a_Files = m_Streamer.StreamFileList;

			return Defs.err_success;
		}

        /// <summary>	
        ///		Requests the SDP address of a stream.
        ///	<param name="a_pServer">
        ///		a reference to hashtable that contains server's properties
        ///	</param>
        ///	<param name="a_pID">
        ///		the stream id
        ///	</param>
        ///	<param name="a_pAddress">
        ///		a reference to a string object
        ///	</param>
        /// <returns>	Returns 0 on success
        ///			else an error code
        /// </returns>
        /// </summary>
        ///
        public virtual int GetSDPAddress( Hashtable a_pServer,  
			string a_pID,  
			ref string a_pAddress )
		{
			Hashtable aux = null;
			int result = Defs.err_success;

			if( m_Streamer==null)
				return 2;

			// set command parameters
			aux = new Hashtable();
			aux.Add(Streamer.Properties.etype_StreamId,  a_pID);

			// send command
			StreamerCtrlSendCommand( a_pServer, Commands.Stream_Info, aux, ref aux );

			a_pAddress = new StreamerProperties( aux )[Streamer.Properties.etype_Address];

			return result;
		}

        /// <summary>	
        ///		Adds a streaming server.
        ///	<param name="a_ServerProperties">
        ///		a reference to hashtable that contains server's properties
        ///	</param>
        /// </summary>
        ///
        public virtual int AddServer(Hashtable a_ServerProperties)
		{
			if(m_Streamer == null)
				return 2;
			
			m_Streamer.AddServer(a_ServerProperties);
			
			return Defs.err_success;
		}

        /// <summary>	
        ///		Removes a streaming server.
        ///	<param name="a_pServer">
        ///		a reference to IP address of the server
        ///	</param>
        /// </summary>
        ///
		public virtual int RemoveServer( string a_pServer )
		{
			if( m_Streamer==null)
				return 2;

			m_Streamer.RemoveServer(a_pServer);
			
			return Defs.err_success;
		}

        /// <summary>	
        ///		Looks up a streaming server by its IP address.
        ///	<param name="a_pServer">
        ///		the IP address of the server
        ///	</param>
        ///	<param name="a_OutServer">
        ///		a reference to hashtable that contains server's properties
        ///	</param>
        /// <returns>	Returns 0 on success
        ///			else an error code
        /// </returns>
        /// </summary>
        ///
        public virtual int GetServer ( string a_pServer,
			ref Hashtable a_OutServer  )
		{
			ArrayList servers = null;
			
			if( m_Streamer==null)
				return 2;

			servers = m_Streamer.GetServers();

			for( int i = 0; i < servers.Count; i++ )
			{
				if( ( ( servers[i] as Hashtable )[Streamer.Properties.etype_IP] as string ).Equals( a_pServer ) )
				{
    				a_OutServer = servers[i] as Hashtable;
					return Defs.err_success;
				}
			}

			return -80;  
		}

        /// <summary>	
        ///		Stops a stream on a streaming server.
        ///	<param name="a_pServer">
        ///		a reference to hashtable that contains server's properties
        ///	</param>
        /// <returns>	Returns 0 on success
        ///			else an error code
        /// </returns>
        /// </summary>
        ///
        public virtual int StopStream( Hashtable a_pServer,  
			Hashtable a_pStream )
		{
			int result = Defs.err_success;

			if( m_Streamer==null)
				return 2;
			
			// send command
			StreamerCtrlSendCommand( a_pServer, Commands.Stop_Stream, a_pStream, ref a_pStream );

			return result;
		}
		#endregion // Public ICMCStreamer Implementation.

		#region Public ICMCFile Interface Implementation.
		
		//
		// SYNEVEL - File control interface
		//
		/// <summary>	
		///		Gets called if a new illustration folder is available.
		/// </summary>
		///	<param name="a_Classroom">room identifying the folder</param>
		///	<param name="a_Sender">client identifying the folder</param>
		///	<param name="a_Path">full path to the illustration folder</param>
		///	<param name="a_IsShare">is true if the folder belongs to a share</param>
		///
		public virtual void OnFolderUpdated( object a_Classroom, 
			object a_Sender, 
			string a_Path, 
			bool a_IsShare )
		{
			if ( m_eFileUtilFolderUpdated != null )
			{
                SYNEVELOnFileUtilFolderUpdated deleReq;
                deleReq = m_eFileUtilFolderUpdated;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[4];
                cObjectToSend.aParams[0] = a_Classroom;
                cObjectToSend.aParams[1] = a_Sender;
                cObjectToSend.aParams[2] = a_Path;
                cObjectToSend.aParams[3] = a_IsShare;
                ProcMethodInvoker(cObjectToSend);
			}
		}

		/// <summary>	
		///		Gets called if a new share item is available.
		/// </summary>
		///	<param name="a_Share">the new share</param>
		///	<param name="a_Removed">a value that indicates wether the share has been removed</param>
		///
		public virtual void OnFolderShare( object a_Share, 
               bool a_Removed)
		{			
			if ( m_eFileUtilFolderShare != null )
			{
                SYNEVELOnFileUtilFolderShare deleReq;

                deleReq = m_eFileUtilFolderShare;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = a_Share as IShareItem;
                cObjectToSend.aParams[1] = a_Removed;
                ProcMethodInvoker(cObjectToSend);
			}
		}

		/// <summary>	
		///		Gets called if the requested file list is available.
		/// </summary>
		///	<param name="a_Classroom">room identifying the folder</param>
		///	<param name="a_Client">client identifying the folder</param>
		///	<param name="a_Path">full path to the illustration folder</param>
		///	<param name="a_Files">array containing the file information of all files in the directory</param>
		///	<param name="a_IsShare">is true if the folder belongs to a share</param>
		///
		public virtual void OnFileListReceived( object a_Classroom, 
			object a_Client, 
			string a_Path, 
			object[] a_Files, 
			bool a_IsShare )
		{
			if ( m_eFileUtilFileListReceived != null )
			{
                SYNEVELOnFileUtilFileListReceived deleReq;
                deleReq = m_eFileUtilFileListReceived;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[5];
                cObjectToSend.aParams[0] = a_Classroom;
                cObjectToSend.aParams[1] = a_Client;
                cObjectToSend.aParams[2] = a_Path;
                cObjectToSend.aParams[3] = a_Files;
                cObjectToSend.aParams[4] = a_IsShare;
                ProcMethodInvoker(cObjectToSend);
			}
		}


		/// <summary>	
		///		Gets called if the requested share list is available.
		/// </summary>
		///	<param name="a_Classroom">room identifying the folder</param>
		///	<param name="a_Client">client identifying the folder</param>
		///	<param name="a_Shares">array containing the share information</param>
		///
		public virtual void OnShareListReceived( object a_Classroom, 
			object a_Client,
			object[] a_Shares )
		{
			if ( m_eFileUtilShareListReceived != null )			
			{
                SYNEVELOnFileUtilShareListReceived deleReq;
                deleReq = m_eFileUtilShareListReceived;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[3];
                cObjectToSend.aParams[0] = a_Classroom;
                cObjectToSend.aParams[1] = a_Client;
                cObjectToSend.aParams[2] = a_Shares;
                ProcMethodInvoker(cObjectToSend);
			}
		}

		
		/// <summary>	
		///		Gets called if a start transfer message has been received.
		/// </summary>
		///	<param name="a_Transfer">transfer information</param>
		///
		public virtual void OnStartTransfer( object a_Transfer )
		{
			if ( m_eFileUtilStartTransfer != null )			
			{
                SYNEVELOnFileUtilStartTransfer deleReq;
                deleReq = m_eFileUtilStartTransfer;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[1];
                cObjectToSend.aParams[0] = a_Transfer;
                ProcMethodInvoker(cObjectToSend);
			}
		}


		/// <summary>	
		///		Sends a file to the transfer destination.
		/// </summary>
		///	<param name="a_Classroom">classroom</param>
		///	<param name="a_Dest">transfer destination</param>
		///	<param name="a_RemotePath">sub folder on transfer destination</param>
		///	<param name="a_File">full path to the file</param>
		///	<param name="a_IP">IP address for the file transfer client</param>
		///
		public virtual void SendFile( object a_Classroom, 
			object a_Dest, 
			string a_RemotePath, 
			string a_File, 
			string a_IP, 
            object a_Tag )
		{
			if ( m_Transfer != null )
			{
                m_Transfer.Send(a_Classroom, a_Dest, a_RemotePath, a_File, a_IP, a_Tag);
			}
		}


		/// <summary>	
		///		Requests a file from a transfer destination.
		/// </summary>
		///	<param name="a_Classroom">classroom</param>
		///	<param name="a_Dest">transfer source</param>
		///	<param name="a_RemotePath">sub folder on transfer source</param>
		///	<param name="a_File">full path to the file</param>
		///	<param name="a_IP">IP address for the file transfer client</param>
		///
		public virtual void GetFile( object a_Classroom, 
			object a_Dest, 
			string a_RemotePath, 
			string a_File, 
			string a_IP, object a_Tag )
		{
			if ( m_Transfer != null )
			{
				m_Transfer.Get( a_Classroom, a_Dest, a_RemotePath, a_File, a_IP, a_Tag );
			}
		}

        public virtual void AbortTransfer(string a_IP)
        {
            if (m_Transfer != null)
                m_Transfer.AbortTransfer(a_IP);
        }

        public virtual int CloseFileTransfer()
		{
			if (m_Transfer != null)
			{
				m_Transfer.Close();
				return Defs.err_success;
			}
			return 2;
		}

		/// <summary>	
		///		Creates a share object for the illustration folder.
		/// </summary>
		///	<param name="a_Classroom">classroom to create the share object for</param>
		///	<param name="a_Dest">destination to create the share object for (room/client)</param>
		///	<param name="a_Path">full path to the illustration folder</param>
		///	<param name="a_Name">name of the folder</param>
		///	<param name="a_AccessRights">access right flags for the folder</param>
		///
		public virtual int Share( object a_Classroom, 
			object a_Dest, 
			string a_Path, 
			string a_Name, 
			int a_AccessRights )
		{
			if ( m_Transfer != null )
			{
				m_Transfer.Share( a_Classroom, a_Dest, a_Path, a_Name, a_AccessRights );
				return Defs.err_success;
			} 

			return 2;
		}

		/// <summary>	
		///		Removes a share object for the illustration folder.
		/// </summary>
		///	<param name="a_Classroom">classroom to remove the share object from</param>
		///	<param name="a_Dest">destination to remove the share object from (room/client)</param>
		///	<param name="a_Name">share name to remove</param>
		///
		public virtual int RemoveShare( object a_Classroom, 
			object a_Dest, 
			string a_Name )
		{
			if ( m_Transfer != null )
			{
				m_Transfer.RemoveShare( a_Classroom, a_Dest, a_Name );
				return Defs.err_success;
			} 

			return 2;
		}

		/// <summary>	
		///		Lists all currently available share for a destination.
		/// </summary>
		///	<param name="a_Dest">destination to create the share list for (room/client)</param>
		///
		public virtual int ListShares( object a_Classroom, 
			object a_Dest )
		{
			if ( m_Transfer != null )
			{
				m_Transfer.GetShareList( a_Classroom, a_Dest );
				return Defs.err_success;
			} 

			return 2;
		}


		/// <summary>	
		///		Lists all files in the share folder.
		/// </summary>
		///	<param name="a_Classroom">classroom to create the file list for</param>
		///	<param name="a_Dest">destination to create the file list for (room/client)</param>
		///	<param name="a_Name">name of the share to create the file list for</param>
		///
		public virtual int ListShareFiles( object a_Classroom, 
			object a_Dest, 
			string a_Name )
		{
			if ( m_Transfer != null )
			{
				m_Transfer.GetShareFileList( a_Classroom, a_Dest, a_Name );
				return Defs.err_success;
			} 

			return 2;
		}

		public virtual IShareItem GetLocalShare( object a_Classroom, 
			object a_Dest, 
			string a_Path )
		{
			if ( m_Transfer != null )
			{
				return m_Transfer.GetLocalShare( a_Classroom, a_Dest, a_Path );
			} 

			return null;
		}
		/// <summary>	
		///		Watches for changes in an illustration folder.
		/// </summary>
		///	<param name="a_Classroom">classroom to watch the illustration folder for</param>
		///	<param name="a_Dest">destination to create the file list for (room/client)</param>
		///	<param name="a_Path">full path to the illustration folder</param>
		///
		public virtual void WatchFolder( object a_Classroom, 
			object a_Dest, 
			string a_Path )
		{
			Logger.LoggerClient.Log.LogInformation("SYNEVEL", $"Watch: {a_Classroom} {a_Dest} {a_Path}");

			if ( m_Transfer != null )
			{
				m_Transfer.WatchFolder( a_Classroom, a_Dest, a_Path );
			} 
		}

		
		/// <summary>	
		///		Stops watching for changes in an illustration folder.
		/// </summary>
		///	<param name="a_Classroom">classroom to watch the illustration folder for</param>
		///	<param name="a_Dest">destination to create the file list for (room/client)</param>
		///	<param name="a_Path">full path to the illustration folder</param>
		///
		public virtual void RemoveWatchFolder( object a_Classroom, 
			object a_Dest, 
			string a_Path )
		{
			Logger.LoggerClient.Log.LogInformation("SYNEVEL", $"RemoveWatch: {a_Classroom} {a_Dest} {a_Path}");

			if ( m_Transfer != null )
			{
				m_Transfer.RemoveWatchFolder( a_Classroom, a_Dest, a_Path );
			} 
		}


		/// <summary>	
		///		Registrates for file list updates of a share folder.
		/// </summary>
		///	<param name="a_Classroom">classroom to registrate the file list updates for</param>
		///	<param name="a_Dest">destination to registrate the file list updates for (room/client)</param>
		///	<param name="a_Listener">object sending the file updates</param>
		///	<param name="a_RemotePath">subfolder of the share folder</param>
		///
		public virtual void ListenFolder( object a_Classroom, 
			object a_Dest, 
			object a_Listener, 
			string a_RemotePath )
		{
			if ( m_Transfer != null )
			{
				m_Transfer.ListenFolder( a_Classroom, a_Dest, a_Listener, a_RemotePath );
			} 
		}

		
		/// <summary>	
		///		Stops registration for file list updates of a share folder.
		/// </summary>
		///	<param name="a_Classroom">classroom to registrate the file list updates for</param>
		///	<param name="a_Dest">destination to registrate the file list updates for (room/client)</param>
		///	<param name="a_Listener">object sending the file updates</param>
		///	<param name="a_RemotePath">subfolder of the share folder</param>
		///
		public virtual void RemoveListenFolder( object a_Classroom, 
			object a_Dest, 
			object a_Listener, 
			string a_RemotePath )
		{
			Logger.LoggerClient.Log.LogInformation("SYNEVEL", $"RemoveListen: {a_Classroom} {a_Listener} {a_RemotePath}");

            if ( m_Transfer != null)
			{
				m_Transfer.RemoveListenFolder( a_Classroom, a_Dest, a_Listener, a_RemotePath );
			} 
		}


		public int OnFileDataReceived(object a_Classroom, object a_Destination, object a_Sender, object a_Data)
		{
			if ( m_Transfer == null ) 
				return 2;

            m_Transfer.PassData(a_Classroom, a_Destination, a_Sender, a_Data);
			return Defs.err_success;
		}


		#endregion  // Public ICMCFile Implementation.

		#region Public ICMCScreen Interface Implementation.
	
		//
		//
		// SYNEVEL - Screen control interface
		//
		//
		public virtual int SetThumbServerProperty(SYNEVELClientAddress a_To, SYNEVELProperty a_Property)
		{
			if (a_Property.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_SNAPS_WIDTH))
			{
			}
			else if (a_Property.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_SNAPS_HEIGHT))
			{
			}
			else if (a_Property.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_THUMB_WIDTH))
			{
				m_ThumbCapture.ThumbnailWidth = a_Property.m_Value.op_long();
			}
			else if (a_Property.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_THUMB_HEIGHT))
			{
				m_ThumbCapture.ThumbnailHeight = a_Property.m_Value.op_long();
			}
			else if (a_Property.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_THUMB_INTV))
			{
				m_ThumbCapture.Interval = a_Property.m_Value.op_long();
			}


			return Defs.err_success;
		}

		public virtual int StartScreenTransfer( SYNEVELPropertyBag a_pBag, ScreenView a_ScreenView )
		{
			bool bIsServer = true;
			SYNEVELProperty aProp = null;

			string strTTLVal = null;
			string strSource = null;

			bool bRemoteControl = false;
			bool bRemoteControlSet = false;


            bool useMulticast = true;
      		// STEP 1: Retrieve properties
      
      		if ( a_pBag == null )
			{
                return Defs.err_success;
			}

			Dictionary<short, string> aProperties = new Dictionary<short,string>();

			aProp = new SYNEVELProperty();

            if (a_pBag.CCMGetProperty(EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_IP, ref aProp) == Defs.err_success)
			{
				strSource = aProp.m_Value.m_strValue;
			} 
			else
			{
				strSource = null;
			}

            if (a_pBag.CCMGetProperty(EvbeVelDefs.SYNEVEL_SCREEN_SENDER_IP, ref aProp) == Defs.err_success)
			{
				strTTLVal = aProp.m_Value.m_strValue;
			} 
			else
			{
				strTTLVal = null;
			}


            if (a_pBag.CCMGetProperty(EvbeVelDefs.SYNEVEL_SCREEN_IS_SERVER, ref aProp) == Defs.err_success)
			{
				bIsServer = aProp.m_Value.op_bool();

				// read additional properties
				for ( int i = 0; i < ((ArrayList)a_pBag).Count; i++)
				{
					aProp = ((ArrayList)a_pBag)[i] as SYNEVELProperty;

                    if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_BITRATE))
					{
						aProperties.Add(ATTR_BITRATE, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_QUALITYLOW))
					{
						aProperties.Add(ATTR_FIRST_QUALITY, aProp.m_Value.m_strValue);
					}
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_QUALITYHIGH))
					{
						aProperties.Add(ATTR_SECOND_QUALITY, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_QUALITYVIDEO))
                    {
					    aProperties.Add(ATTR_VIDEO_QUALITY, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_REMOTE_CONTROL))
					{
                        bRemoteControl = aProp.m_Value.op_bool();
                        bRemoteControlSet = true;
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_FULLUPDATE_ON_ERROR))
					{
						aProperties.Add(ATTR_FULLUPDATE_ON_ERROR, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_MAX_FPS))
					{
						aProperties.Add(ATTR_MAX_FPS, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_PARITY))
					{
						aProperties.Add(ATTR_PARITY, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_DATA_RANDOMIZE_MODE))
					{
						aProperties.Add(ATTR_DATA_RANDOMIZE_MODE, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_AUTORESIZE))
					{
						aProperties.Add(ATTR_AUTORESIZE, aProp.m_Value.m_strValue);
					}
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_INTERPOLATION_AUTORESIZE))
					{
						aProperties.Add(ATTR_INTERPOLATION_AUTORESIZE, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_PACKETSIZE))
					{
						aProperties.Add(ATTR_MAX_PACKETSIZE, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_HIGHQUALITYDELAY))
					{
						aProperties.Add(ATTR_TIME_TO_SEND_HIGHQUALITY_ICON, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_TTVM))
					{
						aProperties.Add(ATTR_TTL_VIDEO, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_TTFFVM))
					{
						aProperties.Add(ATTR_TTL_FILE, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_MULTICAST_LOOPBACK))
                    {
                        aProperties.Add(ATTR_MULTICAST_LOOPBACK, aProp.m_Value.m_strValue);
                    } 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_CAPTURE_DEVICE))
					{
						aProperties.Add(ATTR_CAPTUE_CARD_IN_USE, aProp.m_Value.m_strValue);
					} 
                    else if (aProp.m_Name.Equals(EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_TYPE))
                    {
						useMulticast = aProp.m_Value.m_strValue.Equals(EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_TYPE_UNICAST) == false;
                    }
                }

				// STEP 2: Start Capture
				
				if ( bIsServer == true )
				{
					if ( m_Server == null )
						m_Server = new ScreenTransfer.Server( 1.0 );

					if ( strSource == null )		// Only set properties
					{
						m_Server.SetProperties( aProperties );
					}
					else							// set properties and log on to CrossROAD
					{
						m_Server.Start( strSource, useMulticast, aProperties );
					}
				} else {
					try {
						SetThreadExecutionState( ES_CONTINUOUS | ES_SYSTEM_REQUIRED );
					} catch ( TypeLoadException ) {
						// not Windows: the machine sleeps as it is set to
					}

					if ( a_ScreenView != null && strSource != null )
					{
						if ( m_ScreenClient == null )
							m_ScreenClient = new ScreenTransfer.Client( 1.0 );

						m_ScreenClient.Start( strSource, strTTLVal, useMulticast, aProperties, a_ScreenView ); 
					}
					
					if ( bRemoteControlSet == true )
					{
						ScreenTransfer.Client client = m_ScreenClient;
						if ( client != null )
							client.RemoteControl = bRemoteControl;
					}
				}
			}

			return Defs.err_success;
		}

		//
		///
		/// <summary>
		///		Starts a screen transfer asked for from another machine: a receiver shows it in the view
		///		the application gives for the sender (m_eScreenTransferStart).
		/// </summary>
		///
		//
		public virtual int StartScreenTransfer( SYNEVELPropertyBag a_pBag )
		{
			ScreenView view = null;
			SYNEVELProperty aProp = new SYNEVELProperty();
			if ( m_eScreenTransferStart != null && a_pBag.CCMGetProperty(EvbeVelDefs.SYNEVEL_SCREEN_SENDER_IP, ref aProp) == Defs.err_success )
				m_eScreenTransferStart( new SYNEVELClientAddress(aProp.m_Value.m_strValue, 0), ref view );
			return StartScreenTransfer( a_pBag, view );
		}

		//
		///
		/// <summary>
		///		Stops a running screen transfer.
		/// </summary>
		///
		//
		public virtual int StopScreenTransfer( SYNEVELPropertyBag a_pBag)
		{
			SYNEVELProperty aProp = null;
			
			bool bIsServer = false;

			// read properties from agency
			aProp = new SYNEVELProperty();

            if (a_pBag.CCMGetProperty(EvbeVelDefs.SYNEVEL_SCREEN_IS_SERVER, ref aProp) == Defs.err_success)
			{
				bIsServer = aProp.m_Value.op_bool();

				if ( bIsServer == true )
				{
                    if (a_pBag.CCMGetProperty(EvbeVelDefs.SYNEVEL_SCREEN_CONNECTION_IP, ref aProp) == Defs.err_success )
					{
						ScreenTransfer.Server server = m_Server;
						if ( server != null )
						{
							server.Stop( aProp.m_Value.m_strValue );
							m_Server = null;
						}
					} else 
						return -1;			
				} 
				else 
				{
					try {
						SetThreadExecutionState( ES_CONTINUOUS );
					} catch ( TypeLoadException ) {
					}

					ScreenTransfer.Client client = m_ScreenClient;
					if ( client != null )
					{
						client.Stop();
						m_ScreenClient = null;
					}
				}
			}

			return Defs.err_success;
		}

		//
		///
		/// <summary>
		///		Starts sending thumbnails.
		/// </summary>
		/// <returns></returns>
		//
		public virtual int StartThumbnailSend( object a_Class, object a_User )
		{
			m_ThumbCapture.Start( a_Class, a_User );
			return Defs.err_success;
		}
		//
		///
		/// <summary>
		///		Stops sending thumbnails.
		/// </summary>
		/// <returns></returns>
		//
		public virtual int StopThumbnailSend()
		{
			m_ThumbCapture.Stop();
			return Defs.err_success;
		}

		public virtual int GetSingleSnapshot( object a_pClassroom, object a_pUser, uint a_iWidth, uint a_iHeight )
		{
			m_ThumbCapture.GetSnapshot( a_pClassroom, a_pUser, (int) a_iWidth, (int) a_iHeight );
			return Defs.err_success;
		}
		
		#endregion	// Public ICMCScreen Implementation.

		public unsafe int OnScreenTrasferStop(sbyte* From)
		{
            SYNEVELClientAddress address = new SYNEVELClientAddress(new string(From));

			if ( m_eScreenTransferStop != null )
			{
                return (short)m_eScreenTransferStop(address);
			}

			return Defs.err_success;
		}
		
		#region Public ICMCMarker Interface Implementation.

		//
		///
		/// SYNEVEL - Marker control interface
		///
		//
		public virtual int ActivateMarker(SYNEVELClientAddress a_To)
		{
			if (m_Marker == null)
				return 2;

			m_Marker.Start();

			return Defs.err_success;
		}

		public virtual int InactivateMarker(SYNEVELClientAddress a_To)
		{
			if (m_Marker == null)
				return 2;

			if (a_To == null)
				return 1;

			m_Marker.Stop();

			return Defs.err_success;
		}
		
		public virtual int MarkerSetProperty(object a_pClassRoom, object a_PropertyType, object a_PropertyValue)
		{
			if (m_Marker == null)
				return 2;

			EvbeVelDefs.MarkerProperty type = (EvbeVelDefs.MarkerProperty)Convert.ToInt32(a_PropertyType);

			m_Marker.SetProperty((MarkerTool.MarkerToolCanvas.Property)type, a_PropertyValue);

			return Defs.err_success;
		}

		public virtual int MarkerRemoveProperty(object a_pClassRoom, object a_PropertyType)
		{
			if (m_Marker == null)
				return 2;

            Convert.ToInt32(a_PropertyType);

			return Defs.err_success;
		}

		public virtual int OnMarkerClosed()
		{
			if (m_eMarkerClosed != null)
			{
                SYNEVELOnMarkerClosed deleReq;
                deleReq = m_eMarkerClosed;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                System.Threading.ThreadPool.QueueUserWorkItem(InvokeMethod, cObjectToSend);
            }

			return Defs.err_success;
		}


		#endregion // Public ICMCMarker Implementation.

		#region Public ICMCWorkstation Interface Implementation.

		//
		/// <summary>
		///		Handles property messages.
		/// </summary>
		/// <param name="a_pPropertyBag">contains the message</param>
		/// <param name="a_lUtilID">identifies the utility</param>
		/// <returns></returns>
		//
		public virtual int SYNEVELProcessUtilPropertySet( SYNEVELPropertyBag a_pPropertyBag, int a_lUtilID )
		{
			switch ( a_lUtilID )
			{
                case 1:
				{
					if ( m_WksUtil != null )
					{
						m_WksUtil.TCMProcessDocPropertySet( a_pPropertyBag );
					}
					
					break;
				}
				
                case 2:
				{
					if ( m_WksUtil != null )
					{
						m_WksUtil.TCMProcessPgrPropertySet( a_pPropertyBag );
					}
					
					break;
				}

				case 3:
				{
					if ( m_WksUtil != null )
					{
						m_WksUtil.TCMProcessWksPropertySet( a_pPropertyBag );
					}
					
					break;
				}
			}
			
			return Defs.err_success;
		}


		//
		/// <summary>
		///		Returns all active applications.
		/// </summary>
		/// <param name="a_List">a list with application information objects</param>
		/// <returns></returns>
		//
		public virtual int GetApplicationList( ref SYNEVELApplicationList a_List )
		{			
			m_WksUtil.GetApplicationList( ref a_List );

			return Defs.err_success;				
		}


		//
		/// <summary>
		///		Opens a file in the default application.
		/// </summary>
		/// <param name="a_File">the file to open</param>
		/// <param name="a_Properties">additional properties for the file</param>
		/// <returns></returns>
		//
		public virtual int OpenDocument( string a_File, Dictionary<string, string> a_Properties )
		{			
			if ( m_DocumentOpener != null )
			{
				m_DocumentOpener.Open( a_File, a_Properties );
                return Defs.err_success;
			}

			return 2;				
		}


		//
		/// <summary>
		///		Closes a document that was opened with OpenDocument.
		/// </summary>
		/// <param name="a_File">the file to close.</param>
		/// <param name="a_Properties">additional properties for the file</param>
		/// <returns></returns>
		//
		public virtual int CloseDocument( string a_File, Dictionary<string, string> a_Properties )
		{
			if ( m_DocumentOpener != null )
			{
				m_DocumentOpener.Close( a_File, a_Properties );
				return Defs.err_success;
			}

			return 2;				
		}

		//
		/// <summary>
		///		Sets properties for an opened document
		/// </summary>
		/// <param name="a_File">the file to set properties for.</param>
		/// <param name="a_Properties">additional properties for the file</param>
		/// <returns></returns>
		//
		public virtual int SetDocumentProperties( string a_File, Dictionary<string, string> a_Properties )
		{
			if ( m_DocumentOpener != null )
			{
				m_DocumentOpener.SetProperties( a_File, a_Properties );
                return Defs.err_success;
			}

			return 2;				
		}

		//
		/// <summary>
		///		Removes properties of an opened document
		/// </summary>
		/// <param name="a_File">the file to remove properties from.</param>
		/// <param name="a_Properties">properties to remove for the file</param>
		/// <returns></returns>
		//
		public virtual int RemoveDocumentProperties( string a_File, Dictionary<string, string> a_Properties )
		{
			if ( m_DocumentOpener != null )
			{
				m_DocumentOpener.RemoveProperties( a_File, a_Properties );
				return Defs.err_success;
			}

			return 2;				
		}

		#endregion // Public ICMCWorkstation Implementation.

		#region Public ICMCPlayer Interface Implementation.

		//
		///
		/// SYNEVEL - Player control interface
		///
		//
		public virtual int SYNEVELPlayerEventCall( NCommon.TEventCall aEventCall, ref NCommon.TError a_Error )
		{
			if ( m_PlayerMgr == null )
				return 2;

			a_Error = m_PlayerMgr.EventCall( aEventCall );
			return Defs.err_success;
		}

		public virtual int SYNEVELPlayerAnnotationCall( NCommon.TAnnotationCallType aAnnotationCallType, ref NCommon.TAnnotation aAnnotation )
		{
			if ( m_PlayerMgr == null )
				return 2;

			m_PlayerMgr.AnnotationCall( aAnnotationCallType, ref aAnnotation );
			return Defs.err_success;
		}

		//
		/// <summary>	
		///		Initializes the player object, feeds the player with all files it needs
		///		(video, audio, annotation file) as well as some caption information if
		///		available.
		///</summary>
		//
		public virtual int SYNEVELPlayerPropertyInit()
		{
			if ( m_PlayerMgr == null )
				return 2;

			m_PlayerMgr.PropertyInit();
			return Defs.err_success;
		}

		//
		/// <summary>
		///		Gets the value of a player property.
		/// The currently available properties are:
		///		eProperty_Time -- returns the actual playing position
		/// </summary>
		//
		public virtual int SYNEVELPlayerGetPropertyInt( NCommon.TProperty aPropertyType, ref long a_iPropertyValue )
		{
			if ( m_PlayerMgr == null )
				return 2;
				
			a_iPropertyValue = m_PlayerMgr.GetPropertyInt( aPropertyType );
			return Defs.err_success;
		}

		//
		/// <summary>
		///		Sets the value of a player property.
		///		See the GetProperty() method for possible properties.
		/// </summary>
		//
		public virtual int SYNEVELPlayerSetPropertyInt( NCommon.TProperty aPropertyType, long aValue )
		{
				
			if ( m_PlayerMgr == null )
				return 2;

			m_PlayerMgr.SetPropertyInt( aPropertyType, aValue );
			return Defs.err_success;
		}
		
		//
		/// <summary>
		///		Gets the value of a string property.
		///		The currently available string properties are:
		///		eProperty_Caption -- returns the current caption
		/// </summary>
		//
		public virtual int SYNEVELPlayerGetPropertyString( NCommon.TProperty aPropertyType, ref string a_PropertyValue )
		{
			if ( m_PlayerMgr == null )
				return 2;				

			a_PropertyValue = m_PlayerMgr.GetPropertyString( aPropertyType );
			return Defs.err_success;
		}

		//
		/// <summary>
		///		Sets an annotation property.
		///		The currently available annotation properties are:
		///		eProperty_Line, eProperty_Rectangle, eProperty_Ellipse and eProperty_Arrow.
		///		Setting an annotation means that the player will redraw this annotation on the overlay
		///		wnd on next UpdatePosition until the annotation is
		///		explicitely removed with RemoveProperty().
		///		Clients must take care of removing annotations. 
		///</summary>
		//
		public virtual int SYNEVELPlayerSetPropertyAnnotation( NCommon.TProperty aPropertyType, 
			NCommon.TAnnotation aValue, 
			NCommon.TAnnotationPropertyType aType )
		{
			if ( m_PlayerMgr == null )
				return 2;

			
			m_PlayerMgr.SetPropertyAnnotation( aPropertyType, aValue, aType );
			return Defs.err_success;
		}


		public virtual int SYNEVELPlayerGetPropertyAnnotation( NCommon.TProperty aPropertyType, 
			ref NCommon.TAnnotation a_Annotation, 
			NCommon.TAnnotationPropertyType aType )
		{
			if ( m_PlayerMgr == null )
				return 2;

			NCommon.TAnnotation retval = 
				m_PlayerMgr.GetPropertyAnnotation( aPropertyType, aType );
			
			a_Annotation = retval;
			return Defs.err_success;
		}


		//
		/// <summary>
		///		Sets the value of a string property.
		///		The only available string property is eProperty_File which specifies the name of
		///		the current video playback file.
		///		Setting a new value in pPropertyValue plays the specified file.
		/// </summary>
		//
		public virtual int SYNEVELPlayerSetPropertyString( NCommon.TProperty aPropertyType, string aValue )
		{
			if ( m_PlayerMgr == null )
				return 2;
				
			m_PlayerMgr.SetPropertyString( aPropertyType, aValue );
			return Defs.err_success;
		}
		
		//
		/// <summary>
		///		Gets the graph data which can be queried by a TGraph object
		///		to draw a graphic on presentation local disk manipulation.
		/// </summary>
		///	<param name = "aGraphData">a byte array which receives graph data.</param> 
		///	<see cref="TGraph"/>    
		//
		public virtual int SYNEVELPlayerGetGraphData( ref NCommon.TGraphData aGraphData )
		{
			if ( m_PlayerMgr == null )
				return 2;
				
			NCommon.TGraphData retval = m_PlayerMgr.GraphData();
			aGraphData = retval;
			return Defs.err_success;
		}
	

		//
		/// <summary>
		///		Gets the graph data which can be queried by a TGraph object to render the 
		///		student track graph.
		///	<param name="aGraphData">a byte array which receives graph data</param>
		/// </summary>
		//
		public virtual int SYNEVELPlayerGetStudenTrackGraphData( ref NCommon.TGraphData aGraphData )
		{
			if ( m_PlayerMgr == null )
				return 2;

			NCommon.TGraphData retval = m_PlayerMgr.STGraphData();
			aGraphData = retval;
			return Defs.err_success;
		}

		//
		/// <summary>
		///		Enables temporary pause bookmarks at some specific time, if such bookmark are 
		///		available in pClosedCaption. 
		///</summary>
		//
		public virtual int SYNEVELEnablePauseBookmark( long start, long end )
		{
			m_PlayerMgr.EnablePauseBookmark( start, end );
			return Defs.err_success;
		}

		//
		/// <summary>	
		///		Disable any temporary pause bookmark.
		///</summary>
		//
		public virtual int SYNEVELDisablePauseBookmarks()
		{
			m_PlayerMgr.DisablePauseBookmarks();
			return Defs.err_success;
		}

		#endregion // Public ICMCPlayer Implementation.

		#region Public ICMCMixer Interface Implementation.

		//
		/// <summary>
		///		Sets the Mixer to listen to the specified capture device.
		/// </summary>
		//
		public virtual void SYNEVELSelectMixerDevice(int a_Device)
		{
            m_DesiredRecordingDevice = (MixerControl.StudyAudioDevice)a_Device;

            if (m_Mixer != null)
            {
                if (m_bMultipleStreamProcessing == true)
                {
                    UpdateAudioEngineInputDevices();
                }
                else
                {
                    m_Mixer.SelectActiveCaptureDevice((MixerControl.StudyAudioDevice)a_Device);
                }
            }
		}

		//
		/// <summary>
		///		Gets the peak volume of a RECORDING device.
		///	<param name="a_Device">the recording device to get the volume from(StudyAudioDevice.xxxx)</param>
		///	<param name="a_Volume">the volume range from 0 to 100</param>    
		/// </summary>
 		//
        public virtual unsafe void SYNEVELGetMixerDeviceVolume(int a_Device, float* a_Volume)
        {
            if (m_Mixer != null)
                *a_Volume = m_Mixer.GetVolume((MixerControl.StudyAudioDevice)a_Device);
        }

		//
		/// <summary>
		///		Sets the peak volume of a RECORDING device.
		///	<param name="a_Device">the recording device to get the volume from (StudyAudioDevice.xxxx).</param>
		///	<param name="a_Volume">the volume range from 0 to 100</param>    
		/// </summary>
		//
        public virtual void SYNEVELSetMixerDeviceVolume(int a_Device, float a_Volume)
        {
            if (m_Mixer != null)
            {
                m_Mixer.SetVolume((StudyAudioDevice) a_Device, a_Volume);
            }
        }


		//
		/// <summary>
		///		Sets the type of the application.
		///	<param name="appType">"student" or "teacher" (case sensitive).</param>
		/// </summary>
		//
        public virtual void SYNEVELSetApplicationType( string appType )
        {
            m_strAppType = appType;

            // Tell the mixer about the new type, so that it can load the newly associated devices.
            if (m_Mixer != null)
            {
                m_Mixer.LoadConfiguration(appType + "_AudioDeviceAssociations.xml");
                m_Mixer.AssociateNearestDevices();
            }
            
            // Tell the player of the new type.
            if (m_PlayerMgr != null)
            {
                m_PlayerMgr.SetApplicationType( appType );
            }

            // initialize the filter
            SYNEVELPlayerSetPropertyString( NCommon.TProperty.ePlayback_FilterSelection, this.GetActivePlaybackDevice() );
        }

        public virtual bool SYNEVELIsSidetoneSupported
        {
            get
            {
                if (m_Mixer == null)
                    return false;

                return m_Mixer.IsSidetoneSupported;
            }
        }

        public virtual void SYNEVELSetSidetoneMute(bool mute)
        {
            if (m_Mixer != null)
                m_Mixer.SetSidetoneMute( mute );
        }


        public virtual bool SYNEVELGetSidetoneMute()
        {
            if (m_Mixer == null)
                return false;

            return m_Mixer.GetSidetoneMute();
        }

        public virtual void SYNEVELSetSidetoneVolume(float volume)
        {
            if (m_Mixer != null)
                m_Mixer.SetSidetoneVolume( volume );
        }

        public virtual float SYNEVELGetSidetoneVolume()
        {
            if (m_Mixer == null)
                return 0.0f;

            return m_Mixer.GetSidetoneVolume();
        }


        public virtual string SYNEVELExportDeviceAssociations()
        {
            if (m_Mixer == null)
                return null;

            return m_Mixer.ExportDeviceAssociations();
        }

        public virtual void SYNEVELImportDeviceAssociations(string xmlAssociations)
        {
            if (m_Mixer != null)
                m_Mixer.ImportDeviceAssociations( xmlAssociations );
        }

        #endregion  // Public ICMCMixer Implementation.

        #region Public ICMCExternalApplication Interface Implementation

		//
		///
		/// SYNEVEL - Extern Application control interface
		///
		//

		public virtual int SendData(object a_pClassRoom, object a_pSession, object a_pData, string a_strPacketType)
		{
			if ( m_eSendObject != null )
				m_eSendObject( a_pClassRoom, a_pSession, a_pData, a_strPacketType );

			return Defs.err_success;
		}

		#endregion	// Public ICMCExternalApplication Implementation.

		#region Public ICMCWhiteboard Interface Implementation.

		//
		///
		/// SYNEVEL - Whiteboard control interface
		///
		//

		public virtual int OnClosed(object a_pClassRoom, object a_pSession)
		{
			// A whiteboard closed by its user is started anew by the next WhiteboardStart.
			if ( m_Whiteboards != null )
				m_Whiteboards.Remove( new ClassroomSession( a_pClassRoom, a_pSession ) );

            if (m_eWhiteboardClosed != null)
            {
                SYNEVELOnWhiteboardClosed deleReq;
                deleReq = m_eWhiteboardClosed;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = a_pClassRoom;
                cObjectToSend.aParams[1] = a_pSession;
                System.Threading.ThreadPool.QueueUserWorkItem(InvokeMethod, cObjectToSend);
            }
			return Defs.err_success;
		}

		public virtual int WhiteboardStart(object a_pClassRoom, object a_pSession)
		{
            if (m_Whiteboards == null)
				return 2;

			ClassroomSession cs;			// Temporary to make a new key.
			Whiteboard.Client client = new Whiteboard.Client( this );		// The object to store.

			cs = new ClassroomSession( a_pClassRoom, a_pSession );

			if ( m_Whiteboards.ContainsKey( cs ) )
				return Defs.err_success;

			m_Whiteboards.Add( cs, client );

			client.Start( a_pClassRoom, a_pSession );
			
			return Defs.err_success;
        }

		public virtual int WhiteboardStop(object a_pClassRoom, object a_pSession)
		{
            ClassroomSession cs;			// Temporary to make a new key.
			Whiteboard.Client client = null;

			if ( m_Whiteboards == null )
				return 2;

			cs = new ClassroomSession( a_pClassRoom, a_pSession );

			if ( !m_Whiteboards.ContainsKey( cs ) )
				return Defs.err_ok;

			m_Whiteboards.TryGetValue( cs, out client );

			m_Whiteboards.Remove( cs );

			client.Stop();

			return Defs.err_success;
		}

		public virtual int WhiteboardSetProperty(object a_pClassRoom, object a_pSession, object a_PropertyType, object a_PropertyValue)
		{
            ClassroomSession cs;			// Temporary to make a new key.
			Whiteboard.Client client = null;			
			EvbeVelDefs.WhiteboardProperty iPropType;
			
			if ( m_Whiteboards == null )
				return 2;

			iPropType = (EvbeVelDefs.WhiteboardProperty) Convert.ToInt32(a_PropertyType);

			cs = new ClassroomSession( a_pClassRoom, a_pSession );

			if ( !m_Whiteboards.ContainsKey( cs ) )
				return Defs.err_ok;

			m_Whiteboards.TryGetValue( cs, out client );

			client.SetProperty( a_pClassRoom, a_pSession, (Whiteboard.Client.Property)iPropType, a_PropertyValue );
			return Defs.err_success;
		}

		public virtual int WhiteboardGetProperty(object a_pClassRoom, object a_pSession, object a_PropertyType, ref object a_PropertyValue)
		{
            ClassroomSession cs;			// Temporary to make a new key.
			Whiteboard.Client client = null;			
			EvbeVelDefs.WhiteboardProperty iPropType;
			
			if ( m_Whiteboards == null )
				return 2;

			iPropType = (EvbeVelDefs.WhiteboardProperty) Convert.ToInt32(a_PropertyType);

			cs = new ClassroomSession( a_pClassRoom, a_pSession );

			if ( !m_Whiteboards.ContainsKey( cs ) )
				return Defs.err_ok;

			m_Whiteboards.TryGetValue( cs, out client );

			a_PropertyValue = client.GetProperty( a_pClassRoom, a_pSession, (Whiteboard.Client.Property)iPropType, a_PropertyValue );
			return Defs.err_success;
		}

		public virtual int WhiteboardRemoveProperty(object a_pClassRoom, object a_pSession, object a_PropertyType)
		{
			if ( m_Whiteboards == null )
				return 2;

            Convert.ToInt32(a_PropertyType);

			return Defs.err_success;
		}

		//
		///
		/// SYNEVEL - Whiteboard data callback
		///
		//

		//
		/// <summary>	
		///		Gets called on the receivement of a whiteboard data object. It dispatches the
		///		incoming data to the corresponding Whiteboard.
		/// </summary>
		///	<param name="a_pClassRoom">identifies the conference the data object was sent to</param>
		///	<param name="a_pSession">identifies the whiteboard the data object was sent to</param>
		///	<param name="a_pUser">identifies the user that sent the data object</param>
		///	<param name="a_pData">the data object itself</param>
		///
		public virtual int OnWhiteboardDataReceived(object a_pClassRoom, object a_pSession, object a_pUser, object a_pData)
		{
            ClassroomSession cs;			// Temporary to make a new key.
			Whiteboard.Client client = null;	
			
			if ( m_Whiteboards == null )
				return 2;

			cs = new ClassroomSession( a_pClassRoom, a_pSession );

			if ( !m_Whiteboards.ContainsKey( cs ) )
				return Defs.err_ok;

			m_Whiteboards.TryGetValue( cs, out client );
			
			client.DataReceived( a_pClassRoom, a_pSession, a_pUser, a_pData );

			return Defs.err_success;
		}

		//
		/// <summary>	
		///		Gets called if an object is put in the collection of deleted whiteboards. This 
		///		method disconnects the SYNEVEL and whiteboard object.
		///</summary>
		///	<param name="a_pClassRoom">identifies the conference the whiteboard is assigned to</param>
		///	<param name="a_pSession">identifies the whiteboard the data object was sent to</param>
		//
		public void OnWhiteboardClosed(object a_pClassRoom, object a_pSession)
		{
            if (m_eWhiteboardClosed != null)
            {
                SYNEVELClientAddress addr = null;

                WhoAmI(ref addr);

                SYNEVELOnWhiteboardClosed deleReq;
                deleReq = m_eWhiteboardClosed;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = a_pClassRoom;
                cObjectToSend.aParams[1] = a_pSession;
                System.Threading.ThreadPool.QueueUserWorkItem(InvokeMethod, cObjectToSend);
			}
		}

		#endregion	// Public ICMCWhiteboard Implementation.
		#region Public IExternalAppUtilMessagingInteface

		public virtual int ExternalAppProperties(int a_Util,
											   object a_Classroom,
											   object a_Destination,
											   Hashtable a_Properties)
		{
			m_ExternAppUtilConnection.Properties(a_Util, a_Classroom.ToString(), a_Destination.ToString(), a_Properties);
			return Defs.err_success;
		}

		#endregion	// Public IExternalAppUtilMessagingInteface

		#region Public IxxxxxxxOwner Interfaces Implementation

		//
		///
		/// General Data Callbacks for all Utilities
		///
		//

		//
		/// <summary>		
		///		HandleObject() is the recipient of all data, which is sent thru SYNEVELMain.
		///		The SYNEVELMain must call the SendObject method of this interface to get data
		///		from the other utilities.
		///		This fcn must examine the utility id parameter, to determine the 
		///		owner utility.
		/// </summary>
		///	<param name="a_pClassRoom">the classroom object</param>
		///	<param name="a_pSession">the session between clients</param>
		///	<param name="a_pUser">the client or container identification</param>
		///	<param name="a_pData">the data to transport</param>
		///	<param name="a_PacketClass">the data classifiction</param>
		//
        public virtual int OnDataReceived(object a_pClassRoom, object a_pSession, object a_pUser, object a_pData, string a_PacketClass)
		{
			if ( a_PacketClass.Equals( etUtilType.cam_whiteboard.ToString() ) )
			{
				OnWhiteboardDataReceived( a_pClassRoom, a_pSession, a_pUser, a_pData );
			} 
			else if ( a_PacketClass.Equals( etUtilType.cam_files.ToString() ) )
			{
				if (m_Transfer != null)
					m_Transfer.PassData(a_pClassRoom, a_pSession, a_pUser, a_pData);
			} 
			else if ( a_PacketClass.Equals( etUtilType.cam_extapp.ToString() ) )
			{
				OnExtAppDataReceived( a_pClassRoom, a_pSession, a_pUser, a_pData );
			} 
			else if ( a_PacketClass.Equals( etUtilType.cam_thumbCapture.ToString() ) )
			{
				OnThumbCapDataReceived( a_pClassRoom, a_pSession, a_pUser, a_pData );
			} 
			else // Dispatch unknown target
			{
				return -80;
			}

			return Defs.err_success;
		}
		public virtual int OnError(object a_pClassRoom, object a_pSession, object a_pUser, object a_pData, string a_PacketClass)
		{
			if ( a_PacketClass.Equals( etUtilType.cam_whiteboard.ToString() ) )
			{
                
			} 

			return Defs.err_success;
		}

		// 
		/// Calbacks from Workstation DLL to C#
		// 
		public virtual unsafe void OnApplicationListReceived(sbyte* FromDomain, int a_lFromID, sbyte* AppList)
		{
			SYNEVELClientAddress addr = new SYNEVELClientAddress( new string(FromDomain), a_lFromID );

			string strList = new string(AppList);
			SYNEVELApplicationInfoBag AppInformationList = new SYNEVELApplicationInfoBag();

			if ( m_eApplicationListArrived != null )
			{
				char[] splitchar = {';'};
				foreach (string appname in strList.Split( splitchar ))
				{
					if ( appname != null && appname.Length > 0 )
						AppInformationList.CCMAdd( appname );
				}

                SYNEVELOnApplicationListArrived deleReq;
                deleReq = m_eApplicationListArrived;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = addr;
                cObjectToSend.aParams[1] = AppInformationList;
                System.Threading.ThreadPool.QueueUserWorkItem(InvokeMethod, cObjectToSend);
			}
		}

		public virtual unsafe void OnApplicationClosed(sbyte* AppName)
		{
			if ( m_eApplicationClosed != null )
			{
				SYNEVELApplicationInfo AppInformation = new SYNEVELApplicationInfo( new string(AppName) );

				SYNEVELClientAddress addr = null;
				WhoAmI( ref addr );

                SYNEVELOnApplicationClosed deleReq;
                deleReq = m_eApplicationClosed;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = addr;
                cObjectToSend.aParams[1] = AppInformation;
                System.Threading.ThreadPool.QueueUserWorkItem(InvokeMethod, cObjectToSend);
			}			
		}

		public virtual unsafe void OnApplicationStarted(sbyte* AppName)
		{
			if ( m_eApplicationStarted != null )
			{
				SYNEVELApplicationInfo AppInformation = new SYNEVELApplicationInfo( new string(AppName) );

				SYNEVELClientAddress addr = null;
				WhoAmI( ref addr );

                SYNEVELOnApplicationStarted deleReq;
                deleReq = m_eApplicationStarted;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = addr;
                cObjectToSend.aParams[1] = AppInformation;
                System.Threading.ThreadPool.QueueUserWorkItem(InvokeMethod, cObjectToSend);
			}			
		}

        public void OnDocumentClosed(string a_Name)
        {
            if (m_eDocumentClosed != null)
            {
                SYNEVELClientAddress addr = null;
                WhoAmI(ref addr);

                SYNEVELOnDocumentClosed deleReq;
                deleReq = m_eDocumentClosed;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = addr;
                cObjectToSend.aParams[1] = a_Name;
                System.Threading.ThreadPool.QueueUserWorkItem(InvokeMethod, cObjectToSend);
            }
        }

		public virtual void OnApplicationBlocked(string a_sAppName)
		{
			if ( m_eApplicationBlocked != null )
			{
                SYNEVELOnApplicationBlocked deleReq;
                deleReq = m_eApplicationBlocked;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[1];
                cObjectToSend.aParams[0] = a_sAppName;
                System.Threading.ThreadPool.QueueUserWorkItem(InvokeMethod, cObjectToSend);
            }
		}

		public virtual void OnIEBlockingModeChanged( bool a_Blocked )
		{
			Hashtable htble = new Hashtable();
			Logger.LoggerClient.Log.LogInformation("SYNEVEL", $"IE blocking mode changed to {a_Blocked}");
			if (a_Blocked)
				htble[EvbeVelDefs.SYNEVEL_BROWSER_PROP_BHOMODE] = EvbeVelDefs.SYNEVEL_BROWSER_VALUE_BHO_DISABLED;
			else
				htble[EvbeVelDefs.SYNEVEL_BROWSER_PROP_BHOMODE] = EvbeVelDefs.SYNEVEL_BROWSER_VALUE_BHO_ENABLED;

            string tmpStr = "";
            m_ExternAppUtilConnection.Start(16, tmpStr, tmpStr);
            string sDest = "";
			m_ExternAppUtilConnection.Properties(16,
                                                 sDest, sDest, htble);
		}

		//
		/// <summary>	
		///		Gets called by the thumbnail capture utility if a thumb capture data packet has been
		///		created. It sends the packet to all room members by using the mesage sender function
		///		provided by SYNEVEL (SendData).
		///</summary>
		///	<param name="aClassroom">classroom object, identifies the destination room for all room members</param>
		///	<param name="aUser">destination object, identifies a specific whiteboard or user in the room or null</param>
		///	<param name="aData">data object, contains the thumb capture data package</param>
		//
		public void OnThumbCaptureData(object aClassroom, object aUser, object aData)
		{
			SendData( aClassroom, aUser, aData, etUtilType.cam_thumbCapture.ToString() );
		}

		//
		/// <summary>	
		///		Gets called if the requested graphics for the preview fields are ready til display.
		///		It can be used for displaying the graphics on GUI from outside.
		///</summary>
		///	<param name="aClassroom">classroom used to identifiy the Message Recipients.</param>
		///	<param name="aUser">used to identifiy the Message Recipients.</param>
		///	<param name="aThumb">the thumbnail or preview bitmap itself.</param>
		//
		public void OnThumbnailReceived(object aClassroom, object aUser, Bitmap aThumb)
		{
			if ( m_eThumbnailReceived != null )
				m_eThumbnailReceived( aClassroom, aUser, aThumb );
		}

		//
		/// <summary>	
		///		Gets called if the snapshot has been created. It can be used for displaying
		///		the graphics on GUI from outside.
		///</summary>
		///	<param name="aClassroom">classroom used to identifiy the Message Recipients.</param>
		///	<param name="aUser">used to identifiy the Message Recipients.</param>
		///	<param name="aSnap">the snapshot itself.</param>
		//
		public void OnSnapshotReceived(object aClassroom, object aUser, Bitmap aSnap)
		{
			if ( m_eSnapsReceived != null )
				m_eSnapsReceived( aClassroom, aUser, aSnap );
		}

		// SYNEVEL - Extern Application Utility control interface
		//

        public virtual void ReceiveMessage( byte[] data, int length, int msgid, object classroom, object destination)
        {
			SendData( classroom, destination, data, etUtilType.cam_extapp.ToString() );
        }
			
		#endregion // Public IxxxxxxxOwner Implementation.

		#region Private Data Callbacks 

		public int OnExtAppDataReceived(object a_Classroom, object a_Destination, object a_Sender, object a_Data)
		{
			if ( m_ExternAppUtilConnection == null )
				return Defs.err_ok;

			byte[] data = a_Data as byte[];
			if ( data != null )
                m_ExternAppUtilConnection.PassData(data, a_Classroom.ToString(), a_Destination.ToString());

			return Defs.err_success;
		}

		public int OnThumbCapDataReceived(object a_Classroom, object a_Destination, object a_Sender, object a_Data)
		{
			if ( m_ThumbCapture == null )
				return Defs.err_ok;

            m_ThumbCapture.PassData(a_Classroom, a_Destination, a_Sender, a_Data);

            return Defs.err_success;
		}
		#endregion

        #region Method Enforced Invoker

        void ProcMethodInvoker(object state)
        {
            int iWorkerThreads = 0;
            int iCompletionPorts = 0;

            System.Threading.ThreadPool.GetAvailableThreads(out iWorkerThreads, out iCompletionPorts);

            long startTC = Environment.TickCount;

            if (iWorkerThreads == 0)
            {
                do
                {
                    System.Threading.Thread.Sleep(50);
                    System.Threading.ThreadPool.GetAvailableThreads(out iWorkerThreads, out iCompletionPorts);
                }
                while (iWorkerThreads == 0);
            }

            System.Threading.ThreadPool.QueueUserWorkItem(InvokeMethod, state);
            long endTC = Environment.TickCount;
        }

        #endregion
        #region Error handling
        
        private int printerror( string a_strText, Exception e )
        {
            Logger.LoggerClient.Log.LogError("SYNEVEL", a_strText);
            Logger.LoggerClient.Log.LogError("SYNEVEL", e.Message);
            Logger.LoggerClient.Log.LogError("SYNEVEL", e.StackTrace);
            return 0;			
		}

		private int printwarning( string a_strText, Exception e  )
		{
            Logger.LoggerClient.Log.LogError("SYNEVEL", a_strText);
            Logger.LoggerClient.Log.LogError("SYNEVEL", e.Message);
            Logger.LoggerClient.Log.LogError("SYNEVEL", e.StackTrace);
			return 0;
		}

		#endregion // Error handling

		#region Private Support

		private void EventCallbackFunction( NCommon.TAnnotationCallType aAnnotationCallType, 
			ref NCommon.TAnnotation aAnnotation )
		{
			if ( m_ePlayerAnnotationCallback != null )
			{
				if ( m_bLocalEvent )
				{
					m_ePlayerAnnotationCallback( aAnnotationCallType, ref aAnnotation );
				}
				else
				{
                    SYNEVELOnPlayerAnnotationCallback deleReq;
                    deleReq = m_ePlayerAnnotationCallback;
                    ObjectParams cObjectToSend = new ObjectParams();
                    cObjectToSend.eMethod = deleReq;
                    cObjectToSend.aParams = new object[2];
                    cObjectToSend.aParams[0] = aAnnotationCallType;
                    cObjectToSend.aParams[1] = aAnnotation;
                    ProcMethodInvoker(cObjectToSend);
				}
			}
		}

        private void EventCallbackFunction(NCommon.TEventCallback aEventCallback)
        {
            if (m_ePlayerEventCallback != null)
            {
                if (m_bLocalEvent)
                {
                    m_ePlayerEventCallback(aEventCallback);
                }
                else
                {
                    SYNEVELOnPlayerEventCallback deleReq;
                    deleReq = m_ePlayerEventCallback;
                    ObjectParams cObjectToSend = new ObjectParams();
                    cObjectToSend.eMethod = deleReq;
                    cObjectToSend.aParams = new object[1];
                    cObjectToSend.aParams[0] = aEventCallback;
                    ProcMethodInvoker(cObjectToSend);
                }
            }
        }

        private void TimelineCallback(NCommon.TimelineInfo info)
        {
            if (m_ePlayerTimelineInfo != null)
            {
                m_ePlayerTimelineInfo(info);
            }
        }

		private void OnVolumeChanged( object sender, VolumeChangedEventArgs e )
		{
			if ( m_eMixerVolumeChanged != null )
			{
                SYNEVELOnMixerVolumeChanged deleReq;
                deleReq = m_eMixerVolumeChanged;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = sender;
                cObjectToSend.aParams[1] = e;
                ProcMethodInvoker(cObjectToSend);
			}		
		}
		
		private void OnSidetoneChanged( object sender, SidetoneChangedEventArgs e )
		{
			if ( m_eMixerSidetoneChanged != null )
			{
                SYNEVELOnMixerSidetoneChanged deleReq;
                deleReq = m_eMixerSidetoneChanged;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = sender;
                cObjectToSend.aParams[1] = e;
                ProcMethodInvoker(cObjectToSend);
			}		
		}

        private void OnMixerDeviceListChanged(object sender, System.EventArgs args)
        {
            if (m_Mixer != null)
            {
                if (m_Mixer.IsSidetoneSupported)
                    m_bCurrentSidetoneMute = m_Mixer.GetSidetoneMute();
            }

            // initialize the filter
            SYNEVELPlayerSetPropertyString( NCommon.TProperty.ePlayback_FilterSelection, this.GetActivePlaybackDevice() );
        }

        private void PropertyCallbackFunction(NCommon.TProperty aPropertyType, long aValue)
        {
        }

        private void PropertyCallbackFunction(NCommon.TProperty aPropertyType, string aValue)
        {
        }

        private void OnMixerDevicesAssociationChanged(object sender, System.EventArgs arg)
        {
            if (m_eMixerAudioDeviceEventOccured != null)
            {
                SYNEVELOnMixerAudioDeviceEventOccured deleReq;
                deleReq = m_eMixerAudioDeviceEventOccured;
                ObjectParams cObjectToSend = new ObjectParams();
                cObjectToSend.eMethod = deleReq;
                cObjectToSend.aParams = new object[2];
                cObjectToSend.aParams[0] = sender;
                cObjectToSend.aParams[1] = arg;
                ProcMethodInvoker(cObjectToSend);
            }
        }

		//////////////////////////////////////////////////////////////////////////
		//			Network and Discovery														//
		//////////////////////////////////////////////////////////////////////////

		private void ConnectionThread()
		{
            Roundabout.Finder.LookupItem[] servers = null;
			int iCounter = 0;
            
            m_Finder.Run = true;
            try
            {
                do
				{
					if ( m_Client == null )
					{
						Logger.LoggerClient.Log.LogInformation("SYNEVEL", "Roundabout Client = NULL");
					}
					else
					{
						try
						{
							servers = m_Finder.GetServerList();

							for ( int i = 0; i < servers.Length; i++)
							{
								if(m_Client!=null && servers[i].Name.ToLowerInvariant().Equals(m_strCrossroad.ToLowerInvariant()))
								{
									Logger.LoggerClient.Log.LogInformation("SYNEVEL", $"SYNEVEL found server {m_strCrossroad}. Connecting to IP: {servers[i].IP.ToString()}");
									m_Client.Port = servers[i].IP.Port;
									m_Client.Connect(servers[i].IP.Address.ToString());
									m_Thread = null;
									return;
								}
							}
						}
						catch(Exception)
						{
						}
					}

					System.Threading.Thread.Sleep(100);
					iCounter += 100;
					if( iCounter > 10000 )
					{
                        m_Finder.Run = false;
                        m_Finder.Run = true;

						iCounter = 0;
					}

				} while( m_Thread != null );
			}
			catch(Exception)
			{
			}
            finally
            {
                m_Finder.Run = false;
            }

		}

		// ThreadSafe
		private void AddMixerDevice( string url, MixerControl.StudyAudioDevice dev )
		{
			List<MixerControl.StudyAudioDevice> list = null;

			if ( !m_bMultipleStreamProcessing ) return;

			lock ( m_objMultipleStream )
			{
				if ( m_vecDeviceListByUrl.ContainsKey( url ) == false )
					m_vecDeviceListByUrl.Add( url, new List<MixerControl.StudyAudioDevice>() );

				m_vecDeviceListByUrl.TryGetValue( url, out list );

				if( list.Contains( dev ) )
					return;

				list.Add(dev);
			}
		}

		// ThreadSafe
		private void RemoveMixerDevices( string url )
		{
			if ( !m_bMultipleStreamProcessing ) return;

			lock ( m_objMultipleStream )
			{
				if( !m_vecDeviceListByUrl.ContainsKey( url ) )
					return;

				m_vecDeviceListByUrl.Remove( url );
			}
		}

		// ThreadSafe
		private void RemoveMixerDevice( string url, MixerControl.StudyAudioDevice dev )
		{
			List<MixerControl.StudyAudioDevice> list = null;

			if ( !m_bMultipleStreamProcessing ) return;

			lock ( m_objMultipleStream )
			{
				if( !m_vecDeviceListByUrl.ContainsKey( url ) )
					return;

				m_vecDeviceListByUrl.TryGetValue( url, out list );

				if( !list.Contains( dev ) )
					return;

				list.Remove(dev);

				if ( list.Count == 0 )
					m_vecDeviceListByUrl.Remove(url);
			}
		}

		// ThreadSafe
		void UpdateAudioEngineInputDevices( bool voipRec, 
			bool playerRec )
		{
			if ( !m_bMultipleStreamProcessing ) return;

			lock ( m_objMultipleStream )
			{
				m_bVoIPRec = voipRec;
				m_bPlayerRec = playerRec;

				if ( m_Mixer != null && m_Mixer.IsSidetoneSupported )
				{
					m_Mixer.SetSidetoneMute( m_bCurrentSidetoneMute );
				}

				if( m_bPlayerRec )
				{
					if ( m_Mixer != null )
					{
                        if (m_DesiredRecordingDevice == StudyAudioDevice.PlaybackLoopback && 
                            m_Mixer.IsSidetoneSupported)
							m_Mixer.SetSidetoneMute( true );

                        // Native, if exception - just pass. RUN, FORREST, RUN
                        try
                        {
                            m_Mixer.SelectActiveCaptureDevice(m_DesiredRecordingDevice);
                            m_Mixer.ActivateDeviceSelections();
                        }
                        catch (Exception){}
					}
				}
				else if ( m_bVoIPRec )
				{
					bool bLoop = false;
					bool bFinalExit = true;

					foreach ( KeyValuePair< string, List<MixerControl.StudyAudioDevice> > kvp in m_vecDeviceListByUrl )
					{
						if ( kvp.Value.Count == 1 )
						{
							KeyValuePair<string, List<MixerControl.StudyAudioDevice> > vt = kvp;
							if ( vt.Value[0] != MixerControl.StudyAudioDevice.PlaybackLoopback )
							{
								KeyValuePair<string, List<MixerControl.StudyAudioDevice> > vp = kvp;
								m_CurrentCaptureDevice = vp.Value[0];
								bLoop = false;
								bFinalExit = false;
								break;
							}
						}
						for ( int i = 0; i < kvp.Value.Count; i++ )
						{
							if ( kvp.Value[i] != MixerControl.StudyAudioDevice.PlaybackLoopback )
							{
								KeyValuePair< string, List<MixerControl.StudyAudioDevice> > vp = kvp;
								m_CurrentCaptureDevice = vp.Value[i];
								bFinalExit = false;
							}
							else
							{
								bLoop = true;
							}
						}
					}

					if ( m_Mixer != null )
					{
                        if (bLoop == true)
						{
                            if ((bFinalExit == false && m_CurrentCaptureDevice == MixerControl.StudyAudioDevice.Capture))
                            {
                                if (m_Mixer.IsSidetoneSupported)
                                    m_Mixer.SetSidetoneMute(false);
                            }
                            else if (m_Mixer.IsSidetoneSupported)
                            {
                                m_Mixer.SetSidetoneMute(true);
                            }

                            m_CurrentCaptureDevice = MixerControl.StudyAudioDevice.PlaybackLoopback;
						}
						// Native, if exception - just pass. RUN, FORREST, RUN
						try
						{
							m_Mixer.SelectActiveCaptureDevice(m_CurrentCaptureDevice);
							m_Mixer.ActivateDeviceSelections();
						}
						catch (Exception ){}
					}
				}
				else
				{
                    try
                    {
                        m_Mixer.SelectActiveCaptureDevice(MixerControl.StudyAudioDevice.Capture);
                        m_Mixer.ActivateDeviceSelections();
                    }
                    catch (Exception){}
				}
			}
		}

		// ThreadSafe
		private void UpdateAudioEngineInputDevices()
		{
			if ( !m_bMultipleStreamProcessing ) return;

			lock ( m_objMultipleStream )
			{
				UpdateAudioEngineInputDevices( m_bVoIPRec, m_bPlayerRec );
			}
		}

		// ThreadSafe
		private void UpdateAudioEngineInputDevices( bool voipRec )
		{
			if ( !m_bMultipleStreamProcessing ) return;

			lock ( m_objMultipleStream )
			{
				UpdateAudioEngineInputDevices( voipRec, m_bPlayerRec );
			}
		}

		// ThreadSafe
		private void UpdateAudioEngineInputDevicesForPlayer( bool playerRec )
		{
			if ( !m_bMultipleStreamProcessing ) return;

			lock ( m_objMultipleStream )
			{
				UpdateAudioEngineInputDevices( m_bVoIPRec, playerRec );
			}
		}

		#endregion	//	Private Support
	}
}
