/*
 * Declares the contracts a SYNEVEL component offers by feature: browser commands, incoming data
 * and errors, marker, screen sharing, audio, streaming servers, files and shares, the player,
 * whiteboard, workstation documents, connection, external utilities and the audio mixer. Most
 * methods report their result as an int, and values the caller asks for come back through ref
 * parameters. Many targets such as classroom, session, user or destination are typed as plain
 * object, so each implementation decides what it accepts.
 */
using System;
using System.Collections;
using Logger;
using Streamer;
using EvbeVel;
using NCommon;
using ScreenTransfer;
using SYNEVEL.FileUtility;
using Roundabout;
using Workstation;

namespace SYNEVEL
{
	/// <summary>
	/// A single entry point that carries a whole browser command as a property bag, scoped to a
	/// classroom and session.
	/// </summary>
	public interface ICMCBrowser
	{
		int ExecuteBrowserCommand( object a_Classroom , 
			object a_Session , SYNEVELPropertyBag a_Properties );
	}

	/// <summary>
	/// Both methods share one shape: the payload arrives untyped as a_pData, and a packet-class
	/// string is passed beside it.
	/// </summary>
	public interface IEvbeVel
	{
		int OnDataReceived(object a_pClassRoom, object a_pDest, object a_pSender, 
			object a_pData, string a_PacketClass);
		int OnError(object a_pClassRoom, object a_pSession, object a_pUser, object a_pData, string a_PacketClass);
	}

	public interface ICMCMarker
	{
		int ActivateMarker(SYNEVELClientAddress a_To);
		int InactivateMarker(SYNEVELClientAddress a_To);
	
		int MarkerSetProperty(object a_pClassRoom, object a_PropertyType, object a_PropertyValue);
		int MarkerGetProperty(object a_pClassRoom, object a_PropertyType, object a_PropertyValue);
		int MarkerRemoveProperty(object a_pClassRoom, object a_PropertyType);
	}
	public interface ICMCScreen
	{
		int SetThumbServerProperty(SYNEVELClientAddress a_To, SYNEVELProperty a_Property);
		int StartScreenTransfer(SYNEVELPropertyBag a_pBag, ScreenView a_ScreenView);
		int StopScreenTransfer(SYNEVELPropertyBag a_pBag);
		/// <summary>
		/// Width and height are uint, so a negative size cannot be passed.
		/// </summary>
		int GetSingleSnapshot( object a_pClassroom, object a_pUser , uint a_iWidth , uint a_iHeight);
		int StartThumbnailSend( object a_Class , object a_User );
		/// <summary>
		/// Takes no class or user, unlike StartThumbnailSend, so a stop cannot be aimed at one
		/// target.
		/// </summary>
		int StopThumbnailSend();
	}

	public interface ICMCAudio
	{
		int InitAudio(string a_strAddress);
		int StartAudio(string a_strAddress);
		int StopAudio(string a_strAddress);
		int SetAudioProperty(string a_strDestAddress, object a_pType, object a_pValue);
		/// <summary>
		/// Unlike SetAudioProperty, the value comes back through the ref argument, and the caller
		/// reads it after the call.
		/// </summary>
		int GetAudioProperty(string a_strDestAddress, object a_pType, ref object a_pValue);
	}

