using System;

namespace EvbeVel
{
	/// <summary>
	/// All #define constants are here.
	/// </summary>
	public struct EvbeVelDefs
	{
		// Log files
		public static string SYNEVEL_LOGFILE;
		public static string SYNEVEL_LOGFILE_TEMP;

		// Defines
		public const uint SYNEVEL_AUDIO_CODEC_SPEEX_NB_8K = 0;
		public const uint SYNEVEL_AUDIO_CODEC_SPEEX_NB_15K = 1;
		public const uint SYNEVEL_AUDIO_CODEC_SPEEX_WB = 2;
		public const uint SYNEVEL_AUDIO_CODEC_SPEEX_UWB = 3;
		public const uint SYNEVEL_AUDIO_CODEC_RAW = 4;
		public const uint SYNEVEL_AUDIO_CODEC_PCMXX_16BIT_1CH = 5;
		public const uint SYNEVEL_AUDIO_CODEC_PCMXX_16BIT_2CH = 6;
		public const int STUDY_AUDIO_SAMPLES_PER_SEC = 44100;

		//These values are used by recorders window and play list window
		public const UInt32 SYNEVEL_AUDIO_REC_NET = 0x00000001; //only remote is mixed
		public const UInt32 SYNEVEL_AUDIO_REC_OWN = 0x00000002; //only my is mixed
		public static uint SYNEVEL_AUDIO_REC_MIXED = (SYNEVEL_AUDIO_REC_NET | SYNEVEL_AUDIO_REC_OWN); //both mixed together

		//Screen - used to reset SYNEVELFindServerThread
		public const uint SYNEVEL_FINDER_RESET_TIMEOUT = 10000;

		//Groups
		public const int SYNEVEL_GROUP_ALL = 1;
		public const int SYNEVEL_GROUP_BROWSER = 110;

		//Study Web specific Groups
		public const int RUBEN_GRP_ID_UNDEFINED = 0;
		public const int RUBEN_GRP_ID_ALL_MEMBERS = 1;
		public const int RUBEN_GRP_ID_ALL_TUTORS = 2;
		public const int RUBEN_GRP_ID_ALL_REJECTED = 3;
		public const int RUBEN_GRP_ID_ADMIN = 4;

		// Audio Log Properties
		public static string SYNEVEL_AUDIO_START = "AudioStart";
		public static string SYNEVEL_AUDIO_STOP = "AudioStop";
		public static string SYNEVEL_AUDIO_RECORD_START = "AudioRecordStart";
		public static string SYNEVEL_AUDIO_RECORD_STOP = "AudioRecordStop";
		public static string SYNEVEL_AUDIO_MIC_ENERGY = "AudioMicEnergy";
		public static string SYNEVEL_AUDIO_MIC_MUTE = "AudioMicMute";
		public static string SYNEVEL_AUDIO_SPEAKER_MUTE = "AudioSpeakerMute";
		public static string SYNEVEL_AUDIO_SPEAKER_ENERGY = "AudioSpeakerEnergy";
		public static string SYNEVEL_AUDIO_BLOCK_SENDING = "Block_Sending";
		public static string SYNEVEL_AUDIO_CODEC = "AudioCodec";
		public static string SYNEVEL_AUDIO_VU_INTERVAL = "AudioVUInterval";
		public static string SYNEVEL_AUDIO_OUTPUT_GAIN = "AudioOutputGain";
		public static string SYNEVEL_AUDIO_JBUFFER_LENGTH = "AudioJitterBufferLength";
		public static string SYNEVEL_AUDIO_PACKET_MS = "AudioPacketMs";
		public static string SYNEVEL_AUDIO_CODEC_USE_DENOISER = "AudioUseDenoiser";
		public static string SYNEVEL_AUDIO_REPETITION_BUF_SIZE = "AudioRepeatObservationBufSize";
		public static string SYNEVEL_AUDIO_DEBUG_FILE_OUT = "AudioDebugFileOut";
		public static string SYNEVEL_AUDIO_STREAM_CAPTURE_DEVICE = "AudioCaptureStream";
		public static string SYNEVEL_AUDIO_STREAM_LOOPBACK = "AudioLoopback";
		public static string SYNEVEL_AUDIO_USE_VAD = "AudioUseVAD";
		public static string SYNEVEL_AUDIO_VAD_THRESHOLD = "AudioVADThreshold";
		public static string SYNEVEL_AUDIO_SEND_OLD_MS = "AudioSendOldMs";
		public static string SYNEVEL_AUDIO_SILENCE_ACTIVATION_MS = "AudioSilenceActivationMs";
		public static string SYNEVEL_AUDIO_ECHO_CANCELLATION_LVL = "AudioEchoCancellationLvl";
		public static string SYNEVEL_AUDIO_PORT = "AudioPort";

