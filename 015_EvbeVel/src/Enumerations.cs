using System;
namespace EvbeVel
{
	/// <summary>
	/// SYNEVEL_UTIL_XXX - Define each of the utilties we have. This numbers
	/// are used when specifing a list of utilities
	/// </summary>
	public enum etUtilType
	{
		SYNEVEL_UTIL_ALL					= 0,
		SYNEVEL_UTIL_AUDIO				= 1,
		SYNEVEL_UTIL_FILE				= 2,
		SYNEVEL_UTIL_SCREEN_SERVER		= 3,
		SYNEVEL_UTIL_SCREEN_CLIENT		= 4,
		SYNEVEL_UTIL_MARKER				= 5,
		SYNEVEL_UTIL_WORKSTATION			= 6,
		SYNEVEL_UTIL_PLAYER				= 7,
		SYNEVEL_UTIL_MIXER				= 8,
		SYNEVEL_UTIL_STREAMER			= 9,
		SYNEVEL_UTIL_WHITEBOARD			= 10,
		SYNEVEL_UTIL_LICENSE			= 11,
		SYNEVEL_UTIL_EXT_APP				= 13,
		SYNEVEL_UTIL_BROWSER				= 14,
		SYNEVEL_UTIL_MASTERBROWSER		= 15,
		SYNEVEL_UTIL_GHOSTBROWSER		= 16,
		SYNEVEL_UTIL_THUMB_CAP			= 17,
		// The names that the senders (037, 065) and the client's dispatch (003) use.
		cam_files						= SYNEVEL_UTIL_FILE,
		UT_File							= SYNEVEL_UTIL_FILE,
		cam_whiteboard					= SYNEVEL_UTIL_WHITEBOARD,
		Whiteboard						= SYNEVEL_UTIL_WHITEBOARD,
		cam_extapp						= SYNEVEL_UTIL_EXT_APP,
		cam_thumbCapture				= SYNEVEL_UTIL_THUMB_CAP
	};

	/// <summary>
	/// The machine's own utility in a topology: the classroom state (the number left free in etUtilType).
	/// </summary>
	public enum Utility
	{
		Study = 12
	};

	/// <summary>
	/// TransferStretchMode
	/// </summary>
	public enum etProperty
	{
		SYNEVEL_SCREEN_TRANSFER_STRETCH_MODE = 0,
	};

	/// <summary>
	/// Delivery
	/// </summary>
	public enum TransferMode
	{
		Direct = 0, //direct
		Multicast = 1 //multicast
	};

	/// <summary>
	/// User properties
	/// </summary>
	public enum etPropValueType
	{
		ptUndefined = -1, //Undefined
		ptString = 0 ,	//String
		ptNumber ,		//Number
		ptBoolean		//Boolean

	};

	/// <summary>
	/// Audio connection display status
	/// </summary>
	public enum SYNEVEL_AUDIO_DISPLAY_STATUS_TYPE
	{
		SYNEVEL_AUDIO_DISPLAY_DISCONNECTED	= 0,
		SYNEVEL_AUDIO_DISPLAY_CONNECTING	= 1,
		SYNEVEL_AUDIO_DISPLAY_CONNECTED		= 2,
		SYNEVEL_AUDIO_DISPLAY_RINGING		= 3,
		SYNEVEL_AUDIO_DISPLAY_ACTIVE		= 4,
		SYNEVEL_AUDIO_DISPLAY_DISCONNECTING	= 5
	};

	/// <summary>
	/// Audio error codes
	/// </summary>
	public enum SYNEVEL_AUDIO_ERROR
	{
		AUDIOERR_NO_ERROR						= 0,
		AUDIOERR_UNIMPLEMENTED_FEATURE			= 1002,
		AUDIOERR_INVALID_STATE					= 1003,
		AUDIOERR_ALLOCATION_ERROR				= 1004,
		AUDIOERR_SOCKET_CLOSE					= 1005,
		AUDIOERR_SOCKET_ERROR					= 1006,
		AUDIOERR_SOCKET_INIT					= 1007,
		AUDIOERR_SOCKET_SEND					= 1008,
		AUDIOERR_SOCKET_RECV					= 1009,
		AUDIOERR_DSCAPTURE_PREPARE				= 1010,
		AUDIOERR_DSCAPTURE_START				= 1011,
		AUDIOERR_DSCAPTURE_STOP					= 1012,
		AUDIOERR_DSCAPTURE_LOCK					= 1013,
		AUDIOERR_DSCAPTURE_UNLOCK				= 1014,
		AUDIOERR_DSCAPTURE_RELEASE				= 1015,
		AUDIOERR_DSCAPTURE_ERROR				= 1016,
		AUDIOERR_DSOUT_PREPARE					= 1017,
		AUDIOERR_DSOUT_PRIMBUF					= 1018,
		AUDIOERR_DSOUT_SECBUF					= 1019,
		AUDIOERR_JBUFF_ERROR					= 1020,
		AUDIOERR_CODEC_ERROR					= 1021,
		AUDIOERR_CODEC_INIT						= 1022,
		AUDIOERR_CODEC_ENCODE					= 1023,
		AUDIOERR_CODEC_DECODE					= 1024,
		AUDIOERR_CODEC_UNSUPPORTED				= 1025,
		AUDIOERR_CODEC_UNSUPPORTED_FEATURE		= 1026,
		AUDIOERR_CODEC_PREPROCESSOR_UNSUPPORTED	= 1027,
		AUDIOERR_READ_REGISTRY					= 1027,
		AUDIOERR_RECORD_INVALID_MODE			= 1028,
		AUDIOERR_RECORD_FILE					= 1029,
		AUDIOERR_RECORD_TIMER_ERROR				= 1030,
		AUDIOERR_MAX_CONFERENCES				= 1031,
		AUDIOERR_INVALID_PARAMETER				= 1032
	};
}