	public interface ICMCStreamer
	{
		//StreamerControl specific methods
		int ShowStream(string a_strAddress);
        int HideStream( string a_strAddress );
		/// <summary>
		/// The server is described by a Hashtable, the command by a Streamer.Commands value, and
		/// values flow in through a_pSetProps and out through the ref a_pGetProps.
		/// </summary>
		int StreamerCtrlSendCommand(Hashtable a_pServer, Streamer.Commands a_Cmd, Hashtable a_pSetProps, ref Hashtable a_pGetProps);
		int ConfigureLocalStreamer(int a_iStreamerId);
		int SetLocalStreamerConfigFilePath(string a_Path);
		/// <summary>
		/// These lookups fill caller-supplied collections and strings by ref instead of returning
		/// them.
		/// </summary>
		int GetServers(ref ArrayList Servers);
		int GetStreams(Hashtable a_pServer, ref ArrayList a_Streams);
		int GetFiles(Hashtable a_pServer, ref ArrayList a_Files);
		int GetSDPAddress(Hashtable a_pServer, string a_pID, ref string a_pAddress);
		int AddServer(Hashtable a_ServerProperties);
		int GetServer(string a_pServer, ref Hashtable a_OutServer);
		int RemoveServer(string a_pServer);
		int StartStream(Hashtable a_strServer,	Hashtable a_StreamProperties, ref Hashtable a_OutStream);
		int StopStream(Hashtable a_pServer, Hashtable a_pStream);
	}

	public interface ICMCFile
	{
		/// <summary>
		/// SendFile and GetFile are void, so the caller gets no status from the call itself; a_Tag
		/// is an untyped value the caller passes along with the request.
		/// </summary>
		void SendFile(object a_Classroom, object a_Dest, 
			string a_RemotePath, string a_File, string a_IP, object a_Tag);
		void GetFile(object a_Classroom, object a_Dest, 
			string a_RemotePath, string a_File, string a_IP, object a_Tag);
		/// <summary>
		/// A transfer is aborted by IP string alone, not by file or path.
		/// </summary>
		void AbortTransfer(string a_IP);
		int CloseFileTransfer();
		int Share(object a_Classroom, object a_Dest, 
			string a_Path, string a_Name, int a_AccessRights);
		int RemoveShare(object a_Classroom, object a_Dest, string a_Name);
		int ListShares(object a_Classroom, object a_Dest);
		int ListShareFiles(object a_Classroom, object a_Dest, string a_Name);
		/// <summary>
		/// Returns the share object directly rather than an int status.
		/// </summary>
		IShareItem GetLocalShare(object a_Classroom, object a_Dest,
			string a_Path);
		void WatchFolder(object a_Classroom, object a_Dest, string a_Path);
		void RemoveWatchFolder(object a_Classroom, object a_Dest, string a_Path);
		void ListenFolder(object a_Classroom, object a_Dest, 
			object a_Listener, string a_RemotePath);
		/// <summary>
		/// Takes the same classroom, destination, listener and remote path as ListenFolder.
		/// </summary>
		void RemoveListenFolder(object a_Classroom, object a_Dest, 
			object a_Listener, string a_RemotePath);
	}

	public interface ICMCPlayer
	{
		int SYNEVELPlayerEventCall ( TEventCall aEventCall , ref TError a_Error );
		int SYNEVELPlayerAnnotationCall ( TAnnotationCallType aAnnotationCallType , ref TAnnotation aAnnotation );
		int SYNEVELPlayerPropertyInit ();
		/// <summary>
		/// The getter reads into a ref long while the setter takes a long by value.
		/// </summary>
		int SYNEVELPlayerGetPropertyInt ( TProperty aPropertyType, ref long a_iPropertyValue );
		int SYNEVELPlayerSetPropertyInt ( TProperty aPropertyType, long aValue );
		int SYNEVELPlayerGetPropertyString ( TProperty aPropertyType, ref string a_PropertyValue );
		int SYNEVELPlayerSetPropertyAnnotation ( TProperty aPropertyType, TAnnotation aValue , TAnnotationPropertyType aType);
		int SYNEVELPlayerGetPropertyAnnotation ( TProperty aPropertyType , ref TAnnotation a_Annotation , TAnnotationPropertyType aType);
		int SYNEVELPlayerSetPropertyString ( TProperty aPropertyType, string aValue );
		int SYNEVELPlayerGetGraphData( ref TGraphData aGraphData );
		int SYNEVELPlayerGetStudenTrackGraphData( ref TGraphData aGraphData );
		int SYNEVELEnablePauseBookmark(long start, long end);
		int SYNEVELDisablePauseBookmarks();
	}