		// File Utilities Properties
		public static string SYNEVEL_FILEUTIL_PACKET_SIZE			= "FilePacketSize";
		public static string SYNEVEL_FILEUTIL_DEFAULT_DIRECTORY	= "FileDefaultDirectory";

		// Screen Properties
		public static string SYNEVEL_SCREEN_QUALITYLOW = "ScreenLowQuality";
		public static string SYNEVEL_SCREEN_QUALITYHIGH = "ScreenHighQuality";
		public static string SYNEVEL_SCREEN_QUALITYVIDEO = "ScreenVideoQuality";
		public static string SYNEVEL_SCREEN_HIGHQUALITYDELAY = "ScreenHigqQualityDelay";
		public static string SYNEVEL_SCREEN_TTVM = "ScreenTimeToVideoMode";
		public static string SYNEVEL_SCREEN_TTFFVM = "ScreenTimeFromVideoMode";
		public static string SYNEVEL_SCREEN_CAPTURE_DEVICE = "ScreenCaptureDevice";
		public static string SYNEVEL_SCREEN_BITRATE = "ScreenBitrate";
		public static string SYNEVEL_SCREEN_BITRATE_TOTAL = "ScreenBitrateTotal";
		public static string SYNEVEL_SCREEN_MAX_FPS = "ScreenMaxFPS";
		public static string SYNEVEL_SCREEN_FULLUPDATE_ON_ERROR = "ScreenFullUpdateOnError";
		public static string SYNEVEL_SCREEN_PACKETSIZE = "ScreenPacketSize";
		public static string SYNEVEL_SCREEN_IS_SERVER = "SYNEVEL_SCREEN_IS_SERVER";
		public static string SYNEVEL_SCREEN_REMOTE_CONTROL = "ScreenRemoteControl";
		public static string SYNEVEL_SCREEN_MULTICAST_LOOPBACK = "ScreenMulticastLoopback";
		public static string SYNEVEL_SCREEN_CONNECTION_IP = "ConnectionIP";
		public static string SYNEVEL_SCREEN_CONNECTION_TYPE = "ConnectionType";
		public static string SYNEVEL_SCREEN_PARITY = "ConnectionParity";
		public static string SYNEVEL_SCREEN_SENDER_IP = "SenderIP";
		public static string SYNEVEL_SCREEN_AUTORESIZE = "ScreenAutoresizeMode";
		public static string SYNEVEL_SCREEN_INTERPOLATION_AUTORESIZE = "ScreenInterpolationAutoresizeMode";
		public static string SYNEVEL_SCREEN_DATA_RANDOMIZE_MODE = "DataRandomizeMode";

		public static string SYNEVEL_SCREEN_CONNECTION_TYPE_MULTICAST = "Multicast";
		public static string SYNEVEL_SCREEN_CONNECTION_TYPE_UNICAST = "Unicast";

		// Transfer
		public static string SYNEVEL_SCREEN_TRANSFER_STRETCH_MODE = "ScreenClientTransferStretchMode";
        public static string SYNEVEL_SCREEN_TRANSFER_WIDTH = "ScreenTransferWidth";
        public static string SYNEVEL_SCREEN_TRANSFER_HEIGHT = "ScreenTransferHeight";
        public static string SYNEVEL_SCREEN_TRANSFER_CURSOR = "ScreenTransferCursor";

        // Snapshot
        public static string SYNEVEL_SCREEN_SNAPS_HEIGHT = "ClientSnapshotsImageHeight";
        public static string SYNEVEL_SCREEN_SNAPS_WIDTH = "ClientSnapshotsImageWidth";
        public static string SYNEVEL_SCREEN_SNAPS_WINDOW = "ClientSnapshotsWindow";

        // Thumbnail
        public static string SYNEVEL_SCREEN_THUMB_HEIGHT			= "ThumbnailImageHeightParam";
        public static string SYNEVEL_SCREEN_THUMB_WIDTH			= "ThumbnailImageWidthParam";
        public static string SYNEVEL_SCREEN_THUMB_INTV				= "ThumbnailCaptureRate";

        // Remote Control
        public static string SYNEVEL_SCREEN_REMOTE_WIDTH			= "RemoteControlWidth";
		public static string SYNEVEL_SCREEN_REMOTE_HEIGHT			= "RemoteControlHeight";
		public static string SYNEVEL_SCREEN_REMOTE_CTRL_ALT_DEL	= "RemoteControlCtrlAltDel";
		public static string SYNEVEL_SCREEN_REMOTE_STRETCH_MODE	= "ScreenClientRemoteStretchMode";
		public static string SYNEVEL_SCREEN_REMOTE_MODE				= "RemoteControlMode";
		
		// Workstation control Property Names
		public static string RROBJ_WKSCTRL_PROP_EXITMETHOD		= "WorkstationExitMethod";
		public static string RROBJ_WKSCTRL_PROP_EXITTYPE		= "WorkstationExitType";
		public static string RROBJ_WKSCTRL_PROP_LOCKED			= "WorkstationLocked";
		public static string RROBJ_WKSCTRL_PROP_LOCKMESSAGE	= "LockMessage";
		public static string RROBJ_WKSCTRL_PROP_LOCKIMAGE		= "LockImage";
		public static string RROBJ_WKSCTRL_PROP_KEYBOARDLOCKED= "KeyboardLocked";
		public static string RROBJ_WKSCTRL_PROP_MOUSELOCKED	= "MouseLocked";
		public static string RROBJ_WKSCTRL_PROP_BLOCKPORT		= "BlockThreePortProtocols";
		public static string RROBJ_WKSCTRL_PROP_PORTLIST		= "ThreePortList";

		public static string RROBJ_WKSCTRL_PROP_EXPECT_KEY		= "ExpectKey";
		public static string RROBJ_WKSCTRL_PROP_EXPECT_KEY_COMMAND = "ExpectKeyCommand";
		public static string RROBJ_WKSCTRL_PROP_HELP_KEY_COMM	= "HelpKeyCommand";
		public static string RROBJ_WKSCTRL_PROP_HELP_FUNC_TYPE= "HelpFunctionType";

		public static string RROBJ_WKSCTRL_PROP_EXPECT_APP		= "ExpectApp";
		public static string RROBJ_WKSCTRL_PROP_GET_APP_LIST	= "AppList";
		public static string RROBJ_WKSCTRL_PROP_APP_LIST		= "AppList";
		public static string RROBJ_WKSCTRL_PROP_APPHANDLE		= "AppHandle";
		public static string RROBJ_WKSCTRL_PROP_PROCESS_ID		= "AppProcessId";
		public static string RROBJ_WKSCTRL_PROP_APPCLOSE		= "AppClose";
		public static string RROBJ_WKSCTRL_PROP_APP_MAN_MODE	= "ApplicationManagementMode";

		public static string RROBJ_WKSCTRL_PROP_ALLOW_APP_LIST= "AllowAppList";
		public static string RROBJ_WKSCTRL_PROP_DENY_APP_LIST	= "DenyAppList";

		// Program control Property Names
		public static string RROBJ_PRGCTRL_PROP_PROGNAME		= "ProgramName";
		public static string RROBJ_PRGCTRL_PROP_ARGUMENTS		= "ProgramArguments";
		public static string RROBJ_PRGCTRL_PROP_WORKDIR		= "ProgramWorkDir";
		public static string RROBJ_PRGCTRL_PROP_PROGWINDOW	= "ProgramWindow";
		public static string RROBJ_PRGCTRL_PROP_PROGSTATE		= "ProgramState";
		public static string RROBJ_PRGCTRL_PROP_EXITTYPE		= "ProgramExitType"; //RROBJ_xxx_PROP_EXITTYPE
		public static string RROBJ_PRGCTRL_PROP_START_BEFORE_LOG = "ExecuteApplicationBeforeLogin"; //RROBJ_xxx_PROP_EXITTYPE
		public static string RROBJ_PRGCTRL_PROP_INFO			= "RROBJ_PRG_CTRL_INFO";