	public interface ICMCWhiteboard
	{
		int WhiteboardStart(object a_pClassRoom, object a_pSession);
		int WhiteboardStop(object a_pClassRoom, object a_pSession);
		int WhiteboardSetProperty(object a_pClassRoom, object a_pSession, object a_PropertyType, object a_PropertyValue);
		int WhiteboardGetProperty(object a_pClassRoom, object a_pSession, object a_PropertyType, ref object a_PropertyValue);
		int WhiteboardRemoveProperty(object a_pClassRoom, object a_pSession, object a_PropertyType);
		int OnWhiteboardDataReceived(object a_pClassRoom, object a_pSession, object a_pUser, object a_pData);
	}

	public interface ICMCWorkstation
	{
		int SYNEVELProcessUtilPropertySet( SYNEVELPropertyBag a_pPropertyBag, int a_lUtilID );
		int GetApplicationList( ref SYNEVELApplicationList a_List );
		/// <summary>
		/// Each document call names the file by a path string and passes string-to-string
		/// properties in a Dictionary.
		/// </summary>
		int OpenDocument( string a_File , System.Collections.Generic.Dictionary<string , string > a_Properties );
		int CloseDocument( string a_File , System.Collections.Generic.Dictionary<string , string > a_Properties );
		int SetDocumentProperties( string a_File , System.Collections.Generic.Dictionary<string , string > a_Properties );
		int RemoveDocumentProperties( string a_File , System.Collections.Generic.Dictionary<string , string > a_Properties );
	}

	public interface ICMCConnection
	{
		/// <summary>
		/// The local address is written into the caller's variable through the ref parameter.
		/// </summary>
		int WhoAmI(ref SYNEVELClientAddress a_rrcAddress);
		int Connect(string a_Address, string a_ApplicationType, 
			AddressType a_AddressType);
		int DisConnect();
		void ForceReconnect();
		/// <summary>
		/// The length is passed apart from the array, so a_DataLength can differ from
		/// a_Data.Length.
		/// </summary>
		int SendDataTo(SYNEVELAddressBag a_IDs, byte[] a_Data, int a_DataLength);
		int GetCrossroadName(ref string a_Name);
		int GetRoundaboutExtensionInterface(string a_ExtensionName, 
			ref ExtensionInterface a_ExtensionInterface);
	}
	public interface ICMCExternalApplication
	{
		/// <summary>
		/// a_Util is an int that selects the utility; start, stop and properties all take the same
		/// classroom and destination pair.
		/// </summary>
		int ExternalAppStart(int a_Util, object a_Classroom, object a_Destination);
		int ExternalAppStop(int a_Util, object a_Classroom, object a_Destination);
		int ExternalAppProperties(int a_Util, object a_Classroom, object a_Destination, 
			Hashtable a_Properties);
	}

	public interface ICMCMixer
	{
		bool SYNEVELIsSidetoneSupported { get; }
		void SYNEVELSelectMixerDevice(int a_Device);
		void SYNEVELGetSelectedMixerDevice(ref int a_Device);
		/// <summary>
		/// The volume comes back through a raw float pointer instead of a ref, so callers need an
		/// unsafe context and the address of a float that stays valid for the call.
		/// </summary>
		unsafe void SYNEVELGetMixerDeviceVolume(int a_Device, float* a_Volume);
		void SYNEVELSetMixerDeviceVolume(int a_Device, float a_Volume);
		void SYNEVELSetApplicationType(string appType);
		void SYNEVELSetSidetoneMute(bool mute);
		bool SYNEVELGetSidetoneMute();
		void SYNEVELSetSidetoneVolume(float volume);
		float SYNEVELGetSidetoneVolume();
		/// <summary>
		/// Export returns the associations as a single string, and ImportDeviceAssociations takes a
		/// single string in return.
		/// </summary>
		string SYNEVELExportDeviceAssociations();
		void SYNEVELImportDeviceAssociations(string p0);
	}
}