		// Document control Property Names
		public static string RROBJ_DOCCTRL_PROP_DOCNAME		= "DocumentPath";
		public static string RROBJ_DOCCTRL_PROP_DOCWINDOW		= "DocumentWindow";
		public static string RROBJ_DOCCTRL_PROP_DOCSTATE		= "DocumentState";
		public static string RROBJ_DOCCTRL_PROP_EXITTYPE		= "DocumentExitType"; //RROBJ_xxx_PROP_EXITTYPE

		// Window states
		public static string	RROBJ_WNDSTATE_NAME_RESTORED	= "Restored";
		public static string	RROBJ_WNDSTATE_NAME_MINIMIZED	= "Minimized";
		public static string	RROBJ_WNDSTATE_NAME_MAXIMIZED	= "Maximized";
		public static string	RROBJ_WNDSTATE_NAME_VISIBLE	= "Visible";
		public static string	RROBJ_WNDSTATE_NAME_HIDDEN		= "Hidden";
		public static string	RROBJ_WNDSTATE_NAME_BRING_TO_TOP = "BringToTop";

		// terminal instance states
		public static string	RROBJ_DOCSTATE_NAME_CLOSED			= "Closed";
		public static string	RROBJ_DOCSTATE_NAME_OPENED			= "Opened";
		public static string	RROBJ_DOCSTATE_NAME_COPIED			= "Copied";
		public static string	RROBJ_DOCSTATE_NAME_NOT_OPENED	= "NotOpened";
		public static string	RROBJ_DOCSTATE_NAME_COPY_AND_OPEN = "CopyAndOpen";
		public static string	RROBJ_DOCSTATE_NAME_STREAM			= "Streamed";
		public static string	RROBJ_DOCSTATE_NAME_DO_NOT_CLOSE	= "DoNotClose";

		// terminal copy speeds
		public static string	RROBJ_DOCCOPY_SPEED_MIN	= "Minimal";
		public static string	RROBJ_DOCCOPY_SPEED_NORM= "Normal";
		public static string	RROBJ_DOCCOPY_SPEED_MAX	= "Maximum";

		// terminal instance types
		public static string	RROBJ_DOCINSTANCE_NAME_ORIGINAL= "Original";
		public static string	RROBJ_DOCINSTANCE_NAME_COPY	= "Copy";
		public static string	RROBJ_DOCINSTANCE_NAME_STREAM	= "Stream";

		//exit types
		public static string	RROBJ_DOCEXITTYPE_NAME_NOSAVE = "NoSave";
		public static string	RROBJ_DOCEXITTYPE_NAME_ALLOWSAVE = "AllowSave";
		public static string	RROBJ_DOCEXITTYPE_NAME_DELETE = "Delete";

		// program instance states
		public static string	RROBJ_PRGSTATE_NAME_STARTED = "Started";
		public static string	RROBJ_PRGSTATE_NAME_CLOSED	= "Closed";
		public static string	RROBJ_PRGSTATE_NAME_APPEND  = "Append";

		//exit types
		public static string	RROBJ_PRGEXITTYPE_NAME_NOSAVE = "NoSave";
		public static string	RROBJ_PRGEXITTYPE_NAME_ALLOWSAVE = "AllowSave";

		//lock states
		public static string	RROBJ_LOCKSTATE_NAME_LOCKED	= "Locked";
		public static string	RROBJ_LOCKSTATE_NAME_UNLOCKED	= "Unlocked";

		//exit methods
		public static string	RROBJ_WKSEXITMETHOD_NAME_NOOPER	= "NoOperation";
		public static string	RROBJ_WKSEXITMETHOD_NAME_SHUTDOWN= "ShoutDown";
		public static string	RROBJ_WKSEXITMETHOD_NAME_REBOOT	= "Reboot";
		public static string	RROBJ_WKSEXITMETHOD_NAME_LOGOFF	= "LogOff";
		public static string	RROBJ_WKSEXITMETHOD_NAME_SUSPEND= "Suspend";

		//applicationhandle
		public static string	RROBJ_WKS_APP_HANDLE_SEPARATOR	= ":";
		public static string	RROBJ_WKS_APP_MODE_DEFAULT	= "none";
		public static string	RROBJ_WKS_APP_MODE_ALLOW	= "allow";
		public static string	RROBJ_WKS_APP_MODE_DENY		= "deny";

		//exit types
		public static string	RROBJ_WKSEXITTYPE_NAME_NOSAVE = "NoSave";
		public static string	RROBJ_WKSEXITTYPE_NAME_ALLOWSAVE = "AllowSave";

		//kbd mouse lock satete
		public static string	RROBJ_WKSKBDMLOCKSTATE_NAME_LOCKED = "Locked";
		public static string	RROBJ_WKSKBDMLOCKSTATE_NAME_UNLOCKED = "Unlocked";
		
		// Browser Property Names
		public static string SYNEVEL_BROWSER_PROP_GOTO_URL			= "GoBacktion";
		public static string SYNEVEL_BROWSER_PROP_CLOSE				= "BrowserClose";
		public static string SYNEVEL_BROWSER_PROP_UPDATELIST			= "UpdateList";
		public static string SYNEVEL_BROWSER_PROP_SET_MODE			= "SetMode";
		public static string SYNEVEL_BROWSER_PROP_BLOCK_POPUP		= "PopupBlocking";
		public static string SYNEVEL_BROWSER_PROP_SHOW_TOOLBAR		= "ShowToolbar";
		public static string SYNEVEL_BROWSER_PROP_USER_ADDRESS		= "CurrentUserAddress";
		public static string SYNEVEL_BROWSER_PROP_SESSION_NAME		= "CurrentSessionName";
		public static string SYNEVEL_BROWSER_PROP_BHOMODE			= "BHOMode";
		
		// Browser Property Values
		public static string SYNEVEL_BROWSER_VALUE_CLOSE				= "Close";
		public static string SYNEVEL_BROWSER_VALUE_MODE_STRICT		= "Strict";
		public static string SYNEVEL_BROWSER_VALUE_MODE_OPEN			= "Open";
		public static string SYNEVEL_BROWSER_VALUE_BLOCK_POPUP		= "Block";
		public static string SYNEVEL_BROWSER_VALUE_DONT_BLOCK_POPUP	= "DontBlock";
		public static string SYNEVEL_BROWSER_VALUE_SHOW_TBAR			= "ShowToolbar";
		public static string SYNEVEL_BROWSER_VALUE_DONT_SHOW_TBAR	= "DontShowToolbar";
		public static string SYNEVEL_BROWSER_VALUE_BHO_ENABLED		= "BHOEnabled";
		public static string SYNEVEL_BROWSER_VALUE_BHO_DISABLED		= "BHODisabled";

		// Streamer Property Names
		public static string SYNEVEL_STREAMER_PROP_SDP_ADDR;
		public static string SYNEVEL_STREAMER_PROP_SRV_ADDR;

		// Streaming property names synevel.streamer
		public const int SYNEVEL_STREAM_COMMAND_CmdPlay               = 0;
		public const int SYNEVEL_STREAM_COMMAND_CmdStop               = 1;
		public const int SYNEVEL_STREAM_COMMAND_CmdStatus             = 2;
		public const int SYNEVEL_STREAM_COMMAND_CmdList               = 3;
		public const int SYNEVEL_STREAM_COMMAND_CmdSetNetwork         = 4;
		public const int SYNEVEL_STREAM_COMMAND_CmdGetStreamSdp       = 5;
		public const int SYNEVEL_STREAM_COMMAND_CmdGetDllVersion      = 6;
		public const int SYNEVEL_STREAM_COMMAND_CmdRemoveFile         = 7;
		public const int SYNEVEL_STREAM_COMMAND_CmdGetHostname        = 8;
		public const int SYNEVEL_STREAM_COMMAND_CmdSetHostname        = 9;
		public const int SYNEVEL_STREAM_COMMAND_CmdChangePwd          = 10;
		public const int SYNEVEL_STREAM_COMMAND_CmdSetMulticastBase   = 11;
		public const int SYNEVEL_STREAM_COMMAND_CmdGetMulticastBase   = 12;
		public const int SYNEVEL_STREAM_COMMAND_CmdPauseCont          = 13;
		
		// Streaming property names synevel.streamer
		public const int SYNEVEL_STREAM_PROPERTY_PropId               = 0; // The identification number of the stream.
		public const int SYNEVEL_STREAM_PROPERTY_PropSource           = 1; // The source to stream from (TV|VGA|S-VID|FFMPEG)
		public const int SYNEVEL_STREAM_PROPERTY_PropFile             = 2; // The filename to stream to.
		public const int SYNEVEL_STREAM_PROPERTY_PropConfig           = 3; // The config file to setup a stream.
		public const int SYNEVEL_STREAM_PROPERTY_PropIp               = 4; // The streaming servers own IP.
		public const int SYNEVEL_STREAM_PROPERTY_PropNetmask          = 5; // The streaming servers netmask.
		public const int SYNEVEL_STREAM_PROPERTY_PropQuality          = 6; // The requested quality of the stream. (1-100)
		public const int SYNEVEL_STREAM_PROPERTY_PropServerAddress    = 7; // The servers multicast address.
		public const int SYNEVEL_STREAM_PROPERTY_PropStreamFileNames  = 8; // The list of possible available media files to stream.
		public const int SYNEVEL_STREAM_PROPERTY_PropStreamStatusList = 9; // The list of possible available streams.
		public const int SYNEVEL_STREAM_PROPERTY_PropStreamSdpAddress = 10; // The address the SDP file for the specific is accessible from.
		public const int SYNEVEL_STREAM_PROPERTY_PropDllVersion       = 11; // The version of the used  streamer library.
		public const int SYNEVEL_STREAM_PROPERTY_PropUsername         = 12; // The username to use to login.
		public const int SYNEVEL_STREAM_PROPERTY_PropPassword         = 13; // The password to use to login.
		public const int SYNEVEL_STREAM_PROPERTY_PropSize             = 14; // The size of the current media to stream.
		public const int SYNEVEL_STREAM_PROPERTY_PropDeinterlace      = 15; // Whether to deinterlace the media.
		public const int SYNEVEL_STREAM_PROPERTY_PropHostname         = 16; // The hostname of the host.
		public const int SYNEVEL_STREAM_PROPERTY_PropNewPassword      = 17; // The new password to use.
		public const int SYNEVEL_STREAM_PROPERTY_PropMulticastBase    = 18; // The multicast base octets.
		public const int SYNEVEL_STREAM_PROPERTY_PropDhcpHost         = 19; // Use DHCP to retrieve IP.
		public const int SYNEVEL_STREAM_PROPERTY_PropGateway          = 20; // The hosts gateway address.
		public const int SYNEVEL_STREAM_PROPERTY_PropNorm             = 21; // Read-only property for the current norm.

		// return values
		public const int SYNEVEL_STREAM_RETURN_VALUE_Ok                           = 0; // transaction completed - no error
		public const int SYNEVEL_STREAM_RETURN_VALUE_UnknownError                 = 1; // unknown error ocurred
		public const int SYNEVEL_STREAM_RETURN_VALUE_RunInitFirst                 = 2; // an init function was called twice
		public const int SYNEVEL_STREAM_RETURN_VALUE_CommandUnknown               = 3; // command with given ID is unknown
		public const int SYNEVEL_STREAM_RETURN_VALUE_InetError                    = 4; // the data could not be sent via network
		public const int SYNEVEL_STREAM_RETURN_VALUE_NullPointerError             = 5; // either id or string pointer was not allocated
		public const int SYNEVEL_STREAM_RETURN_VALUE_NoSuchProperty               = 6; // the given id is undefined
		public const int SYNEVEL_STREAM_RETURN_VALUE_CannotSetThisProperty        = 7; // the given id is not settable
		public const int SYNEVEL_STREAM_RETURN_VALUE_CannotGetThisProperty        = 8; // the given id is not readable
		public const int SYNEVEL_STREAM_RETURN_VALUE_UsernameOrPasswordNotSetError= 9; // the username or password is NULL, so the connection to the host failed
		public const int SYNEVEL_STREAM_RETURN_VALUE_LoginFailError               = 10; // the host denied the login session, because password/username is incorrect
		public const int SYNEVEL_STREAM_RETURN_VALUE_SourceReserved               = 11; // the streaming source is already used
		public const int SYNEVEL_STREAM_RETURN_VALUE_FileExists					  = 12;
		public const int SYNEVEL_STREAM_RETURN_VALUE_FileDoesNotExist			  = 13;
		public const int SYNEVEL_STREAM_RETURN_VALUE_NoSuchStream				  = 14;

        #region UI constants - start package audio streaming product

        /// <summary>
		/// values as defines for the audio playback
		/// </summary>
		/// <remarks>
		/// Maybe it is a good idea to move these to the resources? or maybe the idea is to make
		/// them visible for all "clients" thus it is OK as it is.
		/// </remarks>
		public enum SYNEVEL_AUDIO_REC_TYPE
		{
			NONE	= 0,
			NET	= 1,	//only remote is mixed
			OWN	= 2,	//only my is mixed
			MIXED	= 3	//if both are enabled -> mixed = own + remote
		};
		
		#endregion UI constants - start package audio streaming product

		/// <summary>
		/// Browser modes
		/// </summary>
		public enum SYNEVEL_BROWSER_MODE
		{
			STRICT = 0,
			OPEN = 1
		};

		/// <summary>
		/// Screen socket types
		/// </summary>
		public enum SYNEVEL_SCREENCOMMON_SOCKETTYPES
		{
			SOCKTYPE_NONE = 0,
			SOCKTYPE_TCP = 1,
			SOCKTYPE_BROADCAST = 2,
			SOCKTYPE_MULTICAST = 3
		};

		/// <summary>
		/// SYNEVEL.Screen Client types
		/// </summary>
		public enum SYNEVEL_SCREEN_REMOTE_MODES
		{
			VIEW = 0,
			COLLABORATE=1,//collaborate
			FULLCONTROL=2//fullcontrol
		};

		#region Study product constants

		// Marker
		public enum MarkerProperty
		{

			Language
		};

		// Whiteboard
		public enum WhiteboardProperty
		{
			User,
			Classroom,
			Session,
			Language,
			BlockSend,
			EnableGUI,
			FitImageToScreen,
			AutoPaste,
			Save
		};

		//THIS IS FOR SCREEN
        public enum SYNEVEL_SCREENSERVER_CAPTURE_MODES
        {
            WholeScreen = 1,
            Area = 2,
            Window = 3,
            TopWindow = 4
        };

		#endregion
	}

	#region Stuff for User Properties in PackageData

	/// <summary>
	/// An interface for emulating the IXVIROUserProperties component behavior.
	/// </summary>
	public interface ISTMUserPropertyBag
	{
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		bool Set(string a_strName, object a_oValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool a_bHidden);
	
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe bool Get(string a_strName, ref object a_oValue, bool* a_bHidden);
	
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		bool Remove(string a_strName);
	
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		bool SetHidden(string a_strName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool a_bHidden);
	
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe bool GetHidden(string a_strName, bool* a_bHidden);
	
		/// <summary>
		/// Event that is fired whenever a property is changed or when a property is removed.
		/// </summary>
		event IXVIROOwnPropertyChanged eventPropertyChanged;
	}

	/// <summary>
	/// A delegate that is used by the IXVIROUserPropertyBag. Whenever a property in a bag is changed
	/// this callback function is called. It is also called when a property is removed from the
	/// bag, in which case a_bRemoved is set to true.
	/// </summary>
	public delegate void IXVIROOwnPropertyChanged(string a_strName, object a_oValue, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool a_bHidden, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool a_bRemoved);

	#endregion
}
